using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// A mission of a region: its texts, rewards and the airplanes it allows or needs.
public class MissionData : LevelData
{
	[SerializeField] private string _name;
	[SerializeField] private string _summary;
	[SerializeField] private string _location;
	[SerializeField] private int _fixedReward;
	[SerializeField] private int[] _starRewards = new int[3];
	[SerializeField] private int _fixedXpReward;
	[SerializeField] private int _xpReward;
	[SerializeField] private AirplaneData[] _missionAirplanes = new AirplaneData[0];
	[SerializeField] private bool _airplanesRequired;
	[SerializeField] private bool _supportsGlider;
	[SerializeField] private bool _supportsSeaAirplanes;
	[SerializeField] private bool _supportsAmphibiusAirplanes = true;

	public string Name { get { return _name; } }
	public string Summary { get { return _summary; } }
	public string Location { get { return _location; } }
	public int FixedReward { get { return _fixedReward; } }
	public int FixedXpReward { get { return _fixedXpReward; } }
	/// XP for a first win, on top of the fixed XP.
	public int XpReward { get { return _xpReward; } }
	public AirplaneData[] MissionAirplanes { get { return _missionAirplanes; } }
	public bool AirplanesRequired { get { return _airplanesRequired; } }
	public bool SupportsGlider { get { return _supportsGlider; } }
	public bool SupportsSeaAirplanes { get { return _supportsSeaAirplanes; } }
	public bool SupportsAmphibiusAirplanes { get { return _supportsAmphibiusAirplanes; } }

	/// The coins for the star at that index.
	public int RewardForStar(int star)
	{
		return _starRewards[star];
	}

	/// The airplanes it can't be flown without: downloaded before it starts.
	public List<AirplaneData> RequiredAssets
	{
		get { return _airplanesRequired ? _missionAirplanes.ToList() : new List<AirplaneData>(); }
	}

	public bool IsReady { get { return RequiredAssets.All(a => a.IsReady); } }
}
