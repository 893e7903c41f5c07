/*
 * Picks rescue areas for objectives, either at random while avoiding up to two given areas or by a
 * saved index.
 */
using UnityEngine;
using System.Collections.Generic;

public class RescueObjectiveCreator : MonoBehaviour
{
    [SerializeField]
    private Texture2D _icon;

    [SerializeField]
    private List<RescueArea> _areas;

    public RescueObjective Create(MissionSpot currentSpot, RescueArea a1, RescueArea a2)
    {
        int areanumber = Random.Range(0, _areas.Count);
        RescueArea area = _areas[areanumber];
        // The redraw ends only once an area other than a1 and a2 is drawn, so the list must hold
        // such an area.
        while (area == a1 || area == a2)
        {
            areanumber = Random.Range(0, _areas.Count);
            area = _areas[areanumber];
        }
        return new RescueObjective(currentSpot, _icon, area, areanumber);
    }
    public RescueObjective Create(MissionSpot currentSpot, int arean)
    {
        // The index must be valid for the current _areas list, so the list order must match the
        // one used at save time.
        RescueArea area = _areas[arean];
        return new RescueObjective(currentSpot, _icon, area, arean);
    }
}
