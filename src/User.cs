/*
 * Holds the player's state and raises events when coins, XP, flight time or tickets change through
 * their setters. InventoryList counts items by unique id, and RegionList keeps the regions sorted
 * by Number with a selected region and level. Save writes the values into a SaveObject under
 * SaveTag keys. Load reads them back with defaults for missing ones and writes the fields
 * directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Framework;
using UnityEngine;

/// The player: coins, XP, options, owned items, regions and their levels, lottery and powerups.
/// Saved and loaded by App through ISaveable.
public class User : ISaveable
{
	public static class Profile
	{
		public enum PowerupType
		{
			FLARES,
			SMOKE,
			WATER,
			DROP,
		}
	}

	/// XP a player level takes.
	public const int XpPerLevel = 1000;

	/// Items owned, by their unique id.
	public class InventoryList
	{
		public class Entry
		{
			public int Amount;
		}

		readonly Dictionary<string, Entry> _entries = new Dictionary<string, Entry>();

		public Entry this[InventoryItemData item]
		{
			get
			{
				Entry entry;
				// Reading the indexer creates a zero entry for an unknown item, so Contains and
				// CanAdd add entries too; Save drops these because it keeps only nonzero amounts.
				if (!_entries.TryGetValue(item.UniqueId, out entry))
				{
					_entries[item.UniqueId] = entry = new Entry();
				}
				return entry;
			}
		}

		public bool Contains(InventoryItemData item)
		{
			return item != null && this[item].Amount > 0;
		}

		/// An airplane is owned once; anything else can be added again.
		public bool CanAdd(InventoryItemData item)
		{
			// A null item fails here, and StoreItem.Apply then reports that the item can't be
			// given.
			return item != null && !(item is AirplaneData && Contains(item));
		}

		public void Add(InventoryItemData item, int amount = 1)
		{
			this[item].Amount += amount;
		}

		/// Every known item of that kind, owned or not.
		public List<T> GetItemsData<T>() where T : InventoryItemData
		{
			// An empty path searches all of Resources, so every asset of that type is returned.
			return Resources.LoadAll<T>("").ToList();
		}

		internal SaveObject Save()
		{
			var save = new SaveObject();
			foreach (var pair in _entries.Where(p => p.Value.Amount != 0))
			{
				save[pair.Key] = pair.Value.Amount;
			}
			return save;
		}

		internal void Load(SaveObject save)
		{
			// Entries missing from the save are gone after loading, and amounts are replaced, not
			// added.
			_entries.Clear();
			foreach (var pair in save)
			{
				_entries[pair.Key] = new Entry { Amount = (int)pair.Value };
			}
		}
	}

	/// The regions in order, the one selected and its selected level.
	public class RegionList : IEnumerable<RegionData>
	{
		readonly List<RegionData> _regions;
		RegionData _selected;

		public RegionList(IEnumerable<RegionData> regions)
		{
			// Sorted by Number, so index 0 is the lowest-numbered region; Top falls back to it
			// when none is unlocked.
			_regions = regions.OrderBy(r => r.Number).ToList();
		}

		public RegionData this[int index] { get { return _regions[index]; } }

		public int Count { get { return _regions.Count; } }

		/// The furthest region reached: the last unlocked one.
		public RegionData Top { get { return _regions.LastOrDefault(r => r.IsUnlocked) ?? _regions[0]; } }

		public RegionData Selected
		{
			// Null until something is set, so the selection follows Top as regions unlock.
			get { return _selected ?? Top; }
			set { _selected = value; }
		}

		/// The selected region's selected level; setting it selects its region too.
		public LevelData SelectedLevel
		{
			get { return Selected.SelectedLevel; }
			set
			{
				// A level with a region provider moves the selection to its region first, so the
				// next line sets the level on that region; any other level goes to the region
				// already selected.
				if (value != null && value.RegionProvider != null)
				{
					_selected = value.Region;
				}
				Selected.SelectedLevel = value;
			}
		}

		public IEnumerator<RegionData> GetEnumerator() { return _regions.GetEnumerator(); }

		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	public event Action<int, int> EventSoftCurrencyChanged;
	public event Action<int> EventLevelUP;
	public event Action<int> EventLotteryTickesChanged;
	public event Action<float, float> EventFlightTimeChanged;

	readonly AirplaneData _starterAirplane;
	int _softCurrency;
	int _xp;
	int _lotteryTickets;
	float _totalFlightTime;
	readonly HashSet<Profile.PowerupType> _unlockedPowerups = new HashSet<Profile.PowerupType>();

	public User(AirplaneData starterAirplane, IEnumerable<RegionData> regions, int softCurrency)
	{
		_starterAirplane = starterAirplane;
		_softCurrency = softCurrency;
		Inventory = new InventoryList();
		Regions = new RegionList(regions);
		SelectedAirplane = starterAirplane;
		// The starter airplane is owned from the start; Load later replaces the whole inventory
		// with the saved one.
		Inventory.Add(starterAirplane);
		ControlTypeArcade = true;
		LotteryRewardDate = DateTime.MinValue;
		LotteryRewardsData = Resources.LoadAll<LotteryRewardData>("Lottery").ToList();
		LotteryRewardsOrder = new[] { "Coins", "Flares", "Airplane" }.Select(prize => Resources.Load<LotteryRewardData>("Lottery/" + prize)).ToList();
	}

	public InventoryList Inventory { get; private set; }
	public RegionList Regions { get; private set; }
	public AirplaneData SelectedAirplane { get; set; }
	public bool ControlTypeArcade { get; set; }
	public int TotalLoons { get; set; }
	public bool VideoRewardAvailable { get; set; }
	public bool HasCompletedMission { get; set; }

	public int SoftCurrency
	{
		get { return _softCurrency; }
		set
		{
			// The change passed on can be negative or zero: going from 500 to 300 passes (300,
			// -200), and setting the same value still raises the event, with 0.
			int added = value - _softCurrency;
			_softCurrency = value;
			if (EventSoftCurrencyChanged != null)
			{
				EventSoftCurrencyChanged(_softCurrency, added);
			}
		}
	}

	/// The player level its XP reaches, from 1.
	public int Level { get { return 1 + _xp / XpPerLevel; } }

	public int XP
	{
		get { return _xp; }
		set
		{
			// Integer division makes each level 1000 XP: going from 900 to 2100 moves from level 1
			// to 3 and raises EventLevelUP once, with 3.
			int level = Level;
			_xp = value;
			if (Level > level && EventLevelUP != null)
			{
				EventLevelUP(Level);
			}
		}
	}

	public float TotalFlightTime
	{
		get { return _totalFlightTime; }
		set
		{
			float added = value - _totalFlightTime;
			_totalFlightTime = value;
			if (EventFlightTimeChanged != null)
			{
				EventFlightTimeChanged(_totalFlightTime, added);
			}
		}
	}

	public int TotalStars()
	{
		return Regions.Sum(r => r.Levels.Sum(l => l.NumberOfStars));
	}

	public int LotteryTickets
	{
		get { return _lotteryTickets; }
		set
		{
			_lotteryTickets = value;
			if (EventLotteryTickesChanged != null)
			{
				EventLotteryTickesChanged(_lotteryTickets);
			}
		}
	}

	/// The lottery's prizes, in the order the strip shows them.
	public List<LotteryRewardData> LotteryRewardsData { get; private set; }

	/// The prizes the first spins give, in order; random after them.
	public List<LotteryRewardData> LotteryRewardsOrder { get; private set; }

	/// How many spins have been won.
	public int CurrentLotteryPrize { get; set; }

	/// When the next daily lottery ticket is due.
	public DateTime LotteryRewardDate { get; set; }

	public bool HasUnlockedPowerup(Profile.PowerupType type)
	{
		return _unlockedPowerups.Contains(type);
	}

	public void SetUnlockedPowerup(Profile.PowerupType type, bool unlocked = true)
	{
		if (unlocked) _unlockedPowerups.Add(type);
		else _unlockedPowerups.Remove(type);
	}

	enum SaveTag
	{
		SoftCurrency,
		XP,
		SelectedAirplane,
		ControlTypeArcade,
		Inventory,
		Regions,
		TotalLoons,
		TotalFlightTime,
		LotteryTickets,
		CurrentLotteryPrize,
		LotteryRewardDate,
		Powerups,
		VideoRewardAvailable,
		HasCompletedMission,
	}

	public SaveValue Save(SaveDocument document)
	{
		var save = new SaveObject();
		save[SaveTag.SoftCurrency] = _softCurrency;
		save[SaveTag.XP] = _xp;
		// The airplane is saved by UniqueId, and Load looks it up again among all airplane assets.
		save[SaveTag.SelectedAirplane] = SelectedAirplane != null ? SelectedAirplane.UniqueId : null;
		save[SaveTag.ControlTypeArcade] = ControlTypeArcade;
		save[SaveTag.Inventory] = Inventory.Save();
		var regions = new SaveObject();
		foreach (RegionData region in Regions)
		{
			// Each region is keyed by its Number as text, the key Load uses for the same region.
			regions[region.Number.ToString()] = region.Save(document);
		}
		save[SaveTag.Regions] = regions;
		save[SaveTag.TotalLoons] = TotalLoons;
		save[SaveTag.TotalFlightTime] = _totalFlightTime;
		save[SaveTag.LotteryTickets] = _lotteryTickets;
		save[SaveTag.CurrentLotteryPrize] = CurrentLotteryPrize;
		// The date is stored as its tick count in text, and long.Parse in Load gives back the
		// exact value.
		save[SaveTag.LotteryRewardDate] = LotteryRewardDate.Ticks.ToString();
		// Enum names joined with commas, e.g. "FLARES,WATER"; an empty set saves "".
		save[SaveTag.Powerups] = string.Join(",", _unlockedPowerups);
		save[SaveTag.VideoRewardAvailable] = VideoRewardAvailable;
		save[SaveTag.HasCompletedMission] = HasCompletedMission;
		return save;
	}

	public void Load(SaveValue saveValue, SaveDocument document)
	{
		var save = saveValue as SaveObject;
		if (save == null)
		{
			return;
		}
		// Fields are written directly, not through the setters, so loading raises none of the
		// change events; coins default to the value already held.
		_softCurrency = (int)save.Get(SaveTag.SoftCurrency, _softCurrency);
		_xp = (int)save.Get(SaveTag.XP, 0);
		ControlTypeArcade = (bool)save.Get(SaveTag.ControlTypeArcade, true);
		if (save[SaveTag.Inventory] is SaveObject inventory)
		{
			Inventory.Load(inventory);
		}
		string selected = save[SaveTag.SelectedAirplane] as string;
		// An airplane id that is missing or matches no asset falls back to the starter airplane.
		SelectedAirplane = Inventory.GetItemsData<AirplaneData>().FirstOrDefault(a => a.UniqueId == selected) ?? _starterAirplane;
		if (save[SaveTag.Regions] is SaveObject regions)
		{
			foreach (RegionData region in Regions)
			{
				// The region list, not the save, decides which regions load, so saved entries for
				// regions not in the list are ignored.
				region.Load(regions[region.Number.ToString()] as SaveValue, document);
			}
		}
		TotalLoons = (int)save.Get(SaveTag.TotalLoons, 0);
		_totalFlightTime = (float)save.Get(SaveTag.TotalFlightTime, 0f);
		_lotteryTickets = (int)save.Get(SaveTag.LotteryTickets, 0);
		CurrentLotteryPrize = (int)save.Get(SaveTag.CurrentLotteryPrize, 0);
		// A missing date reads as "0", which is tick 0, the DateTime.MinValue a new user starts
		// with.
		LotteryRewardDate = new DateTime(long.Parse((string)save.Get(SaveTag.LotteryRewardDate, "0")));
		_unlockedPowerups.Clear();
		// RemoveEmptyEntries turns the empty default into no names, and each name is parsed back
		// into the enum member Save wrote.
		foreach (string name in ((string)save.Get(SaveTag.Powerups, "")).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
		{
			_unlockedPowerups.Add((Profile.PowerupType)Enum.Parse(typeof(Profile.PowerupType), name));
		}
		VideoRewardAvailable = (bool)save.Get(SaveTag.VideoRewardAvailable, false);
		HasCompletedMission = (bool)save.Get(SaveTag.HasCompletedMission, false);
	}
}
