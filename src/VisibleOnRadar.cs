using UnityEngine;

// A scene object shown on the HUD radar while this component is enabled: its shape, its colour state, and
// whether an arrow at the radar's rim points at it when it is out of view.
public class VisibleOnRadar : MonoBehaviour
{
    [SerializeField]
    private MissionRadar.ItemShape _shape = MissionRadar.ItemShape.Square;

    [SerializeField]
    private MissionRadar.ItemState _state = MissionRadar.ItemState.Deactive;

    [SerializeField]
    private bool _visibleOutOfView;

    public MissionRadar.ItemShape Shape { get { return _shape; } }

    public MissionRadar.ItemState State
    {
        get { return _state; }
        set { _state = value; }
    }

    public bool VisibleOutOfView { get { return _visibleOutOfView; } }
}
