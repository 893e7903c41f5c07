/*
 * Base type for lottery prizes. By default a prize has no thumbnail and an empty name, is never
 * available, and only logs a warning when awarded.
 */
using UnityEngine;

public class LotteryRewardData : ScriptableObject {

	public virtual Texture2D Thumbnail {
		get {
			return null;
		}
	}

	public virtual bool IsAvailable(){
		return false;
	}

	public virtual string Name {
		get {
			return string.Empty;
		}
	}

	public virtual void Award(){
		Debug.LogWarning ("called the parent award function");
	}


}
