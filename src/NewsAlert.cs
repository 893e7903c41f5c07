/*
 * Shows the alert widget only while NewsScreen reports unread news; this is checked again on
 * enable and on remote config change.
 */
using UnityEngine;

public class NewsAlert : MonoBehaviour
{
    [SerializeField]
    private UIWidget _alert;

    private void OnEnable()
    {
        _alert.gameObject.SetActive(NewsScreen.HasUnreadNews);
    }

    private void OnRemoteConfigChanged()
    {
        _alert.gameObject.SetActive(NewsScreen.HasUnreadNews);
    }
}
