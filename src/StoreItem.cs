using UnityEngine;

/// How an item is sold: for coins (no IapId) or for real money (an Iap product).
public class StoreItem : ScriptableObject
{
	[SerializeField]
	private string _iapId;

	[SerializeField]
	private InventoryItemData _item;

	[SerializeField]
	private int _softCurrencyCost;

	public Iap.Id IapId { get { return string.IsNullOrEmpty(_iapId) ? null : (Iap.Id)_iapId; } }

	public InventoryItemData Item { get { return _item; } }

	public int SoftCurrencyCost { get { return _softCurrencyCost; } }

	/// Gives the player what was bought; false when it can't be given.
	public virtual bool Apply(int quantity)
	{
		if (!App.User.Inventory.CanAdd(_item))
		{
			return false;
		}
		App.User.Inventory.Add(_item, quantity);
		return true;
	}
}
