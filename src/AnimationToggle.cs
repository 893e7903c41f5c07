/*
 * Plays one clip forward or backward on demand, reversing from its current point if it is already
 * playing; Update stops the clip once its normalized time leaves the 0 to 1 range.
 */
using UnityEngine;

public class AnimationToggle : MonoBehaviour {
	[SerializeField]
	private AnimationClip _clip;
	
	private Animation _animation;
	private bool _forward = true;
	
	private void Awake(){
		_animation = animation;
		// ClampForever holds the clip on its end frame instead of stopping it, which leaves the
		// decision to stop to Update.
		_animation[_clip.name].wrapMode = WrapMode.ClampForever;
	}
	
	public void ToggleAnim(){
		if (_animation) {
			_animation[_clip.name].speed = _forward ? 1 : -1;
			if (!_animation.isPlaying) {
				// The clip is rewound to its start or end only when idle; a clip that is already
				// playing keeps its position and only its speed changes sign.
				_animation[_clip.name].normalizedTime = _forward ? 0 : 1;
			}
			_animation.Play( _clip.name );
			_forward = !_forward;
		}
	}
	
	public void PlayForward(){
		if (_animation) {
			_animation[_clip.name].speed = 1;
			// The next ToggleAnim after this will play backward.
			_forward = false;
			if (!_animation.isPlaying) {
				_animation[_clip.name].normalizedTime = 0;
				_animation.Play( _clip.name );
			}
		}
	}
	
	public void PlayBackward(){
		if (_animation) {
			_animation[_clip.name].speed = -1;
			_forward = true;
			if (!_animation.isPlaying) {
				_animation[_clip.name].normalizedTime = 1;
				_animation.Play( _clip.name );
			}
		}
	}
	
	private void Update(){
		if (_animation && (animation[_clip.name].normalizedTime<0 || animation[_clip.name].normalizedTime>1)) {
			animation.Stop(_clip.name);
		}
	}
}
