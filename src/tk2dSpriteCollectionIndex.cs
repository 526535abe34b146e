/*
 * Serializable record naming a sprite collection, its GUIDs, sprite names and texture GUIDs.
 */
using UnityEngine;

[System.Serializable]
public class tk2dSpriteCollectionIndex 
{
	public string name;
	public string spriteCollectionGUID;
	public string spriteCollectionDataGUID;
	
	public string[] spriteNames;
	public string[] spriteTextureGUIDs;
	
	public int version;
}
