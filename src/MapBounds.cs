using System;
using UnityEngine;

// The playable area: a rectangle on the ground (Size in metres, x by z) centred on this object. It tells when
// its target leaves it and when it comes back.
public class MapBounds : MonoBehaviour
{
    [SerializeField]
    private Vector2 _size = new Vector2(30000f, 30000f);

    public event Action EventOutOfBounds;

    public event Action EventBackToBounds;

    private Transform _target;

    private bool _outside;

    public void SetTarget(Transform target)
    {
        _target = target;
        _outside = false;
    }

    private void Update()
    {
        if (_target == null)
        {
            return;
        }

        Vector3 offset = _target.position - transform.position;
        bool outside = Mathf.Abs(offset.x) > _size.x * 0.5f || Mathf.Abs(offset.z) > _size.y * 0.5f;
        if (outside == _outside)
        {
            return;
        }

        _outside = outside;
        Action handler = outside ? EventOutOfBounds : EventBackToBounds;
        if (handler != null)
        {
            handler();
        }
    }
}
