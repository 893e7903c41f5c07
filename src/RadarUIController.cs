/*
 * Draws mission radar items as sprites under a rotating anchor. UpdateRadar takes the current
 * items and heading. It rebuilds the icons through CreateIcons whenever the item count differs
 * from the icon count, then places each icon, picks its sprite and color, and eases the anchor
 * toward the heading. Icons are keyed by item Number, so each item is matched to its sprite by
 * that number and not by its position in the collection. The scale label and the alert tween have
 * their own public methods.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RadarUIController : MonoBehaviour
{
    [SerializeField]
    private GameObject _radarIcon;

    [SerializeField]
    private Transform _radarAnchor;

    [SerializeField]
    private UILabel _radarScale;

    [SerializeField]
    private UITweener _alertTweener;

    /// <summary>
    /// Maps each radar item's Number to its icon. It is null until the first UpdateRadar call.
    /// </summary>
    private Dictionary<int, UISprite> _radarIcons;

    public void UpdateRadar(System.Collections.Generic.ICollection<MissionRadar.RadarItem> items, float headingDegrees)
    {
        if (_radarIcons == null || items.Count != _radarIcons.Count)
        {
            CreateIcons(items);
            // A rebuild snaps the anchor straight to the heading instead of easing toward it.
            _radarAnchor.rotation = Quaternion.Euler(0.0f, 0.0f, headingDegrees);
        }

        foreach (MissionRadar.RadarItem item in items)
        {
            UISprite sprite = null;
            // Items whose Number has no icon are skipped.
            if (_radarIcons.TryGetValue(item.Number, out sprite))
            {
                sprite.transform.localPosition = new Vector3(item.Position.x, item.Position.y, 0.0f);
                // An out-of-view item becomes a triangle turned by the heading minus the item's
                // angle, which is in radians. For example, a heading of 90 and an angle of 0.5 rad
                // gives about 90 - 28.6 = 61.4 degrees.
                if (item.OutOfView)
                {
                    sprite.spriteName = "Triangle";
                    sprite.transform.rotation = Quaternion.Euler(0.0f, 0.0f, headingDegrees - item.Angle * Mathf.Rad2Deg);
                }
                else
                {
                    switch (item.Shape)
                    {
                        case MissionRadar.ItemShape.Square:
                            sprite.spriteName = "Square";
                            break;
                        case MissionRadar.ItemShape.Cross:
                            sprite.spriteName = "Cross";
                            break;
                        default:
                            sprite.spriteName = "Circle";
                            break;
                    }
                    // In-view icons get the identity world rotation, so they don't turn with the
                    // anchor.
                    sprite.transform.rotation = Quaternion.LookRotation(Vector3.forward);
                }

                // Highlighted states draw on top at depth 2. Completed and deactivated items sit
                // at depth 1, and completed ones are fully transparent.
                switch (item.State)
                {
                    case MissionRadar.ItemState.Active:
                        sprite.color = Color.green;
                        sprite.depth = 2;
                        break;
                    case MissionRadar.ItemState.Completed:
                        sprite.color = Color.clear;
                        sprite.depth = 1;
                        break;
                    case MissionRadar.ItemState.Deactive:
                        sprite.color = new Color(0.8f, 0.8f, 0.8f, 1.0f);
                        sprite.depth = 1;
                        break;
                    case MissionRadar.ItemState.Drop:
                        sprite.color = new Color(0.58f, 0.39f, 0.89f, 1.0f);
                        sprite.depth = 2;
                        break;
                    case MissionRadar.ItemState.Passengers:
                        sprite.color = new Color(0.52f, 0.75f, 0.21f, 1.0f);
                        sprite.depth = 2;
                        break;
                    case MissionRadar.ItemState.Rescue:
                        sprite.color = new Color(0.94f, 0.39f, 0.13f, 1.0f);
                        sprite.depth = 2;
                        break;
                    case MissionRadar.ItemState.Coin:
                        sprite.color = new Color(0.94f, 0.9f, 0.0f, 1.0f);
                        sprite.depth = 2;
                        break;
                }

                // These two checks run after the state colors, so hidden out-of-view items and
                // shapeless items stay transparent whatever their state.
                if (item.OutOfView && !item.VisibleOutOfView)
                {
                    sprite.color = Color.clear;
                    sprite.depth = 1;
                }

                if (item.Shape == MissionRadar.ItemShape.None)
                {
                    sprite.color = Color.clear;
                    sprite.depth = 1;
                }
            }
        }

        // Slerping by the frame's delta time moves the anchor a fraction of the remaining angle on
        // each call. With a delta of 0.02, it covers 2% of the gap.
        _radarAnchor.rotation = Quaternion.Slerp(_radarAnchor.rotation, Quaternion.Euler(0.0f, 0.0f, headingDegrees), GameTime.DeltaTime);
    }

    private void CreateIcons(System.Collections.Generic.ICollection<MissionRadar.RadarItem> items)
    {
        _radarIcons = new Dictionary<int, UISprite>();

        // Every sprite under the anchor is destroyed before new icons are made. Destroy takes
        // effect at the end of the frame, so the old sprites linger until then.
        UISprite[] markers = _radarAnchor.gameObject.GetComponentsInChildren<UISprite>();

        for (int i = 0; i < markers.Length; ++i)
        {
            UnityEngine.Object.Destroy(markers[i].gameObject);
        }

        foreach (MissionRadar.RadarItem item in items)
        {
            GameObject go = Instantiate(_radarIcon, Vector3.zero, Quaternion.identity) as GameObject;
            go.transform.parent = _radarAnchor;
            go.transform.localPosition = Vector3.zero;
            // Activated explicitly so that an inactive template still produces visible icons.
            go.SetActive(true);
            UISprite icon = go.GetComponent<UISprite>();
            // Sizes the sprite to its source pixels.
            icon.MakePixelPerfect();
            _radarIcons[item.Number] = icon;
        }
    }

    public void UpdateScaleLabel(int scale)
    {
        // The localized HudRadarScale text is a format string, and the scale fills its first
        // placeholder.
        _radarScale.text = string.Format(Localization.Get("HudRadarScale"), scale);
    }

    public void PlayRadarAlert()
    {
        // Each call activates the alert and replays it from the start, and FinishedRadarAlert
        // hides it again.
        _alertTweener.gameObject.SetActive(true);
        _alertTweener.ResetToBeginning();
        _alertTweener.PlayForward();
    }

    public void FinishedRadarAlert()
    {
        _alertTweener.gameObject.SetActive(false);
    }
}
