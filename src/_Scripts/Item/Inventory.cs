/*
 * Collects item data in a list, keeping insertion order and duplicates.
 */
using System.Collections.Generic;
using UnityEngine;

public class Inventory
{
	private List<Item.ItemData> items = new List<Item.ItemData>();

	public void AddItem(Item.ItemData item)
	{
		items.Add(item);
	}
}
