/*
 * Objective to carry ProgressTotal passengers from one spot to another, possibly over several
 * round trips limited by the airplane's capacity. Start subscribes to both spots' landing events
 * and freezes their type rerolls, and Stop undoes both. Landing at _from boards passengers as
 * pending progress, and landing at _to adds them to the recorded progress.
 */
using UnityEngine;
using System.Collections.Generic;

public class PassengersObjective : FreeFlightObjective
{
    public MissionSpot _from;
    public MissionSpot _to;

    private int _passengersOnBoard;

    public PassengersObjective(MissionSpot current, MissionSpot from, MissionSpot to, int progressTotal, Texture2D icon)
        : base(current, progressTotal, icon)
    {
        _from = from;
        _to = to;
    }

    public int GetPassengersOnBoard()
    {
        return _passengersOnBoard;
    }

    public override void Start()
    {
        base.Start();
        _from.LandedSpotEvent += OnLandedFrom;
        _to.LandedSpotEvent += OnLandedTo;


        _from.ObjectiveStarted();
        _to.ObjectiveStarted();

        // When the objective starts at _from, passengers board at once, with no need to take off
        // and land again.
        if (_currentMissionSpot == _from)
        {
            OnLandedFrom(_from);
        }
    }

    public override void Stop()
    {
        base.Stop();
        _from.LandedSpotEvent -= OnLandedFrom;
        _to.LandedSpotEvent -= OnLandedTo;

        _from.ObjectiveStopped();
        _to.ObjectiveStopped();
    }

    public override bool IsAirplaneAble()
    {
        // Requires capacity for the whole total, so no accepted mission needs more than one trip.
        return App.User.SelectedAirplane.PassengersCapacity >= ProgressTotal;
    }

    private void OnLandedFrom(MissionSpot spot)
    {
        int capacity = App.User.SelectedAirplane.PassengersCapacity;
        // Boards only what is still undelivered; e.g. capacity 4, total 10 and 8 delivered board
        // min(4, 2) = 2.
        int maxPassengers = Mathf.Min(capacity, ProgressTotal - ProgressPartial);

        _passengersOnBoard = maxPassengers;

        ProgressPrepare(_passengersOnBoard);
    }
    
    private void OnLandedTo(MissionSpot spot)
    {
        // Zeroing after delivery makes a repeat landing at _to add nothing until the airplane
        // boards again at _from.
        SetProgress(ProgressPartial + _passengersOnBoard);
        _passengersOnBoard = 0;
    }

    public override int GetReward()
    {
        // The base is 80 per passenger, clamped to 80..2000, plus 5% of the distance between the
        // spots, all times the region multiplier; e.g. 5 passengers over 2000 units give (400 +
        // 100) * multiplier.
        return (int)((Mathf.Clamp(ProgressTotal * 80, 80, 2000) + (int)(Vector3.Distance(_from.transform.position, _to.transform.position) * 0.05f)) * App.User.Regions.Selected.FreeFlight.MissionsRewardMultiplier);
    }

    public override string GetDescription()
    {
        return string.Format(Localization.Get("FreeFlightPassengersMissionDesc"), ProgressTotal, _from.SpotName, _to.SpotName);
    }

    public override List<RadioMsg> RadioMessages()
    {
        List<RadioMsg> messages = new List<RadioMsg>();
        
        RadioMsg message1 = ScriptableObject.CreateInstance<RadioMsg>();
        message1.Init("FreeFlightPassengersRadioMessage1_1");
        messages.Add(message1);

        RadioMsg message2 = ScriptableObject.CreateInstance<RadioMsg>();
        message2.Init("FreeFlightPassengersRadioMessage1_2", 5.0f, false, true);
        messages.Add(message2);

        RadioMsg message3 = ScriptableObject.CreateInstance<RadioMsg>();
        message3.Init(string.Format(Localization.Get("FreeFlightPassengersRadioMessage1_3"), ProgressTotal, _to.SpotName), 60.0f, false, true, true, true);
        messages.Add(message3);
        
        return messages;
    }

    public override float GetTravelDistance()
    {
        return Vector3.Distance(_from.transform.position, _to.transform.position);
    }

    public override Vector3 MapPosition()
    {
        return _to.transform.position;
    }
}
