/*
 * Keeps the camera's horizontal extent fixed as the screen's aspect ratio changes, for both
 * orthographic and perspective cameras. Start turns the camera's current vertical settings into
 * horizontal targets when none were set in the inspector. LateUpdate turns those targets back into
 * vertical settings for the current aspect. It skips the work when neither the aspect nor the
 * target has changed since the last pass.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
public class CameraHorizontal : MonoBehaviour
{
    [Range(1, 179)]
    [SerializeField]
    private float _fieldOfView;

    [SerializeField]
    private float _orthographicSize;

    private float _computedAspect;
    private float _computedFieldOfView;
    private float _computedOrtographicSize;

    public float FieldOfView
    {
        get
        {
            return _fieldOfView;
        }
        set
        {
            _fieldOfView = value;
        }
    }

    public float OrthographicSize
    {
        get
        {
            return _orthographicSize;
        }
        set
        {
            _orthographicSize = value;
        }
    }

    void Start()
    {
        if (_orthographicSize == 0)
        {
            // Zero means unset, so the target becomes the half-width: for example, size 5 at
            // aspect 1.6 gives 8.
            _orthographicSize = camera.orthographicSize * camera.aspect;
        }

        if (_fieldOfView == 0)
        {
            float hFov = 2 * Mathf.Atan(Mathf.Tan(camera.fieldOfView * Mathf.Deg2Rad / 2) * camera.aspect);
            _fieldOfView = hFov * Mathf.Rad2Deg;
        }
    }

    void LateUpdate()
    {
        if (camera.orthographic)
        {
            if (camera.aspect == _computedAspect && _computedOrtographicSize == _orthographicSize)
            {
                return;
            }

            // Dividing the half-width by the aspect restores it: a target of 8 at aspect 2 gives a
            // size of 4.
            camera.orthographicSize = _orthographicSize / camera.aspect;
            _computedOrtographicSize = _orthographicSize;
        }
        else
        {
            if (camera.aspect == _computedAspect && _computedFieldOfView == _fieldOfView)
            {
                return;
            }

            // For example, a 90 degree horizontal target at aspect 2 gives 2 * atan(1 / 2), about
            // 53.13 degrees vertical.
            float vFov = 2 * Mathf.Atan(Mathf.Tan(_fieldOfView * Mathf.Deg2Rad / 2) / camera.aspect);
            camera.fieldOfView = vFov * Mathf.Rad2Deg;
            _computedFieldOfView = _fieldOfView;
        }

        _computedAspect = camera.aspect;
    }
}
