/*
 * Lottery prize that unlocks the FLARES powerup for the user. It is available only until that
 * powerup is unlocked, and its thumbnail is loaded from Resources by path on each access.
 */
using UnityEngine;

public class FlaresPowerupLotteryRewardData : LotteryRewardData, ISerializationCallbackReceiver {

	[SerializeField,ReadOnly]
	private string _thumbnailPath;

	public override Texture2D Thumbnail {
		get {
			return Resources.Load(_thumbnailPath) as Texture2D;
		}
	}
	
	public override void Award()
	{
		App.User.SetUnlockedPowerup(User.Profile.PowerupType.FLARES, true);
	}
	
	public override string Name {
		get {
			return Localization.Get("FlaresPowerupName");
		}
	}
	
	public override bool IsAvailable(){
		return !App.User.HasUnlockedPowerup (User.Profile.PowerupType.FLARES);
	}

	public void OnBeforeSerialize() {
	}
	
	public void OnAfterDeserialize() {
	}
}
