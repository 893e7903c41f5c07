/*
 * Fades the alpha of this object's renderers through three optional stages: an intro when enabled,
 * a repeating loop, and an outro that ends by deactivating or destroying the object. Start records
 * each matching renderer's original alpha, and every frame multiplies it by a value read from the
 * current stage's curve. _currentState values 0, 1 and 2 select those stages, and -1 means none.
 * _time runs from 0 to 1 at the stage's speed.
 */
using UnityEngine;

public class AlphaAnimator : MonoBehaviour
{
	[System.Serializable]
	public class State
	{
		public bool enable;
		public AnimationCurve curve;
		public float speed;
		[Range(0, 1)]
		public float alpha1;
		[Range(0, 1)]
		public float alpha2;
	}
	
	[SerializeField]
	State _onEnable;
	[SerializeField]
	State _onLoop;
	[SerializeField]
	State _onDisable;

	[SerializeField]
	string shaderColorParamName;

	int _currentState;
	float _time;
	/// <summary>
	/// Holds the original alphas, indexed like renderers. It stays null until Start, which keeps
	/// Update idle through the first OnEnable.
	/// </summary>
	float[] originalAlphas;
	bool toDestroy;

	private System.Collections.Generic.List<Renderer> renderers = new System.Collections.Generic.List<Renderer>();

	void Start()
	{
		GetRenderers();

		if (!_onEnable.enable && _onLoop.enable)
		{
			_currentState = 1;			// if disabled OnEnable state, play on Loop
		}
	}

	void GetRenderers()
	{
		renderers.Clear();

		Renderer r = GetComponent<Renderer>();
		if (r && r.material.HasProperty(shaderColorParamName))
		{
			renderers.Add(r);
		}

		Renderer[] list = GetComponentsInChildren<Renderer>();
		foreach (Renderer item in list)
		{
			if (item && item.material.HasProperty(shaderColorParamName))
			{
				renderers.Add(item);
			}
		}

		originalAlphas = new float[renderers.Count];
		for(int i = 0; i < renderers.Count; ++i)
			originalAlphas[i] = renderers[i].material.GetColor(shaderColorParamName).a;
	}

	void OnEnable()
	{
		if (_onEnable.enable)
		{
			_currentState = 0;
		}
		else if (_onLoop.enable)
		{
			_currentState = 1;
		}
		else
		{
			// With no stage enabled, Update applies 1, which leaves the original alphas in place.
			_currentState = -1;
		}
		_time = 0;
		Update();
	}
	
	void OnDisable()
	{
		_time = 0;
		_currentState = 0;
		// Scales each alpha by 1, which puts back the recorded originals.
		SetAlpha (1);
	}

	void SetAlpha(float alpha)
	{
		for(int i = 0; i < renderers.Count; ++i)
		{
			if (!renderers[i])
				continue;
			Color c = renderers[i].material.GetColor(shaderColorParamName);
		
			renderers[i].material.SetColor(shaderColorParamName, new Color(c.r, c.g, c.b, originalAlphas[i] * alpha));
		}
	}
	
	void Update()
	{
		if (originalAlphas == null)
			return;
		float alpha = 1;
		float factor;
		switch (_currentState)
		{
		case 0:
			factor = _onEnable.curve.Evaluate(Mathf.Clamp01(_time));
			alpha = Mathf.Lerp(_onEnable.alpha1, _onEnable.alpha2, factor);

			// Without a loop, the intro stays in state 0. Because _time is clamped when evaluated,
			// it holds its final alpha.
			if (_time > 1 && _onLoop.enable)
			{
				_currentState = 1;
				_time = 0;
			}
			else
			{
				_time += _onEnable.speed * Time.deltaTime;
			}
			break;
		case 1:
			factor = _onLoop.curve.Evaluate(Mathf.Clamp01(_time));
			alpha = Mathf.Lerp(_onLoop.alpha1, _onLoop.alpha2, factor);
			_time += _onLoop.speed * Time.deltaTime;
			if (_time > 1)
			{
				_time = 0;
			}
			// A negative loop speed plays the loop backwards, wrapping from 0 back to 1.
			if (_time < 0)
			{
				_time = 1;
			}
			break;
		case 2:
			factor = _onDisable.curve.Evaluate(Mathf.Clamp01(_time));
			alpha = Mathf.Lerp(_onDisable.alpha1, _onDisable.alpha2, factor);
			_time += _onDisable.speed * Time.deltaTime;
			// Past the end, the object is deactivated or destroyed. SetActive(false) runs
			// OnDisable, which sets the state to 0 for the next enable.
			if (_time > 1)
			{
				if (toDestroy)
					Destroy(gameObject);
				else
					gameObject.SetActive(false);
			}
			break;
		}
		
		SetAlpha (alpha);
	}
	
	public void Disable() {
		if (_onDisable.enable)
		{
			_currentState = 2;
			_time = 0;
			toDestroy = false;
		}
		else
		{
			gameObject.SetActive(false);
		}
	}
	
	public void Destroy() {
		if (_onDisable.enable)
		{
			_currentState = 2;
			_time = 0;
			toDestroy = true;
		}
		else
		{
			Destroy(gameObject);
		}
	}
}
