/*
 * Keeps one level's progress on a ScriptableObject asset: completion, three independent stars and
 * an XP flag. Win and Fail are the only public calls that raise events, and Win is the only one
 * that changes progress. Save and Load round-trip the progress through tagged SaveObject values.
 * OnDisable resets the progress and drops the region and number delegates, so other code must
 * assign them again before Region or Number is read.
 */
using UnityEngine;
using System;
using Framework;

public class LevelData : ScriptableObject, ISaveable, ISerializationCallbackReceiver  {

	public event Action Completed;
	public event Action WillWin;
	public event Action Won;
	public event Action Failed;

	/// A unique identifier for this level
	[ReadOnly,SerializeField]
	private string _uniqueId;

	[SerializeField,HideInInspector]
	private string _sceneName;

	public string SceneName {
		get {
			return _sceneName;
		}
	}

	public string UniqueId {
		get {
			return _uniqueId;
		}
	}

	
	public bool IsCompleted { get; private set; }
	public bool Star1IsCompleted { get; private set; }
	public bool Star2IsCompleted { get; private set; }
	public bool Star3IsCompleted { get; private set; }
	public bool xpAwarded { get; private set; }
	public int NumberOfStars { get { return (Star1IsCompleted ? 1 : 0) + (Star2IsCompleted ? 1 : 0) + (Star3IsCompleted ? 1 : 0); } }


	public Converter<LevelData,RegionData> RegionProvider;
	/// <summary>
	/// The delegate is invoked directly, so reading Region while RegionProvider is unassigned
	/// throws; Number behaves the same way.
	/// </summary>
	public RegionData Region { get { return RegionProvider(this); } }

	public Converter<LevelData,int> NumberProvider;
	public int Number { get { return NumberProvider(this); } }

	/// <summary>
	/// Stars only accumulate, because a false argument never clears a star earned before. Winning
	/// with (false,true,false) after (true,false,false) leaves stars 1 and 2 set. WillWin fires
	/// before any change, Completed fires on the first win only, and Won fires after the stars are
	/// updated.
	/// </summary>
	public virtual void Win(bool star1, bool star2, bool star3) {

		if (WillWin != null) {
			WillWin();
		}

		var wasCompleted = IsCompleted;
		IsCompleted = true;
		
		if (!wasCompleted && (Completed != null)) {
			Completed();
		}
		
		Star1IsCompleted = star1 || Star1IsCompleted;
		Star2IsCompleted = star2 || Star2IsCompleted;
		Star3IsCompleted = star3 || Star3IsCompleted;
		xpAwarded = true;

		if (Won != null) {
			Won();
		}
	}

	public virtual void Fail() {
		if (Failed != null) {
			Failed();
		}
	}

	private enum SaveTag {
		UniqueId,
		Completed,
		Star1,
		Star2,
		Star3,
		xpAwarded,
		NumberOfStars,
	}
	
	public Framework.SaveValue Save(SaveDocument document) {
		SaveObject save = new SaveObject();
		save[SaveTag.UniqueId] = _uniqueId;
		save[SaveTag.Completed] = IsCompleted;
		save[SaveTag.Star1] = Star1IsCompleted;
		save[SaveTag.Star2] = Star2IsCompleted;
		save[SaveTag.Star3] = Star3IsCompleted;
		save[SaveTag.xpAwarded] = xpAwarded;
		return save;
	}
	
	public void Load(SaveValue saveValue, SaveDocument document) {
		SaveObject save = saveValue as SaveObject;
		if (save == null) {
			return;
		}
		// Unlike xpAwarded, these four tags are read without a Has check.
		IsCompleted = (bool)save[SaveTag.Completed];
		Star1IsCompleted = (bool)save[SaveTag.Star1];
		Star2IsCompleted = (bool)save[SaveTag.Star2];
		Star3IsCompleted = (bool)save[SaveTag.Star3];

		if(save.Has(SaveTag.xpAwarded)){
			xpAwarded = (bool)save [SaveTag.xpAwarded];
		}

		// Backwards compatible with old levels that just store the number of stars
		int numberOfStars = (int)save.Get(SaveTag.NumberOfStars, 0);
		// A legacy count only adds stars on top of the loaded booleans. A count of 2 sets stars 1
		// and 2, and 0 or any value above 3 changes nothing.
		if (numberOfStars == 1) {
			Star1IsCompleted = true;
		} else if (numberOfStars == 2) {
			Star1IsCompleted = true;
			Star2IsCompleted = true;
		} else if (numberOfStars == 3) {
			Star1IsCompleted = true;
			Star2IsCompleted = true;
			Star3IsCompleted = true;
		}
	}


	public virtual void OnBeforeSerialize() {
	}
	
	public virtual void OnAfterDeserialize() {
	}

	protected virtual void OnDisable(){
		IsCompleted = false;
		Star1IsCompleted = false;
		Star2IsCompleted = false;
		Star3IsCompleted = false;
		RegionProvider = null;
		NumberProvider = null;
		xpAwarded = false;
	}

	
}
