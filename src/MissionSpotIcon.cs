/*
 * Billboard icon over a mission spot that shows only the child icon for the current mission type.
 * Once a main camera exists, it scales the icon with camera distance and turns it to the camera's
 * yaw each frame.
 */
using System.Collections.Generic;
using UnityEngine;

public class MissionSpotIcon : MonoBehaviour
{
    [System.Serializable]
    public class TypeIcon
    {
        [SerializeField]
        private MissionSpot.MissionType _type;

        [SerializeField]
        private GameObject _icon;

        public MissionSpot.MissionType Type
        {
            get { return _type; }
        }

        public GameObject Icon
        {
            get { return _icon; }
        }
    }

    [SerializeField]
    private List<TypeIcon> _icons;

    [SerializeField]
    private float _minScale = 100;

    [SerializeField]
    private float _maxScale = 200;

    [SerializeField]
    private float _minDistance = 10.0f;

    [SerializeField]
    private float _maxDistance = 6000.0f;

    private Transform _cameraTransform;

    private Vector3 _scaleMin;
    private Vector3 _scaleMax;

    private bool _started;

    private void Awake()
    {
        _scaleMin = new Vector3(_minScale, _minScale, _minScale);
        _scaleMax = new Vector3(_maxScale, _maxScale, _maxScale);
        // Starts with the None icon, or no icon if none is mapped to None.
        SetMissionType(MissionSpot.MissionType.None);
    }

    public void SetMissionType(MissionSpot.MissionType missionType)
    {
        foreach (var item in _icons)
        {
            item.Icon.SetActive(item.Type == missionType);
        }
    }

    private void LateUpdate()
    {
        // Until Camera.main exists, frames only retry the lookup, and no scaling happens.
        if (_started)
        {
            // The distance is clamped and mapped to 0..1; with the defaults, 3005 units gives
            // (3005 - 10) / 5990 = 0.5, so scale 150.
            float distanceFactor = (Mathf.Clamp(Vector3.Distance(this.transform.position, _cameraTransform.position), _minDistance, _maxDistance) - _minDistance) / (_maxDistance - _minDistance);

            this.transform.localScale = Vector3.Lerp(_scaleMin, _scaleMax, distanceFactor);
            // Only yaw follows the camera, so the icon stays upright.
            this.transform.localRotation = Quaternion.Euler(0, _cameraTransform.localRotation.eulerAngles.y, 0);
        }
        else if (Camera.main != null)
        {
            _cameraTransform = Camera.main.transform;
            _started = true;
        }
    }
}
