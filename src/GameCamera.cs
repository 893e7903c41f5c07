/*
 * Plays the intro clip on this object's Animation component. Every frame it invokes
 * EventIntroFinished whenever the clip's playback time has reached its length.
 */
using UnityEngine;

[RequireComponent(typeof(Animation))]
public class GameCamera : Orbitable
{
	[SerializeField]
	AnimationClip _introAnim;
	
	public System.Action	EventIntroFinished;
	
	void Update()
	{
		// check intro	
		if (animation[_introAnim.name].time >= animation[_introAnim.name].length)
		{
			IntroFinised();
		}
	}
	
	public void PlayIntro()
	{
		animation.Play(_introAnim.name);		
	}
	
	public void IntroFinised()
	{
		if (EventIntroFinished != null)
		{
			EventIntroFinished();
		}
	}
}
