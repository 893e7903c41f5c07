using UnityEngine;

/// A coin pack of the coins store; its store item is a SoftCurrencyStoreItem.
public class CoinsPackData : InventoryItemData
{
	[SerializeField]
	private Texture2D _thumbnail2D;

	public Texture2D Thumbnail2D { get { return _thumbnail2D; } }
}
