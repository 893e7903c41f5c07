/*
 * Objective that is completed when the airplane enters a chosen rescue area. Start activates the
 * area, which places a character, and subscribes to its enter event, and Stop undoes both. The
 * reward scales with the distance from the starting spot to the area.
 */
using UnityEngine;
using System.Collections.Generic;

public class RescueObjective : FreeFlightObjective
{
    private RescueArea _currentArea;
    public RescueObjective(MissionSpot currentSpot, Texture2D icon, RescueArea area, int areanumber)
        : base(currentSpot, icon)
    {
        _currentArea = area;
        _areanumber = areanumber;
    }
    /// <summary>
    /// Index of the area in the creator's list; saving it lets RescueObjectiveCreator.Create(spot,
    /// index) rebuild the same objective.
    /// </summary>
    public int _areanumber;

    public override void Start()
    {
        base.Start();
        _currentArea.Activate();
        _currentArea.EnterAreaEvent += EnterArea;
    }

    public override void Stop()
    {
        base.Stop();
        _currentArea.Deactivate();
        _currentArea.EnterAreaEvent -= EnterArea;
    }

    private void EnterArea(MissionArea area, GameObject go)
    {
        // Any airplane-body entry completes the objective; the airplane's state is not checked.
        NotifyCompleted();
    }

    public override string GetDescription()
    {
        return _currentArea.SituationDescription;
    }

    public override List<RadioMsg> RadioMessages()
    {
        List<RadioMsg> messages = new List<RadioMsg>();

        RadioMsg message1 = ScriptableObject.CreateInstance<RadioMsg>();
        message1.Init("FreeFlightRescueRadioMessage1_1");
        messages.Add(message1);

        RadioMsg message2 = ScriptableObject.CreateInstance<RadioMsg>();
        message2.Init("FreeFlightRescueRadioMessage1_2", 5.0f, false, true);
        messages.Add(message2);

        RadioMsg message3 = ScriptableObject.CreateInstance<RadioMsg>();
        message3.Init("FreeFlightRescueRadioMessage1_3", 60.0f, false, true, true);
        messages.Add(message3);

        return messages;
    }

    public RescueArea GetArea()
    {
        return _currentArea;
    }

    public override int GetReward()
    {
        // E.g. 3000 units from spot to area give 300 times the region multiplier.
        return (int)(GetTravelDistance() * 0.1f * App.User.Regions.Selected.FreeFlight.MissionsRewardMultiplier);
    }

    public override float GetTravelDistance()
    {
        return Vector3.Distance(_currentMissionSpot.transform.position, _currentArea.transform.position);
    }

    public override Vector3 MapPosition()
    {
        return _currentArea.transform.position;
    }
}
