/*
 * Runs free-flight mode around one airplane: Init binds it and prepares the scene's mission spots,
 * StartObjective runs one objective at a time, and Update both adds up flight time and counts down
 * the objective's clock. An objective ends either through its own completion event or through the
 * clock, and both paths go through EndObjective, which unsubscribes and stops it before the
 * matching controller event is raised. Flight time builds up until GetRewardFlightTime turns it
 * into coins and resets it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FreeFlightController : MonoBehaviour
{
    [SerializeField]
    private Transform _overviewCameraPosition;

    [SerializeField]
    private AirplaneStart _airplaneStart;

    [SerializeField]
    private float _coinsPerFlightSecond = 1.0f;

    [SerializeField]
    private int _maxFlightTimeReward = 1000;

    public Action<FreeFlightObjective> EventObjectiveStarted;
    public Action<FreeFlightObjective> EventObjectiveCompleted;
    public Action<FreeFlightObjective> EventObjectiveTimeOut;
    public Action<int, int> EventObjectiveProgress;
    public Action<int> EventObjectiveProgressPrepare;
    public Action<List<MissionSpot>> EventSpotsLoaded;

    private List<MissionSpot> _spots;
    private Airplane _airplane;
    private FreeFlightObjective _objective;
    private float _remainingTime;
    private float _flightTime;

    public Transform OverviewCameraPosition
    {
        get { return _overviewCameraPosition; }
    }

    public AirplaneStart AirplaneStart
    {
        get { return _airplaneStart; }
    }

    private List<MissionSpot> Spots
    {
        get
        {
            if (_spots == null)
            {
                // Found once on first use and then cached, so spots created later are never
                // included.
                _spots = new List<MissionSpot>(FindObjectsOfType<MissionSpot>());
            }
            return _spots;
        }
    }

    // A spot the selected airplane can stand on: water airplanes on water, the others on ground unless they land on water.
    public MissionSpot RandomMissionSpot
    {
        get
        {
            AirplaneData airplane = App.User.SelectedAirplane;
            List<MissionSpot> spots = Spots.FindAll(s => s.SpotType == MissionSpot.SpotPlaceType.Water
                ? airplane.IsWater || airplane.LandOnWater : !airplane.IsWater);
            // No spot suits the selected airplane, so any spot in the scene is used instead.
            if (spots.Count == 0)
            {
                spots = Spots;
            }
            return spots[UnityEngine.Random.Range(0, spots.Count)];
        }
    }

    /// <summary>
    /// Must run before Update can count flight time, because Update skips everything about the
    /// airplane while _airplane is null; it also zeroes the flight time not yet rewarded.
    /// </summary>
    public void Init(Airplane airplane)
    {
        _airplane = airplane;
        _flightTime = 0;
        foreach (MissionSpot spot in Spots)
        {
            spot.Init(airplane);
        }

        if (EventSpotsLoaded != null)
        {
            EventSpotsLoaded(Spots);
        }
    }

    public MissionSpot GetMissionSpot(string spotName)
    {
        return Spots.Find(s => s.SpotName == spotName);
    }

    public bool IsObjectiveActive()
    {
        return _objective != null;
    }

    public FreeFlightObjective GetObjective()
    {
        return _objective;
    }

    public void StartObjective(FreeFlightObjective objective)
    {
        _objective = objective;
        // An objective time of zero or less gives no time-out, because Update only counts down
        // while the remaining time is positive.
        _remainingTime = objective.ObjectiveTime;
        objective.CompletedEvent += ObjectiveCompleted;
        objective.ProgressEvent += ObjectiveProgress;
        objective.ProgressPrepareEvent += ObjectiveProgressPrepare;
        objective.Start();

        if (EventObjectiveStarted != null)
        {
            EventObjectiveStarted(objective);
        }
    }

    // Coins for the time flown since the last reward.
    public int GetRewardFlightTime()
    {
        // For example, 120 s flown at 1 coin per second with a multiplier of 1.5 gives 180 coins;
        // the result is capped at _maxFlightTimeReward.
        float coins = _flightTime * _coinsPerFlightSecond * App.User.Regions.Selected.FreeFlight.MissionsRewardMultiplier;
        // Reset before returning, so each second of flight is paid at most once.
        _flightTime = 0;
        return Mathf.Min(_maxFlightTimeReward, Mathf.RoundToInt(coins));
    }

    public void ResetGlider()
    {
        _airplane.RestoreSnapshot(_airplaneStart.AirplaneSnapshot);
    }

    /// <summary>
    /// The handlers are removed before Stop so the objective can no longer reach this controller;
    /// the ended objective is returned for the event the caller raises.
    /// </summary>
    private FreeFlightObjective EndObjective()
    {
        FreeFlightObjective objective = _objective;
        _objective = null;
        objective.CompletedEvent -= ObjectiveCompleted;
        objective.ProgressEvent -= ObjectiveProgress;
        objective.ProgressPrepareEvent -= ObjectiveProgressPrepare;
        objective.Stop();
        return objective;
    }

    private void ObjectiveCompleted()
    {
        FreeFlightObjective objective = EndObjective();
        if (EventObjectiveCompleted != null)
        {
            EventObjectiveCompleted(objective);
        }
    }

    private void ObjectiveProgress(int partial, int total)
    {
        if (EventObjectiveProgress != null)
        {
            EventObjectiveProgress(partial, total);
        }
    }

    private void ObjectiveProgressPrepare(int amount)
    {
        if (EventObjectiveProgressPrepare != null)
        {
            EventObjectiveProgressPrepare(amount);
        }
    }

    private void Update()
    {
        if (_airplane != null)
        {
            Airplane.State state = _airplane.GetCurrentState();
            // Flight time only counts while the airplane is off the ground and not crashed; the
            // same delta also adds to the user's lifetime total.
            if (state != Airplane.State.Landed && state != Airplane.State.Taxing && state != Airplane.State.Crashed)
            {
                _flightTime += GameTime.DeltaTime;
                App.User.TotalFlightTime += GameTime.DeltaTime;
            }
        }

        if (_objective != null && _remainingTime > 0)
        {
            _remainingTime -= GameTime.DeltaTime;
            if (_remainingTime <= 0)
            {
                FreeFlightObjective objective = EndObjective();
                if (EventObjectiveTimeOut != null)
                {
                    EventObjectiveTimeOut(objective);
                }
            }
        }
    }
}
