/*
 * Spin picks a random sector and animates the wheel to it in a coroutine, then shows the won
 * percent and opens the discount store. While the wheel spins, further Spin calls and the back
 * button are ignored. OnEnable resets the wheel, the button and the label each time the screen is
 * shown.
 */
using System.Collections;
using UnityEngine;

/// The discount roulette: a spin of the wheel wins 40% or 50% off some airplanes, then the discount store sells them.
public class RouletteScreen : UIScreen
{
	[SerializeField] private GameObject _wheel;
	[SerializeField] private GameObject _spinButton;
	[SerializeField] private UILabel _result;
	/// The discount of each sector of the wheel in percent, clockwise from the pointer: 40 or 50.
	[SerializeField] private int[] _sectors = { 40, 50, 40, 50, 40, 50, 40, 50 };
	[SerializeField] private int _turns = 4;
	[SerializeField] private float _spinTime = 3.0f;
	[SerializeField] private float _resultTime = 1.5f;

	private ScreenController _screenController;
	private TopBarController _topBar;
	private bool _spinning;

	private void Awake()
	{
		_screenController = FindObjectOfType<ScreenController>();
		_topBar = FindObjectOfType<TopBarController>();
	}

	private void OnEnable()
	{
		_topBar.RegisterBack(BackPressed);
		_spinning = false;
		_spinButton.SetActive(true);
		_result.text = string.Empty;
		_wheel.transform.localRotation = Quaternion.identity;
	}

	private void OnDisable()
	{
		_topBar.UnregisterBack(BackPressed);
	}

	public void Spin()
	{
		if (_spinning)
		{
			return;
		}
		_spinning = true;
		_spinButton.SetActive(false);
		StartCoroutine(DoSpin(Random.Range(0, _sectors.Length)));
	}

	private IEnumerator DoSpin(int sector)
	{
		// The target angle is whole turns plus the sector's offset; with 4 turns, 8 sectors and
		// sector 3 it is 1440 + 135 = 1575 degrees.
		float end = 360.0f * _turns + sector * 360.0f / _sectors.Length;
		for (float t = 0; t < _spinTime; t += Time.deltaTime)
		{
			float k = 1.0f - t / _spinTime;
			// 1 - k³ eases out: the wheel moves fast at first and slows to rest at the end angle.
			_wheel.transform.localRotation = Quaternion.Euler(0, 0, -end * (1.0f - k * k * k));
			yield return null;
		}
		// The exact end angle is set here because the loop stops on the last frame before
		// _spinTime.
		_wheel.transform.localRotation = Quaternion.Euler(0, 0, -end);

		int percent = _sectors[sector];
		_result.text = string.Format(Localization.Get("RouletteDiscountTitle2"), percent);
		yield return new WaitForSeconds(_resultTime);

		// True is passed only for 40; any other sector value, such as 50, passes false.
		_screenController.ShowScreen<DiscountStoreScreen>().setDiscount(percent == 40);
	}

	public void BackPressed()
	{
		if (!_spinning)
		{
			_screenController.ShowScreen<MissionSelectController>();
		}
	}
}
