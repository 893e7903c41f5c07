using UnityEngine;

// The scene's streamed scenery: LevelController creates the objects of the regions near the airplane and
// removes the others (when the quality settings ask for terrain detail).
public class SpacePartition : MonoBehaviour
{
    [SerializeField]
    private SpaceSubdivisionData _subdivisionData;

    public SpaceSubdivisionData SubdivisionData { get { return _subdivisionData; } }
}
