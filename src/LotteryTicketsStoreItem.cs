/*
 * Apply adds amount times quantity to the user's lottery tickets and always returns true.
 */
using UnityEngine;

/// Sells lottery tickets.
public class LotteryTicketsStoreItem : StoreItem
{
	[SerializeField]
	private int _amount = 1;

	public override bool Apply(int quantity)
	{
		App.User.LotteryTickets += _amount * quantity;
		return true;
	}
}
