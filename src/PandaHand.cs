using UnityEngine;

/// <summary>
/// The panda's hand in the tire minigame. It comes in holding an item at its "Sprite/anchor"
/// child and goes away once the item has been taken. Both moves are clips of its own animation.
/// </summary>
public class PandaHand : MonoBehaviour
{
	/// <summary>
	/// The hand comes in with item, which the caller has tied to Sprite/anchor so it moves with
	/// the hand.
	/// </summary>
	public void Show(GameObject item)
	{
		animation.Play("come_in");
	}
	
	/// <summary>
	/// The item has been taken out of the hand, which goes away empty.
	/// </summary>
	public void Take()
	{
		animation.Play("go_away");
	}
}
