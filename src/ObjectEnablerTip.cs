using UnityEngine;

/// A tip shown by activating its object (an arrow, a hand, a text box).
public class ObjectEnablerTip : TipSystemManager.Tip
{
	[SerializeField] private GameObject _tipObject;

	public GameObject TipObject { get { return _tipObject; } }

	public override bool Shown { get { return _tipObject.activeSelf; } }

	protected override void Awake()
	{
		base.Awake();
		_tipObject.SetActive(false);
	}

	protected override void Show()
	{
		_tipObject.SetActive(true);
	}

	protected override void Hide()
	{
		_tipObject.SetActive(false);
	}
}
