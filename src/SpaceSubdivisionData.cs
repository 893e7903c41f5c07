using System;
using System.Collections.Generic;
using UnityEngine;

// A grid of square regions on the ground plane (RegionsX by RegionsZ of RegionSize metres from Origin), each
// listing the scenery objects placed in it. Instance is the object made for an element while its region is near.
public class SpaceSubdivisionData : ScriptableObject
{
    [Serializable]
    public class SubdivisionElement
    {
        public GameObject Object;
        public Vector3 Position;
        public Quaternion Rotation = Quaternion.identity;

        [NonSerialized]
        public GameObject Instance;
    }

    [Serializable]
    public class SubdivisionRegion
    {
        public List<SubdivisionElement> Elements = new List<SubdivisionElement>();
    }

    [SerializeField]
    private Vector3 _origin;

    [SerializeField]
    private float _regionSize = 1000f;

    [SerializeField]
    private int _regionsX = 1;

    [SerializeField]
    private int _regionsZ = 1;

    [SerializeField]
    private List<SubdivisionRegion> _regions = new List<SubdivisionRegion>();

    public int RegionsX { get { return _regionsX; } }

    public int RegionsZ { get { return _regionsZ; } }

    // The region that holds a position (the nearest border region for one outside the grid).
    public void GetCell(Vector3 position, out int x, out int z)
    {
        x = Mathf.Clamp(Mathf.FloorToInt((position.x - _origin.x) / _regionSize), 0, _regionsX - 1);
        z = Mathf.Clamp(Mathf.FloorToInt((position.z - _origin.z) / _regionSize), 0, _regionsZ - 1);
    }

    public SubdivisionRegion GetRegion(int x, int z)
    {
        while (_regions.Count < _regionsX * _regionsZ)
        {
            _regions.Add(new SubdivisionRegion());
        }

        return _regions[z * _regionsX + x];
    }

    // Places a scenery object in the region under its position.
    public void Add(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        int x, z;
        GetCell(position, out x, out z);
        SubdivisionElement element = new SubdivisionElement();
        element.Object = prefab;
        element.Position = position;
        element.Rotation = rotation;
        GetRegion(x, z).Elements.Add(element);
    }
}
