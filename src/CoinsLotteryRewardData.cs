/*
 * Lottery prize that adds a configured amount to the user's soft currency and is always available.
 * Its thumbnail is loaded from Resources by path on each access.
 */
using UnityEngine;

public class CoinsLotteryRewardData : LotteryRewardData, ISerializationCallbackReceiver {
	
	[ReadOnly,SerializeField]
	private string _thumbnailPath;
	[SerializeField]
	private int _amount;
	
	public override Texture2D Thumbnail {
		get {
			return Resources.Load(_thumbnailPath) as Texture2D;
		}
	}

	public int Amount{
		get {
			return _amount;
		}
	}
	
	public override void Award()
	{
		App.User.SoftCurrency += Amount;
	}
	
	public override string Name {
		get {
			// With an amount of 50 this reads "50 " followed by the localized coins word.
			return Amount.ToString () + " " + Localization.Get ("PackagesScreenCoins");
		}
	}
	
	public override bool IsAvailable(){
		return true;
	}
	
	public void OnBeforeSerialize() {
	}
	
	public void OnAfterDeserialize() {
	}
}
