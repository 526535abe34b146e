using System.Collections.Generic;

/// <summary>
/// A list of candidates to draw from at random.
/// </summary>
public class RandomList<T>
{
	List<T> items;

	public RandomList(List<T> candidates)
	{
		items = new List<T>(candidates);
	}

	public T GetAny()
	{
		return items[UnityEngine.Random.Range(0, items.Count)];
	}
}
