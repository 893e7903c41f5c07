/*
 * Assigns the player a group in each A/B test by a weighted random draw from remote settings,
 * persists the assignments, and answers group lookups. Assignment happens on the first
 * remote-config change unless Load has already restored saved groups. Either path sets _isSet,
 * which then blocks any re-roll and lets SaveABTests write. If Load runs after a change has
 * already rolled groups, the saved values overwrite them, but the rolled groups have already been
 * sent to Analytics.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Framework;

public class ABTestManager : MonoBehaviour
{

	public const int GroupA = 0;
	public const int GroupB = 1;
	public const int GroupC = 2;
	public const int GroupD = 3;
	public const int GroupE = 4;
	public const int GroupF = 5;
	public const int GroupG = 6;

	const int NoTestGroup = 0;

	public enum TestGroup
	{
		iapPlanesGoFirst,
		rouletteDiscount,
		freeCoinsVideoAd,
		BRIBEVELPickFuTest
	}

	enum SaveTag 
	{ 
		ABTestGroups 
	}
	
	bool _isSet = false;
	
	Dictionary<TestGroup, int> _abTestGroups = new Dictionary<TestGroup, int>();

	void Start()
	{
		App.RemoteConfig.Changed += OnRemoteConfigUpdate;
	}

	void OnDestroy()
	{
		App.RemoteConfig.Changed -= OnRemoteConfigUpdate;
	}

	class ABTestConfig
	{
		public Dictionary<string, List<float>> Tests;

		public ABTestConfig()
		{
			Tests = new Dictionary<string, List<float>>() {
				{ TestGroup.iapPlanesGoFirst.ToString(), new List<float>() { 1 } },
				{ TestGroup.rouletteDiscount.ToString(), new List<float>() { 1 } },
				{ TestGroup.freeCoinsVideoAd.ToString(), new List<float>() { 1 } },
				{ TestGroup.BRIBEVELPickFuTest.ToString(), new List<float>() { 1 } }
			};
		}

		public static readonly ABTestConfig Default = new ABTestConfig();

		public List<float> GetABTestChances(TestGroup test)
		{
			List<float> chances;
			if (Tests.TryGetValue(test.ToString(), out chances))
			{
				return chances;
			}
			//Default config
			return new List<float>() { 1 };
		}
	}

	ABTestConfig GetConfig() => App.RemoteConfig.Get<ABTestConfig>("ABTestManager") ?? ABTestConfig.Default;

	/// <summary>
	/// Weighted pick: with weights [1, 3] the total is 4, and a draw of 2.5 fails 2.5 &lt; 1, drops
	/// to 1.5, then passes 1.5 &lt; 3, giving index 1 (GroupB). A zero total, or a draw landing
	/// exactly on the total, yields NoTestGroup, which equals GroupA.
	/// </summary>
	int GetABTestRandomGroup(TestGroup test) 
	{
        var chances = GetConfig().GetABTestChances(test);
		var totalChance = chances.Sum();

        if (totalChance == 0) 
		{
			return NoTestGroup;
		}

		var val = UnityEngine.Random.Range( 0, totalChance);

        for( int i = 0; i < chances.Count; i++ ) 
        {
            if( val < chances[i] ) 
            {
                return i;
            }
            val -= chances[i];
        }
        
        return ABTestManager.NoTestGroup;
	}

	/// <summary>
	/// Unassigned tests also report NoTestGroup, which cannot be told apart from GroupA.
	/// </summary>
	public int GetGroup(TestGroup test) 
	{
		if (_abTestGroups.ContainsKey(test))
		{
			return _abTestGroups[test];
		}
		return NoTestGroup;
	}

	public void Load(SaveObject saveObject)
	{
		if (saveObject.Has(SaveTag.ABTestGroups))
		{
			var savedABTests = saveObject[SaveTag.ABTestGroups] as SaveObject;
			if (savedABTests != null)
			{
				foreach (var KeyVal in savedABTests) 
				{
					// Saved names that are not TestGroup members are dropped, so they disappear on
					// the next save.
					if (!Enum.IsDefined(typeof(TestGroup), KeyVal.Key)) 
					{
						continue;
					}
					TestGroup test = (TestGroup) Enum.Parse(typeof(TestGroup), KeyVal.Key);
					_abTestGroups[test] = (int) KeyVal.Value;
				}
			}
			// Set even when the stored entry is not a SaveObject, which still blocks the random
			// assignment.
			_isSet = true;
		}
	}

	public void SaveABTests(SaveObject saveObject) 
	{
		if (_isSet)
		{
			SaveObject abTestsSaveObject = new SaveObject();
			foreach(KeyValuePair<TestGroup, int> element in _abTestGroups)
			{
				abTestsSaveObject[element.Key] = element.Value;
			}
			saveObject[SaveTag.ABTestGroups] = abTestsSaveObject;
		}
	}
	
	public void OnRemoteConfigUpdate()
	{
		// Only do it once.
		if (!_isSet)
		{
			foreach (TestGroup test in Enum.GetValues(typeof(TestGroup))) {
				_abTestGroups[test] = GetABTestRandomGroup(test);
				Analytics.SetABTestGroup (test.ToString(), _abTestGroups [test]);
			}
			_isSet = true;
		}
	}
}
