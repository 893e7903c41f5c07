/*
 * Creates the callback receiver and initializes AppLovin once; a static flag makes every later
 * call, from any instance, return.
 */
using UnityEngine;
using BRIBEVEL.Modules.AdsModule;

namespace Ads
{
	public class AppLovinInitializer : MonoBehaviour
	{
		static bool _initialized;
		
		public void Initialize()
		{
			if( _initialized ) {
				return;
			}
			
			_initialized = true;
			
			var go = new GameObject();
			go.AddComponent<AppLovinCallbackReceiver>();
			
			global::AppLovin.InitializeSdk();
		}
	}
}
