/*
 * Runs a slot-style lottery screen. A column of shuffled prize cells scrolls while spinning, and a
 * second tap brakes it until the middle cell reaches the centre line. Three fixed result cells
 * then appear over the column showing the prize, which was chosen before the spin began, and that
 * prize is awarded. The state field drives Update, the button label and whether Close is allowed.
 * Cells are built in OnEnable and destroyed in OnDisable. Watching a video ad registers a callback
 * that adds one ticket.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class LotteryScreen : UIScreen {

	public event Action EventLotteryClosed;

	[SerializeField] private UILabel _spinsLeftLabel;
	[SerializeField] private GameObject _panel;
	[SerializeField] private GameObject _baseCell;
	[SerializeField] private GameObject _baseResultCell;
	[SerializeField] private UILabel _buttonLabel;
	[SerializeField] private GameObject _spinButton;
	[SerializeField] private GameObject _getMoreSpinsButton;
	[SerializeField] private GameObject _lotteryFX;
	[SerializeField] private GameObject _rewardLabel;
	[SerializeField] private AudioClip _spinSound;
	[SerializeField] private AudioClip _stopSound;
	[SerializeField] private LotteryTicketsStoreItem _lotteryStoreItem;
	/// <summary>
	/// MoveRoullete scales this by 2000, so the default 0.1 moves cells 200 local units per second.
	/// </summary>
	[SerializeField, Range(0.0F, 1.0F)] private float _spinSpeed = 0.1F;
	
	

	private RoulleteState _state;
	private List<GameObject> _cellList;
	private GameObject _upperResultCell;
	private GameObject _middleResultCell;
	private GameObject _bottomResultCell;
	/// <summary>
	/// This is a list position, not a fixed cell. RearrangeCells rotates the list, so the cell at
	/// this index changes as the column scrolls.
	/// </summary>
	private int _middleCellIndex;
	/// <summary>
	/// Once the last cell falls below this Y, RearrangeCells wraps it to the top.
	/// </summary>
	private float _listEndingY = 0.0F;
	private float _cellHeight = 0.0F;
	private float _spacing =0.0F;
	private TopBarController _topBarController;

	/// <summary>
	/// STOPPING means a stop was requested while the column keeps moving until it settles, and
	/// ClOSED is set only by Close.
	/// </summary>
	private enum RoulleteState { STOPPED, SPINNING, STOPPING, ClOSED };

	void UpdateButtonLabel(){
		if (_state == RoulleteState.STOPPED){
			_buttonLabel.text = Localization.Get("LotterySpinLabel");
		} else if (_state == RoulleteState.SPINNING){
			_buttonLabel.text = Localization.Get("LotteryStopLabel");
		}
	}

	void Awake(){
		_topBarController = FindObjectOfType<TopBarController>();
	}
	/// <summary>
	/// Resets to STOPPED and creates an empty cell list before SetUpRoullete fills it. The
	/// ticket-change subscription made here is removed in OnDisable.
	/// </summary>
	void OnEnable()
	{
		_topBarController.RegisterBack(BackPressed);
		_state = RoulleteState.STOPPED;
		UpdateButtonLabel();
		_cellList = new List<GameObject>();
		UpdateLabels(0);
		SetUpRoullete();
		DisableFX();
		App.User.EventLotteryTickesChanged += UpdateLabels;
		_rewardLabel.SetActive(false);
	}

	/// <summary>
	/// Builds one cell per distinct prize in shuffled order, from top to bottom. With 5 prizes
	/// _middleCellIndex is ceil(2.5)-1 = 2, so cell Y values are minus the panel Y plus +2, +1, 0,
	/// -1 and -2 cell heights, and _listEndingY is the panel Y minus 2.5 heights. With 4 prizes the
	/// index is 1, giving offsets +1, 0, -1 and -2.
	/// </summary>
	void SetUpRoullete(){
		var cellSize = _baseCell.GetComponent<UIWidget> ().localSize;
		var totalRewards = App.User.LotteryRewardsData.Distinct().Count();
		_middleCellIndex = (int)Mathf.Ceil (totalRewards / 2.0F) - 1;
		// With no prizes ceil(0)-1 is -1, which is clamped to 0.
		_middleCellIndex = Mathf.Max (0, _middleCellIndex);
		var childIndex = 0;
		_cellHeight = cellSize.y;
		_listEndingY = _panel.transform.localPosition.y - (Mathf.Floor (totalRewards / 2.0F) + 0.5F) * _cellHeight;
		var shuffledList = App.User.LotteryRewardsData.Distinct().ToList();
		shuffledList.Shuffle ();
		foreach (var lotteryReward in shuffledList)
		{
			var newCell = Instantiate(_baseCell) as GameObject;
			newCell.SetActive (true);
			newCell.GetComponent<LotteryCell>().Setup(lotteryReward);
			newCell.transform.SetParent(_panel.transform);
			newCell.transform.localScale = Vector3.one;
			newCell.transform.localPosition = new Vector3(_panel.transform.localPosition.x, 
			                                              -_panel.transform.localPosition.y+ (_middleCellIndex - childIndex++) * (_cellHeight + _spacing), 
			                                              _panel.transform.localPosition.z);
			_cellList.Add (newCell);
		}
		CreateResultCells (shuffledList);
	}

	/// <summary>
	/// Creates three hidden cells at one cell height above the centre line, on it (Y equal to minus
	/// the panel Y) and below it. They are shown over the column once it stops.
	/// </summary>
	void CreateResultCells(List<LotteryRewardData> lotteryPrizes)
	{
		_upperResultCell = Instantiate (_baseResultCell) as GameObject;
		_middleResultCell = Instantiate (_baseResultCell) as GameObject;
		_bottomResultCell = Instantiate (_baseResultCell) as GameObject;

		_upperResultCell.SetActive (false);
		_bottomResultCell.SetActive (false);
		_middleResultCell.SetActive (false);
		_upperResultCell.transform.SetParent(_panel.transform);
		_bottomResultCell.transform.SetParent(_panel.transform);
		_middleResultCell.transform.SetParent(_panel.transform);

		_upperResultCell.transform.localScale = Vector3.one;
		_bottomResultCell.transform.localScale = Vector3.one;
		_middleResultCell.transform.localScale = Vector3.one;

		_upperResultCell.transform.localPosition = new Vector3(_panel.transform.localPosition.x, 
		                                                       -_panel.transform.localPosition.y + (_cellHeight + _spacing), 
		                                                       _panel.transform.localPosition.z);
		_middleResultCell.transform.localPosition = new Vector3(_panel.transform.localPosition.x, 
		                                                       -_panel.transform.localPosition.y, 
		                                                       _panel.transform.localPosition.z);
		_bottomResultCell.transform.localPosition = new Vector3(_panel.transform.localPosition.x, 
		                                                       -_panel.transform.localPosition.y - (_cellHeight + _spacing), 
		                                                       _panel.transform.localPosition.z);
	}
	
	/// <summary>
	/// Fixes the prize before the spin: the LotteryRewardsOrder entry at CurrentLotteryPrize while
	/// that index is in range, otherwise a random distinct prize. The middle and upper picks are
	/// each removed from the pool, so the upper and lower cells differ from the prize and from each
	/// other. This needs at least three distinct prizes to fill both side cells.
	/// </summary>
	void UpdateResultCells(){
		var lotteryPrizes = App.User.LotteryRewardsData.Distinct ().ToList ();
		var currentIndex = App.User.CurrentLotteryPrize;
		LotteryRewardData currentPrize = null;
		if (currentIndex < App.User.LotteryRewardsOrder.Count) {
			currentPrize = App.User.LotteryRewardsOrder [currentIndex];
		} else {
			currentPrize = lotteryPrizes [UnityEngine.Random.Range (0, lotteryPrizes.Count)];
		}
		_middleResultCell.GetComponent<LotteryCell>().Setup(currentPrize);
		lotteryPrizes.Remove (currentPrize);
		var upperCellPrize = lotteryPrizes [UnityEngine.Random.Range (0, lotteryPrizes.Count)];
		lotteryPrizes.Remove (upperCellPrize);
		var lowerCellPrize = lotteryPrizes [UnityEngine.Random.Range (0, lotteryPrizes.Count)];
		_upperResultCell.GetComponent<LotteryCell>().Setup(upperCellPrize);
		_bottomResultCell.GetComponent<LotteryCell>().Setup(lowerCellPrize);
	}
	
	void ShowResultCells(bool show){
		_upperResultCell.SetActive (show);
		_bottomResultCell.SetActive (show);
		_middleResultCell.SetActive (show);
	}
	
	void ClearRoullete(){
		foreach(var cell in _cellList){
			Destroy (cell);
		}
		_cellList.Clear ();
		Destroy (_upperResultCell);
		Destroy (_middleResultCell);
		Destroy (_bottomResultCell);
		_upperResultCell = _middleResultCell = _bottomResultCell = null;
	}

	void OnDisable(){
		ClearRoullete ();
		_topBarController.UnregisterBack(BackPressed);
		if (App.IsValid)
			App.User.EventLotteryTickesChanged -= UpdateLabels;
	}

	/// <summary>
	/// Ignores its argument and reads LotteryTickets directly. The spin button stays shown while
	/// SPINNING even at zero tickets, because the same button stops the spin. Outside that case,
	/// zero tickets swaps in the get-more-spins button.
	/// </summary>
	void UpdateLabels(int total){
		_spinsLeftLabel.text = Localization.Get("LotterySpinsLeftLabel") + App.User.LotteryTickets;
		if (App.User.LotteryTickets > 0 || _state == RoulleteState.SPINNING){
			_spinButton.SetActive (true);
			_getMoreSpinsButton.SetActive (false);
			_spinsLeftLabel.color = new Color (0.99607843F, 0.40000F, 0.00000F);
		}
		else {
			_spinButton.SetActive (false);
			_getMoreSpinsButton.SetActive (true);
			_spinsLeftLabel.color = new Color (0.25490196F, 0.80784313F, 0.40000F);
		}

	}

	/// <summary>
	/// Refused while the column moves, so the screen cannot hide before the spin ends and awards
	/// its prize.
	/// </summary>
	public void Close(){
		if (_state == RoulleteState.SPINNING || _state == RoulleteState.STOPPING)
			return;
		_state = RoulleteState.ClOSED;
		Hide ();
		if (EventLotteryClosed != null) {
			EventLotteryClosed ();
		}
	}

	/// <summary>
	/// One button handles both actions. From STOPPED with a ticket, a tap starts a paid spin. From
	/// SPINNING a tap only requests a stop: the FX shows for 2 seconds, the button is disabled for
	/// 2 seconds, and Update settles the column. Taps during STOPPING do nothing.
	/// </summary>
	public void Spin(){
		if (_state == RoulleteState.STOPPED) {
			if (App.User.LotteryTickets > 0) {
				ShowResultCells (false);
				UpdateResultCells ();
				StopCellAnimations ();
				// The state is set before the ticket is taken, so a label refresh caused by the
				// decrement keeps the spin button shown even at zero tickets.
				_state = RoulleteState.SPINNING;
				UpdateButtonLabel ();
				App.User.LotteryTickets -= 1;
				audio.clip = _spinSound;
				audio.loop = true;
				audio.Play ();
			}
		} else if (_state == RoulleteState.SPINNING) {
			_state = RoulleteState.STOPPING;
			_lotteryFX.SetActive(true);
			// Invoke finds these methods by name, so renaming DisableFX or EnableSpinButton stops
			// these calls from reaching them.
			Invoke ("DisableFX", 2);
			var spinButton = _spinButton.GetComponent<UIButton>();
			spinButton.enabled = false;
			Invoke ("EnableSpinButton", 2);
		}
	}

	void EnableSpinButton(){
		var spinButton = _spinButton.GetComponent<UIButton>();
		spinButton.enabled = true;
	}

	/// <summary>
	/// The first call, tracked by a PlayerPrefs flag, shows an explanation popup whose confirm
	/// button starts the ad, and later calls go straight to the ad. The flag is set before the
	/// popup is answered, so a cancelled popup still counts as shown.
	/// </summary>
	public void PurchaseSpins(){
		var KnowsPurchaseSpinMsgKey = "hasShownPurchaseSpinMsg";
		var KnowsAboutPurchaseSpins = PlayerPrefs.GetInt (KnowsPurchaseSpinMsgKey, 0);
		if (KnowsAboutPurchaseSpins > 0) {
			StartSpinsPurchase();
		} else {
			PlayerPrefs.SetInt(KnowsPurchaseSpinMsgKey, 1);
			var infoScreen = FindObjectOfType<ScreenController>().GetScreen<InfoPopupScreen>();
			infoScreen.Show();
			infoScreen.Setup(Localization.Get ("LotteryGetMoreSpinsTitle"),"You can get more spins by levelling up or watch a video.Would you like to get some?", Localization.Get ("No"), Localization.Get("Yes"));
			infoScreen.EventButtonPressed += StartSpinsPurchase;
			infoScreen.EventCancelPressed += RemoveSpinsCallback;
		}
	}

	/// <summary>
	/// Shows a video ad and registers VideoCallBack, which adds one ticket.
	/// </summary>
	void StartSpinsPurchase(){
		Adunion4Unity.Instance.ShowVideoAd("14");
		AdVedioCallBack.Instance.SetCallback(VideoCallBack);
	}

	void RemoveSpinsCallback(){
		var infoScreen = FindObjectOfType<ScreenController>().GetScreen<InfoPopupScreen>();
		infoScreen.EventButtonPressed -= StartSpinsPurchase;
		infoScreen.EventCancelPressed -= RemoveSpinsCallback;
	}

	/// <summary>
	/// While SPINNING, the cells fall each frame and the bottom one wraps to the top. While
	/// STOPPING, dy is the Y of the middle-index cell plus the panel Y. Once dy is positive, the
	/// column moves down by exactly dy so that cell sits on the centre line, then the spin ends and
	/// the prize is awarded.
	/// </summary>
	void Update()
	{
		if (_state == RoulleteState.SPINNING) {
			MoveRoullete ();
			var lastCell = _cellList [_cellList.Count - 1];
			var lastCellLocalPosition = lastCell.transform.localPosition;
			if (lastCellLocalPosition.y < _listEndingY) {
				RearrangeCells ();
			}
		} else if (_state == RoulleteState.STOPPING) {
			var middleCell = _cellList [_middleCellIndex];
			var localPos = middleCell.transform.localPosition;
			var dy = localPos.y + _panel.transform.localPosition.y;
			if (dy > 0) {
				MoveRoullete (dy);
				_state = RoulleteState.STOPPED;
				audio.Stop ();
				UpdateButtonLabel ();
				RoulleteEnd ();
			} else {
				MoveRoullete ();
				if (_cellList [_cellList.Count - 1].transform.localPosition.y < _listEndingY) {
					RearrangeCells ();
				}
			}
		}
	}
	
	/// <summary>
	/// Puts the bottom cell one cell height above the top one and rotates it to index 0, which
	/// keeps _cellList ordered from top to bottom. At most one cell wraps per frame.
	/// </summary>
	void RearrangeCells()
	{
		var lastCell = _cellList [_cellList.Count - 1];
		var firstCell = _cellList [0];
		lastCell.transform.localPosition = new Vector3(lastCell.transform.localPosition.x,
		                                               firstCell.transform.localPosition.y + (_cellHeight + _spacing),
		                                               lastCell.transform.localPosition.z);
		_cellList.Remove (lastCell);
		_cellList.Insert (0, lastCell);
	}
	
	/// <summary>
	/// Awards the middle result prize, then advances CurrentLotteryPrize so the next spin takes the
	/// next entry of the reward order, and saves the game.
	/// </summary>
	void RoulleteEnd()
	{
		ShowResultCells(true);
		var middleCell = _middleResultCell.GetComponent<LotteryCell>();
		middleCell.Animate();
		middleCell.Award();
		audio.loop = false;
		audio.PlayOneShot (_stopSound);
		ShowRewardDescription(middleCell.Name);
		App.User.CurrentLotteryPrize+=1;
		App.SaveGame();
		UpdateLabels(0);
	}

	/// <summary>
	/// The tweens restart every time, so each win replays the label animation;
	/// OnRewardDescriptionEnd hides the label again.
	/// </summary>
	void ShowRewardDescription(string rewardName)
	{
		_rewardLabel.GetComponent<UILabel>().text = Localization.Get("LotteryRewardLabel") + "\n" + rewardName;
		foreach (var tween in _rewardLabel.GetComponents<UITweener>())
		{
			tween.ResetToBeginning();
			tween.PlayForward();
		}
		_rewardLabel.SetActive(true);
	}

	public void OnRewardDescriptionEnd(){
		_rewardLabel.SetActive (false);
	}

	/// <summary>
	/// Movement depends on frame time: at 60 fps with speed 0.1, each frame moves cells 1/60 × 0.1
	/// × 2000, about 3.3 units.
	/// </summary>
	void MoveRoullete()
	{
		foreach (var cell in _cellList)
		{
			cell.transform.localPosition = new Vector3(cell.transform.localPosition.x, 
			cell.transform.localPosition.y - Time.deltaTime * _spinSpeed * 2000, cell.transform.localPosition.z);
		}
	}
	
	void MoveRoullete(float dy)
	{
		foreach (var cell in _cellList)
		{
			cell.transform.localPosition = new Vector3(cell.transform.localPosition.x, 
			                                           cell.transform.localPosition.y - dy, cell.transform.localPosition.z);
		}
	}
	
	void DisableFX()
	{
		_lotteryFX.SetActive (false);
	}
	
	void StopCellAnimations()
	{
		foreach (var cell in _cellList)
		{
			cell.GetComponent<LotteryCell>().StopAnimations();
		}
		_middleResultCell.GetComponent<LotteryCell>().StopAnimations();
		_bottomResultCell.GetComponent<LotteryCell>().StopAnimations();
		_upperResultCell.GetComponent<LotteryCell>().StopAnimations();
	}
	
	/// <summary>
	/// Back is ignored while the info popup is active, so it reaches Close only when no popup is
	/// shown.
	/// </summary>
	public void BackPressed()
	{
		var infoScreen = FindObjectOfType<ScreenController>().GetScreen<InfoPopupScreen>();
		if (infoScreen.IsActive())
			return;
		Close ();
	}

	void SpinsPurchaseCompleted(Store.BuyResult result){
		// Unity's overloaded equality makes this == null true once the component is destroyed, so
		// a late callback returns early.
		if (this == null)
			return;
		if (result == Store.BuyResult.Succeeded) {
		}
	}

	public void VideoCallBack()
	{
		App.User.LotteryTickets += 1;
	}
}

/// <summary>
/// Lazily creates one System.Random, seeded from the tick count and the creating thread's id, and
/// reuses it for every later call.
/// </summary>
public static class ThreadSafeRandom
{
	private static System.Random Local;
	
	public static System.Random ThisThreadsRandom
	{
		get { return Local ?? (Local = new System.Random(Environment.TickCount * 31 + System.Threading.Thread.CurrentThread.ManagedThreadId)); }
	}
}

static class MyExtensions
{
	/// <summary>
	/// Shuffles the list in place with Fisher–Yates: as n counts down from Count-1 to 1, slot n
	/// swaps with a random index from 0 to n. Lists with 0 or 1 elements are left unchanged.
	/// </summary>
	public static void Shuffle<T>(this List<T> list)
	{
		int n = list.Count;
		while (n > 1) {
			n--;
			int k = ThreadSafeRandom.ThisThreadsRandom.Next(n + 1);
			T value = list[k];
			list[k] = list[n];
			list[n] = value;
		}
	}
}
