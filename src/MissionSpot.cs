/*
 * A landing spot that offers a randomly chosen mission type, shows it on its icon and the radar,
 * and builds that type's objectives through creator components on its parent. Init stores the
 * airplane and rolls a type. Update then rerolls it at a random interval, but only while no
 * objective is running and only when the spot is out of the airplane's forward view. Trigger
 * callbacks turn a Landed airplane state into one LandedSpotEvent and leaving the trigger into one
 * LeaveSpotEvent. Objectives call ObjectiveStarted and ObjectiveStopped to freeze and restart the
 * reroll timer.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class MissionSpot : MonoBehaviour 
{
    public enum MissionType
    {
        None,
        Passenger,
        Rescue,
        Drop,
        Coin,
        PassengerWater,
    }

    public enum SpotPlaceType
    {
        Ground,
        Water
    }

    [SerializeField]
    private MissionSpotIcon _icon;

    [SerializeField]
    private SpotPlaceType _spotType;

    [SerializeField]
    private string _spotName;

    [SerializeField]
    private Transform _airplaneSpawnPoint;

    /// <summary>
    /// Bounds for the random reroll interval in seconds, drawn anew on each Init.
    /// </summary>
    [SerializeField]
    private float _timeSecondsToChangeTypeMin = 60.0f;

    [SerializeField]
    private float _timeSecondsToChangeTypeMax = 180.0f;

    /// <summary>
    /// PassengersObjectiveCreator skips a spot as destination when the airplane's wingspan exceeds
    /// this.
    /// </summary>
    [SerializeField]
    private float _maxWingSpan = 10000;


    public Action<MissionSpot> LandedSpotEvent;
    public Action<MissionSpot> LeaveSpotEvent;

    /// <summary>
    /// True while an objective uses this spot; Update then stops the reroll timer.
    /// </summary>
    private bool _obectiveStarted;
    /// <summary>
    /// Set on the first Landed stay and cleared on exit, so each landing fires LandedSpotEvent only
    /// once.
    /// </summary>
    private bool _landed;

    private Airplane _airplane;

    private MissionType _currentType;

    private float _elapsedTime;

    private float _timeSecondsToChangeType;

    private PassengersObjectiveCreator _passengersObjectiveCreator;
    private RescueObjectiveCreator _rescueObjectiveCreator;
    private DropObjectiveCreator _dropObjectiveCreator;

    private readonly string AirplanecolliderTag = "AirplaneBody";
    private VisibleOnRadar _visibleOnRadar;

    public Transform AirplaneSpawnPoint
    {
        get
        {
            return _airplaneSpawnPoint;
        }
    }

    public string SpotName
    {
        get
        {
            return Localization.Get(_spotName);
        }
    }

    public VisibleOnRadar VisibleOnRadar
    {
        get
        {
            return _visibleOnRadar;
        }
    }

    public float MaxWingSpan
    {
        get
        {
            return _maxWingSpan;
        }
    }

    public SpotPlaceType SpotType
    {
        get { return _spotType; }
    }

    public MissionType CurrentType
    {
        get
        {
            return _currentType;
        }
    }

    private void Awake()
    {
        // The creators are read from the parent, so this spot must sit under the object holding
        // them; a missing one only fails when its type is built.
        _passengersObjectiveCreator = transform.parent.GetComponent<PassengersObjectiveCreator>();
        _rescueObjectiveCreator = transform.parent.GetComponent<RescueObjectiveCreator>();
        _dropObjectiveCreator = transform.parent.GetComponent<DropObjectiveCreator>();
        _visibleOnRadar = GetComponent<VisibleOnRadar>();
    }

    public List<FreeFlightObjective> GetObjectives()
    {
        List<FreeFlightObjective> objectives = new List<FreeFlightObjective>();

        // Each case yields three objectives; None and Coin fall through and return an empty list.
        switch (_currentType)
        {
            case MissionType.Passenger:
                // Passenger ranges rise per option; the upper bound is exclusive in the creator,
                // so 3 and 6 give 3 to 5 passengers.
                objectives.Add(_passengersObjectiveCreator.Create(this, 3, 6));
                objectives.Add(_passengersObjectiveCreator.Create(this, 10, 20));
                objectives.Add(_passengersObjectiveCreator.Create(this, 100, 300));
                break;
            case MissionType.PassengerWater:
                objectives.Add(_passengersObjectiveCreator.Create(this, 3, 6));
                objectives.Add(_passengersObjectiveCreator.Create(this, 10, 20));
                objectives.Add(_passengersObjectiveCreator.Create(this, 40, 50));
                break;
            case MissionType.Rescue:
                var RO = _rescueObjectiveCreator.Create(this, null, null);
                // Earlier areas are passed as exclusions, so the three rescue options use three
                // different areas.
                var RO1 = _rescueObjectiveCreator.Create(this, RO.GetArea(), null);
                var RO2 = _rescueObjectiveCreator.Create(this, RO.GetArea(), RO1.GetArea());

                objectives.Add(RO);
                objectives.Add(RO1);
                objectives.Add(RO2);
                break;
            case MissionType.Drop:
                var DO = _dropObjectiveCreator.Create(this, null, null);
                var DO1 = _dropObjectiveCreator.Create(this, DO.GetArea(), null);
                var DO2 = _dropObjectiveCreator.Create(this, DO.GetArea(), DO1.GetArea());

                objectives.Add(DO);
                objectives.Add(DO1);
                objectives.Add(DO2);

                break;
        }

        return objectives;
    }

    /// <summary>
    /// Rebuilds objectives from saved records by _savetype (0 passenger, 1 rescue, 2 drop),
    /// resolving spot names through the controller; other values are skipped.
    /// </summary>
    public List<FreeFlightObjective> RestoreObjectives(List<PassengersObjectiveSave> saved, FreeFlightController controller){
         List<FreeFlightObjective> objectives = new List<FreeFlightObjective>();
        foreach (PassengersObjectiveSave objective in saved)
        {
            switch (objective._savetype)
            {
                case 0:
                    objectives.Add(_passengersObjectiveCreator.Create(controller.GetMissionSpot(objective._from), controller.GetMissionSpot(objective._to), objective._passengers));
                    break;
                case 1:
                    objectives.Add(_rescueObjectiveCreator.Create(controller.GetMissionSpot(objective._from), objective._area));
                    break;
                case 2:
                    objectives.Add(_dropObjectiveCreator.Create(controller.GetMissionSpot(objective._from), objective._area, objective._dropobject));
                    break;
            }
        }
       
        return objectives;
    }

    public void Init(Airplane airplane)
    {
        _airplane = airplane;
        _elapsedTime = 0;
        // With the defaults 60 and 180, the spot waits between one and three minutes before trying
        // a new type.
        _timeSecondsToChangeType = UnityEngine.Random.Range(_timeSecondsToChangeTypeMin, _timeSecondsToChangeTypeMax);

        RandomMissionType();
    }

    public void ObjectiveStarted()
    {
        _obectiveStarted = true;
        // Hiding the icon while an objective runs keeps the spot from showing another offer.
        _icon.SetMissionType(MissionType.None);
    }

    public void ObjectiveStopped()
    {
        // Resetting the timer makes the next reroll wait a full interval after the objective ends.
        _elapsedTime = 0;
        _obectiveStarted = false;
    }

    public void ClearMission()
    {
        SetMissionType(MissionType.None);
    }

    private void RandomMissionType()
    {
        List<int> variants = new List<int>();

        // The checks run in order and the first match wins, so a water spot with an airplane that
        // cannot land on water offers only None, before any type check.
        if (SpotType == SpotPlaceType.Water && !App.User.SelectedAirplane.LandOnWater)
        {
            variants.AddRange(new int[] { (int)MissionType.None });
        }
        else if (SpotType == SpotPlaceType.Ground && App.User.SelectedAirplane.IsWater)
        {
            variants.AddRange(new int[] { (int)MissionType.None });
        }
        else if (App.User.SelectedAirplane.IsGlider)
        {
            variants.AddRange(new int[] { (int)MissionType.None, (int)MissionType.Coin });
        }
        else if (App.User.SelectedAirplane.IsWater)
        {
            variants.AddRange(new int[] { (int)MissionType.None, (int)MissionType.Rescue, (int)MissionType.Drop, (int)MissionType.Coin, (int)MissionType.PassengerWater });
        }
        else if (App.User.SelectedAirplane.IsAmphibius)
        {
            variants.AddRange(new int[] { (int)MissionType.None, (int)MissionType.Rescue, (int)MissionType.Drop, (int)MissionType.PassengerWater });
        }
        else
        {
            variants.AddRange(new int[] { (int)MissionType.None, (int)MissionType.Passenger, (int)MissionType.Rescue, (int)MissionType.Drop });
        }

        // The int overload of Random.Range excludes its upper bound, so each variant is equally
        // likely; e.g. a regular airplane has four variants, each with chance 1/4.
        SetMissionType((MissionType)variants[UnityEngine.Random.Range(0, variants.Count)]);
    }

    private void SetMissionType(MissionType type)
    {
        _currentType = type;
        _icon.SetMissionType(type);
        

        // The radar state mirrors the type; None falls to default and shows the spot as Completed.
        switch (type)
        {
            case MissionType.Passenger:
                this.VisibleOnRadar.State = MissionRadar.ItemState.Passengers;
                break;
            case MissionType.PassengerWater:
                this.VisibleOnRadar.State = MissionRadar.ItemState.Passengers;
                break;
            case MissionType.Rescue:
                this.VisibleOnRadar.State = MissionRadar.ItemState.Rescue;
                break;
            case MissionType.Drop:
                this.VisibleOnRadar.State = MissionRadar.ItemState.Drop;
                break;
            case MissionType.Coin:
                this.VisibleOnRadar.State = MissionRadar.ItemState.Coin;
                break;
            default:
                this.VisibleOnRadar.State = MissionRadar.ItemState.Completed;
                break;
        }
    }

    private void ChangeMissionTypeInvisible()
    {
        // A dot product of zero or less means the spot is beside or behind the airplane's heading,
        // so the change happens out of view; landed spots never change.
        if (_airplane != null &&
           !_landed &&
            Vector3.Dot(_airplane.transform.forward,
                        (this.transform.position -
                        _airplane.Position)) <= 0)
        {
            RandomMissionType();
        }
    }

    private void Update()
    {
        if (_obectiveStarted)
        {
            return;
        }
        _elapsedTime += GameTime.DeltaTime;
        // The timer resets before the check, so a reroll skipped because the spot was in view
        // waits another full interval.
        if (_elapsedTime > _timeSecondsToChangeType)
        {
            _elapsedTime = 0;
            ChangeMissionTypeInvisible();
        }
    }

    private void OnTriggerExit(Collider collider)
    {
        if (collider.tag != AirplanecolliderTag)
        {
            return;
        }

        // LeaveSpotEvent fires only after a recorded landing, so flying through the trigger
        // without landing raises nothing.
        if (_landed)
        {
            _landed = false;
            if (LeaveSpotEvent != null)
            {
                LeaveSpotEvent(this);
            }
        }
    }

    private void OnTriggerStay(Collider collider)
    {
        if (collider.tag != AirplanecolliderTag)
        {
            return;
        }

        // Landing is detected in Stay, not Enter, because the airplane usually enters the trigger
        // before its state becomes Landed.
        if (!_landed && _airplane != null && _airplane.GetCurrentState() == Airplane.State.Landed)
        {
            _landed = true;
            if (LandedSpotEvent != null)
            {
                LandedSpotEvent(this);
            }
        }
    }
}
