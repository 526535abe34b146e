/*
 * Marks an engine part's slot; Fadeout tweens its colour to fully transparent white over half a
 * second.
 */
using UnityEngine;

public class EnginePlaceholder : MonoBehaviour
{
    void Start ()
	{
    }
    
    void Update ()
	{
    }
    
    public void Fadeout()
	{
        iTween.ColorTo(gameObject,new Color(1f,1f,1f,0f),0.5f);
    }
}
