/*
 * Each mission is linked back to its region: OnEnable gives every LevelData closures that return
 * this region and its list index, so mission numbers follow list order. Save and Load round-trip
 * only the runtime unlock flag and each level's own data, keyed by UniqueId. SelectedLevel falls
 * back to the furthest level reached, which is recomputed from completion flags on every read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Framework;
using UnityEngine;

/// A region of the map: its missions in order, its free flight and what unlocks it.
public class RegionData : ScriptableObject, ISaveable
{
	/// The region's free-flight figures.
	[Serializable]
	public class FreeFlightSettings
	{
		public int StarsNeeded;
		public float MissionsRewardMultiplier = 1;
		public int MissionXpReward = 50;
		public int BalloonReward = 100;
		public int BalloonXpReward = 5;
	}

	/// The region's missions, numbered from 0.
	public class LevelList : IEnumerable<LevelData>
	{
		readonly List<LevelData> _levels;

		public LevelList(List<LevelData> levels) { _levels = levels; }

		public LevelData this[int index] { get { return _levels[index]; } }

		public int Count { get { return _levels.Count; } }

		public int GetCompletedCount() { return _levels.Count(l => l.IsCompleted); }

		/// The furthest level reached: the first one not completed, or the last.
		public LevelData Top { get { return _levels.FirstOrDefault(l => !l.IsCompleted) ?? _levels.LastOrDefault(); } }

		public IEnumerator<LevelData> GetEnumerator() { return _levels.GetEnumerator(); }

		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	[SerializeField] private int _number;
	[SerializeField] private string _title;
	[SerializeField] private bool _hidden;
	[SerializeField] private bool _unlockedAtStart;
	[SerializeField] private int _starsNeeded;
	[SerializeField] private LevelData _levelRequiredToUnlock;
	[SerializeField] private List<LevelData> _levels = new List<LevelData>();
	[SerializeField] private MissionData _freeFlightMission;
	[SerializeField] private FreeFlightSettings _freeFlight = new FreeFlightSettings();

	bool _unlocked;
	LevelList _levelList;
	LevelData _selectedLevel;

	public int Number { get { return _number; } }
	public string Title { get { return _title; } }
	public bool Hidden { get { return _hidden; } }
	/// <summary>
	/// The saved flag is ORed with the authored one, so a region unlocked at start stays unlocked
	/// even when Load reads false.
	/// </summary>
	public bool IsUnlocked { get { return _unlocked || _unlockedAtStart; } }
	public int StarsNeeded { get { return _starsNeeded; } }
	public LevelData LevelRequiredToUnlock { get { return _levelRequiredToUnlock; } }
	/// <summary>
	/// The wrapper is created once over the same _levels list, so it reflects later changes to that
	/// list.
	/// </summary>
	public LevelList Levels { get { return _levelList ?? (_levelList = new LevelList(_levels)); } }
	public LevelData this[int index] { get { return _levels[index]; } }
	public FreeFlightSettings FreeFlight { get { return _freeFlight; } }
	public MissionData FreeFlightMission { get { return _freeFlightMission; } }

	/// The level picked in this region: the furthest reached until one is picked.
	public LevelData SelectedLevel
	{
		// Without a pick, Top is recomputed on each read, so the selection advances as levels are
		// completed; setting null restores this fallback.
		get { return _selectedLevel ?? Levels.Top; }
		set { _selectedLevel = value; }
	}

	public void Unlock()
	{
		_unlocked = true;
	}

	/// Tells each of its levels, and its free flight (numbered after them), which region and number it has.
	void OnEnable()
	{
		for (int i = 0; i < _levels.Count; i++)
		{
			// i is copied into a loop-local so each closure captures its own index, because the
			// for variable is shared and every closure would otherwise see its final value.
			int number = i;
			_levels[i].RegionProvider = level => this;
			_levels[i].NumberProvider = level => number;
		}
		if (_freeFlightMission != null)
		{
			_freeFlightMission.RegionProvider = level => this;
			// _levels.Count is read when the number is asked for, so the free flight stays one
			// past the last mission index.
			_freeFlightMission.NumberProvider = level => _levels.Count;
		}
	}

	enum SaveTag
	{
		Unlocked,
		Levels,
	}

	public SaveValue Save(SaveDocument document)
	{
		var save = new SaveObject();
		// Only the runtime flag is stored; _unlockedAtStart comes from the asset.
		save[SaveTag.Unlocked] = _unlocked;
		var levels = new SaveObject();
		foreach (LevelData level in _levels)
		{
			// Entries are keyed by UniqueId, and Load looks them up the same way, so the order of
			// levels does not matter to the save.
			levels[level.UniqueId] = level.Save(document);
		}
		save[SaveTag.Levels] = levels;
		return save;
	}

	public void Load(SaveValue saveValue, SaveDocument document)
	{
		var save = saveValue as SaveObject;
		// A missing save, or one that is not a SaveObject, leaves the region as it is.
		if (save == null)
		{
			return;
		}
		_unlocked = (bool)save.Get(SaveTag.Unlocked, false);
		var levels = save[SaveTag.Levels] as SaveObject;
		foreach (LevelData level in _levels)
		{
			// A level with no saved entry keeps its current state, and so does every level when
			// the save has no levels object.
			if (levels != null && levels.Has(level.UniqueId))
			{
				level.Load((SaveValue)levels[level.UniqueId], document);
			}
		}
	}
}
