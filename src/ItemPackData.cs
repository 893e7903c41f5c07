/*
 * A serialized list of pack entries, each pointing to one inventory item; Items returns the list
 * itself.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// Several items sold together.
public class ItemPackData : InventoryItemData
{
	[Serializable]
	public class PackItem
	{
		[SerializeField]
		private InventoryItemData _item;

		public InventoryItemData Item { get { return _item; } }
	}

	[SerializeField]
	private List<PackItem> _items = new List<PackItem>();

	public List<PackItem> Items { get { return _items; } }
}
