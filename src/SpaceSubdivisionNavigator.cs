using System;
using System.Collections.Generic;
using UnityEngine;

// Follows a position over a SpaceSubdivisionData grid: when it enters another region, the list of surrounding
// regions (viewRegions around it) is filled again and EventRegionsChanged is raised.
public class SpaceSubdivisionNavigator
{
    public event Action EventRegionsChanged;

    private readonly SpaceSubdivisionData _data;

    private int _x = -1;

    private int _z = -1;

    private int _viewRegions = -1;

    public SpaceSubdivisionNavigator(SpaceSubdivisionData data)
    {
        _data = data;
    }

    public void UpdateSurroundingRegions(Vector3 position, int viewRegions, ref List<SpaceSubdivisionData.SubdivisionRegion> regions)
    {
        int x, z;
        _data.GetCell(position, out x, out z);
        if (x == _x && z == _z && viewRegions == _viewRegions)
        {
            return;
        }

        _x = x;
        _z = z;
        _viewRegions = viewRegions;
        regions.Clear();
        for (int i = Mathf.Max(0, x - viewRegions); i <= Mathf.Min(_data.RegionsX - 1, x + viewRegions); i++)
        {
            for (int j = Mathf.Max(0, z - viewRegions); j <= Mathf.Min(_data.RegionsZ - 1, z + viewRegions); j++)
            {
                regions.Add(_data.GetRegion(i, j));
            }
        }

        if (EventRegionsChanged != null)
        {
            EventRegionsChanged();
        }
    }
}
