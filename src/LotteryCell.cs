/*
 * Shows one lottery prize as a UI cell and forwards awarding to that prize. Setup binds the prize
 * and resets the visuals to the plain background. Animate switches to the highlight background and
 * restarts the glow tweens, and StopAnimations returns the cell to the plain state.
 */
using UnityEngine;

public class LotteryCell : MonoBehaviour {
	
	[SerializeField] private UILabel _cellTitle;
	
	[SerializeField] private UITexture _cellTexture;
	
	[SerializeField] private GameObject _bgTexture;
	
	[SerializeField] private GameObject _bgTextureHighlight;
	
	[SerializeField] private GameObject _glow;
	
	private LotteryRewardData _lotteryData;
	
	public string Name {
		get {
			// Stays null until Setup has bound a prize.
			if (_lotteryData != null){
				return _lotteryData.Name;
			}
			return null;
		}
	}
	
	public void Setup(LotteryRewardData lotteryData){
		_lotteryData = lotteryData;
		_cellTitle.text = _lotteryData.Name;
		_cellTexture.mainTexture = _lotteryData.Thumbnail;
		_glow.SetActive (false);
		_bgTexture.SetActive(true);
		_bgTextureHighlight.SetActive(false);
	}
	
	public void Animate(){
		// Cells that are inactive in the hierarchy are left unchanged.
		if (gameObject.activeInHierarchy){
			_bgTexture.SetActive(false);
			_bgTextureHighlight.SetActive(true);
			_glow.SetActive(true);
			foreach (var fx in _glow.GetComponents<UITweener>()){
				fx.ResetToBeginning();
				fx.PlayForward();
			}
		}
	}
	
	public void StopAnimations(){
		StopAllCoroutines();
		_glow.SetActive(false);
		_bgTexture.SetActive(true);
		_bgTextureHighlight.SetActive(false);
	}
	
	public void Award(){
		_lotteryData.Award();
	}
	
	
}
