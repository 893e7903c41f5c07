/*
 * Hangar screen that on wake shows its Android object and hides its iOS object.
 */
using UnityEngine;

public class HangarScreen : UIScreen
{

    [SerializeField]
    private GameObject _ios;

    [SerializeField]
    private GameObject _android;
    
    private void Awake ()
    {
        _android.SetActive(true);
        _ios.SetActive(false);
    }
    
}
