/*
 * Builds passenger objectives from the MissionSpot children suited to the selected airplane. Awake
 * filters the spots by the airplane's water and ground abilities. Create picks a destination from
 * a random start that is not the origin and fits the airplane's wingspan.
 */
using UnityEngine;
using System.Collections.Generic;

public class PassengersObjectiveCreator : MonoBehaviour
{
    [SerializeField]
    private Texture2D _icon;

    private List<MissionSpot> _missionSpots;

    private void Awake()
    {
        _missionSpots = new List<MissionSpot>(GetComponentsInChildren<MissionSpot>());
        // Water airplanes keep water spots, gliders and other non-amphibious airplanes keep ground
        // spots, and amphibious non-gliders keep all spots.
        if (App.User.SelectedAirplane.IsWater)
        {
            _missionSpots = _missionSpots.FindAll(ms => ms.SpotType == MissionSpot.SpotPlaceType.Water);
        }
        else if (App.User.SelectedAirplane.IsGlider || !App.User.SelectedAirplane.IsAmphibius)
        {
            _missionSpots = _missionSpots.FindAll(ms => ms.SpotType == MissionSpot.SpotPlaceType.Ground);
        }
    }

    public PassengersObjective Create(MissionSpot current, int minPassengers, int maxPassengers, bool currentIsFrom = true)
    {
        int missionSpotCount = _missionSpots.Count;
        // The loop below scans every index once, starting at a random one and wrapping by modulo,
        // so each suitable spot can be picked.
        int idRandomStart = Random.Range(0, missionSpotCount);
        int idRandomEnd = idRandomStart + missionSpotCount;

        // Reading index 1 needs at least two filtered spots; _missionSpots[0] stays the
        // destination if the scan finds none.
        MissionSpot to = _missionSpots[0];
        MissionSpot from = _missionSpots[1];

        if (currentIsFrom)
        {
            from = current;
        }
        else
        {
            from = _missionSpots[Random.Range(0, missionSpotCount)];
        }
        
        //проверка на размах крыла
        float wingspan = App.User.SelectedAirplane.Airplane.GetComponent<Airplane>().GetWingSpan();
        
        for (int i = idRandomStart; i < idRandomEnd; ++i)
        {
            int idTo = i % missionSpotCount;
            if (_missionSpots[idTo] != from
                && _missionSpots[idTo].MaxWingSpan >= wingspan)
            {
                to = _missionSpots[idTo];
                break;
            }
        }

        // The int Random.Range excludes its maximum, so (3, 6) yields 3, 4 or 5 passengers.
        return new PassengersObjective(current, from, to, Random.Range(minPassengers, maxPassengers), _icon);
    }
    
    /// <summary>
    /// Restores a saved objective as given, with from1 serving as both the current and origin spot.
    /// </summary>
    public PassengersObjective Create(MissionSpot from1, MissionSpot to1, int passengers)
    {
        MissionSpot to = _missionSpots[0];
        MissionSpot from = _missionSpots[1];
        from = from1;            
        to = to1;        

        return new PassengersObjective(from1, from, to, passengers, _icon);
    }

    
}
