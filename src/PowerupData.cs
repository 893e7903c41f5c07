/*
 * Asset describing one powerup by name, type and two icon resource paths; the icon returned
 * depends on whether the current user has unlocked that type.
 */
using UnityEngine;

public class PowerupData : ScriptableObject, ISerializationCallbackReceiver {

    [SerializeField] private string _name;
    [SerializeField] private User.Profile.PowerupType _type;
    [ReadOnlyAttribute][SerializeField] private string _activeThumbnailPath;
    [ReadOnlyAttribute][SerializeField] private string _inactiveThumbnailPath;
 
    public bool HasUnlocked {
        get {
            return App.User.HasUnlockedPowerup(_type);
        }
    }

    public Texture2D Thumbnail {
        get {
            if (HasUnlocked) {
                // Loaded from Resources on every read with no caching; the cast yields null if the
                // path holds no Texture2D.
                return Resources.Load(_activeThumbnailPath) as Texture2D;
            } else {
                return Resources.Load(_inactiveThumbnailPath) as Texture2D;
            }
        }
    }

    public void OnBeforeSerialize() {
    }

    public void OnAfterDeserialize() {
    }
}
