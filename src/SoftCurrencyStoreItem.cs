using UnityEngine;

/// Sells coins: a coin pack, or the coins inside a package.
public class SoftCurrencyStoreItem : StoreItem
{
	[SerializeField]
	private int _amount;

	public int Amount { get { return _amount; } }

	public override bool Apply(int quantity)
	{
		App.User.SoftCurrency += _amount * quantity;
		return true;
	}
}
