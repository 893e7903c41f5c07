/*
 * Lottery prize that adds one copy of a configured airplane to the user's inventory, and counts as
 * available only while the inventory holds none of it.
 */
using UnityEngine;

public class AirplaneLotteryRewardData : LotteryRewardData {

	[SerializeField] private AirplaneData _airplane;
	
	
	public override string Name {
		get {
			return _airplane.Name;
		}
	}
	
	public override bool IsAvailable(){
		return App.User.Inventory[_airplane].Amount <= 0;
	}
	
	public override Texture2D Thumbnail {
		get {
			return _airplane.Thumbnail2D;
		}
	}
	
	public override void Award()
	{
		App.User.Inventory.Add(_airplane, 1);
	}
}
