using UnityEngine;

/// Anything the player can own: an airplane, a coin pack, a package. The store item sells it.
public class InventoryItemData : ScriptableObject
{
	[SerializeField]
	private string _uniqueId;

	[SerializeField]
	private string _name;

	[SerializeField]
	private StoreItem _storeItem;

	public string UniqueId { get { return _uniqueId; } }

	public string Name { get { return _name; } }

	public StoreItem StoreItem { get { return _storeItem; } }
}
