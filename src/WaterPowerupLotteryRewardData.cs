/*
 * Lottery prize that unlocks the WATER powerup for the user. It is available only until that
 * powerup is unlocked, and its thumbnail is loaded from Resources by path on each access.
 */
using UnityEngine;

public class WaterPowerupLotteryRewardData : LotteryRewardData, ISerializationCallbackReceiver {

	[ReadOnly,SerializeField]
	private string _thumbnailPath;
	
	public override Texture2D Thumbnail {
		get {
			return Resources.Load(_thumbnailPath) as Texture2D;
		}
	}
	
	public override void Award()
	{
		App.User.SetUnlockedPowerup(User.Profile.PowerupType.WATER, true);
	}
	
	public override string Name {
		get {
			return Localization.Get("WaterPowerupName");
		}
	}
	
	public override bool IsAvailable(){
		return !App.User.HasUnlockedPowerup (User.Profile.PowerupType.WATER);
	}

	public void OnBeforeSerialize() {
	}
	
	public void OnAfterDeserialize() {
	}
}
