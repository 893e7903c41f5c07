/*
 * Fills a UISprite along an AnimationCurve over the seconds since the object was last enabled, so
 * every enable replays the fill from the curve's start. It uses scaled time, so the fill stops
 * while timeScale is 0.
 */
using UnityEngine;

[RequireComponent(typeof(UISprite))]
public class AutoFillSprite : MonoBehaviour 
{
	//----------------------------------------------------------------------
	// Inspector
	//----------------------------------------------------------------------
	
	[SerializeField]
	private AnimationCurve _curve;
	
	//----------------------------------------------------------------------
	// Private variables
	//----------------------------------------------------------------------
	
	private UISprite _sprite;
	private float _elapsedTime;

	//----------------------------------------------------------------------
	// Lifecycle
	//----------------------------------------------------------------------
	
	void Awake()
	{
		_sprite = GetComponent<UISprite>();
	}
	
	void OnEnable()
	{
		_elapsedTime = 0f;
		
		_sprite.fillAmount = _curve.Evaluate(_elapsedTime);
	}
	
	void Update()
	{
		// The increment happens inside the call, so the curve is read at the time that includes
		// this frame.
		_sprite.fillAmount = _curve.Evaluate(_elapsedTime+=Time.deltaTime);
	}

}
