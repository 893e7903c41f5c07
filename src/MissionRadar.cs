/*
 * GetRadarItems builds a new list of RadarItem records on every call, from three sources: the
 * objectives and VisibleOnRadar lists given to the constructor, and the free-flight objectives
 * added through AddFreeFlightObjective. ClearObjectives empties only the free-flight list. Item
 * turns each world position into an offset from the airplane, an angle and a radar-space position,
 * and pins far items to the rim.
 */
using System.Collections.Generic;
using UnityEngine;

// What the HUD radar shows: the mission's objectives (the active one green, the next ones grey, the done ones
// gone), the scene's enabled VisibleOnRadar objects and the free-flight objectives in progress, each placed
// around the airplane on the ground plane (x, z).
public class MissionRadar
{
    public enum ItemShape
    {
        Circle,
        Square,
        Cross,
        None
    }

    public enum ItemState
    {
        Active,
        Deactive,
        Completed,
        Drop,
        Passengers,
        Rescue,
        Coin
    }

    public class RadarItem
    {
        public int Number;
        public Vector2 Position;
        public float Angle;
        public bool OutOfView;
        public bool VisibleOutOfView;
        public ItemShape Shape;
        public ItemState State;
    }

    private readonly List<MissionObjective> _objectives;
    private readonly List<VisibleOnRadar> _visibleOnRadar;
    private readonly List<FreeFlightObjective> _freeFlightObjectives = new List<FreeFlightObjective>();

    public MissionRadar(List<MissionObjective> objectives, List<VisibleOnRadar> visibleOnRadar)
    {
        // A null list becomes an empty one, so the loops need no checks. A non-null list is kept
        // by reference, so later changes to it show on the radar.
        _objectives = objectives ?? new List<MissionObjective>();
        _visibleOnRadar = visibleOnRadar ?? new List<VisibleOnRadar>();
    }

    public void AddFreeFlightObjective(FreeFlightObjective objective)
    {
        _freeFlightObjectives.Add(objective);
    }

    public void ClearObjectives()
    {
        _freeFlightObjectives.Clear();
    }

    // center: the airplane on the ground plane; viewDistance: the metres the radar's radius covers; scale: radar units a metre.
    public ICollection<RadarItem> GetRadarItems(Vector2 center, float viewDistance, float scale)
    {
        List<RadarItem> items = new List<RadarItem>();
        foreach (MissionObjective objective in _objectives)
        {
            // Completed wins over Active, and only the active objective is marked to stay visible
            // at the rim when out of range.
            ItemState state = objective.Completed ? ItemState.Completed : (objective.Active ? ItemState.Active : ItemState.Deactive);
            items.Add(Item(objective.Number, objective.transform.position, objective.RadarShape, state, objective.Active, center, viewDistance, scale));
        }

        foreach (VisibleOnRadar visible in _visibleOnRadar)
        {
            // Null, destroyed and disabled entries are skipped; Unity's overloaded equality treats
            // a destroyed object as null.
            if (visible != null && visible.isActiveAndEnabled)
            {
                items.Add(Item(-visible.GetInstanceID(), visible.transform.position, visible.Shape, visible.State, visible.VisibleOutOfView, center, viewDistance, scale));
            }
        }

        foreach (FreeFlightObjective objective in _freeFlightObjectives)
        {
            // Any free-flight objective that is neither a DropObjective nor a RescueObjective is
            // shown as Passengers, and every free-flight item is a circle marked visible out of
            // view.
            ItemState state = objective is DropObjective ? ItemState.Drop : (objective is RescueObjective ? ItemState.Rescue : ItemState.Passengers);
            items.Add(Item(objective.Number, objective.MapPosition(), ItemShape.Circle, state, true, center, viewDistance, scale));
        }

        return items;
    }

    private static RadarItem Item(int number, Vector3 position, ItemShape shape, ItemState state, bool visibleOutOfView, Vector2 center, float viewDistance, float scale)
    {
        // Height is dropped: world x and z become the radar's x and y.
        Vector2 offset = new Vector2(position.x, position.z) - center;
        RadarItem item = new RadarItem();
        item.Number = number;
        item.Shape = shape;
        item.State = state;
        item.VisibleOutOfView = visibleOutOfView;
        // Atan2(x, y) gives the bearing in radians from +z toward +x; for example, an offset of
        // (1, 0) gives π/2.
        item.Angle = Mathf.Atan2(offset.x, offset.y);
        item.OutOfView = offset.magnitude > viewDistance;
        // OutOfView is set before clamping, so the flag survives. For example, an offset of (0,
        // 300) with viewDistance 200 and scale 0.5 becomes (0, 200) and then (0, 100).
        if (item.OutOfView)
        {
            offset = offset.normalized * viewDistance;
        }

        item.Position = offset * scale;
        return item;
    }
}
