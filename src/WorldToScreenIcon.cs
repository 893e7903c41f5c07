using UnityEngine;

// A HUD icon kept over a world object: placed each frame where the main camera sees its target, hidden while
// the target is behind the camera.
public class WorldToScreenIcon : MonoBehaviour
{
    [SerializeField]
    private UIWidget _icon;

    private Transform _target;

    private UIRoot _root;

    public void SetTarget(Transform target)
    {
        _target = target;
        _root = NGUITools.FindInParents<UIRoot>(gameObject);
    }

    private void LateUpdate()
    {
        if (_target == null || Camera.main == null)
        {
            return;
        }

        Vector3 point = Camera.main.WorldToScreenPoint(_target.position);
        float ratio = (float)_root.activeHeight / Screen.height;
        _icon.enabled = point.z > 0f;
        transform.localPosition = new Vector3((point.x - Screen.width * 0.5f) * ratio, (point.y - Screen.height * 0.5f) * ratio, 0f);
    }
}
