/*
 * Tests single engine-level components. Make builds one on a new object, with Set writing its
 * private fields. Frames advances the engine so per-frame behaviour can be observed through
 * transforms, materials, animations and GameTime.
 */
using UnityEngine;
using Xunit;

/// The engine-level scripts: time, cameras, animation toggles, alpha fades and reparenting.
public class CoreScriptTests : GameTest
{
	[Fact]
	public void GameTimeIsZeroWhilePausedAndFrameTimeAfterResume()
	{
		// DeltaTime is checked right after Resume, with no frame in between, so resuming takes
		// effect at once. A time scale of 0 also yields 0 even when not paused.
		GameTime.Pause();
		Frames(1);
		Assert.Equal(0, GameTime.DeltaTime);
		GameTime.Resume();
		Assert.Equal(Time.deltaTime, GameTime.DeltaTime);
		Assert.True(GameTime.DeltaTime > 0);
		Time.timeScale = 0;
		Frames(1);
		Assert.Equal(0, GameTime.DeltaTime);
	}

	[Fact]
	public void OrbitCameraEasesTowardItsTargetAngles()
	{
		var target = new GameObject("Target").transform;
		target.position = new Vector3(0, 0, 10);
		var clip = new AnimationClip { name = "Intro", length = 1 };
		GameCamera cam = Make<GameCamera>(c => Set(c, "_introAnim", clip));
		cam.SetTarget(target);
		Vector3 start = cam.transform.position;
		float x = 90, y = 45;
		cam.SetRotation(ref x, ref y);
		Frames(1);
		Vector3 early = cam.transform.position;
		Frames(120);
		Vector3 late = cam.transform.position;
		// Yaw 90 at pitch 45 with zoom puts the camera at the far distance, west of the target.
		Assert.NotEqual(start, early);
		// The camera moves away from the target over the 120 frames instead of jumping there. It
		// ends 5 units away, and Assert.Equal with precision 1 accepts any distance that rounds to
		// 5.0.
		Assert.True(Vector3.Distance(late, target.position) > Vector3.Distance(early, target.position));
		Assert.Equal(5, Vector3.Distance(late, target.position), 1);
		Assert.True(late.x < -3);
	}

	[Fact]
	public void GameCameraRaisesIntroFinishedWhenItsClipHasPlayed()
	{
		// ClampForever holds the clip on its last frame. The one-second intro is expected to be
		// still running after 15 frames and reported finished by frame 45, and finished > 0 allows
		// the event to be raised more than once.
		var clip = new AnimationClip { name = "Intro", length = 1, wrapMode = WrapMode.ClampForever };
		GameCamera cam = Make<GameCamera>(c => Set(c, "_introAnim", clip));
		cam.animation.AddClip(clip, "Intro");
		int finished = 0;
		cam.EventIntroFinished += () => finished++;
		cam.PlayIntro();
		Frames(15);
		Assert.Equal(0, finished);
		Frames(30);
		Assert.True(finished > 0);
	}

	[Fact]
	public void AlphaAnimatorFadesInAndItsOutroDeactivatesTheObject()
	{
		// Both states use a linear 0 to 1 curve at speed 2; the intro fades alpha from 0 to 1 and
		// the outro from 1 to 0.
		var state = new AlphaAnimator.State { enable = true, curve = AnimationCurve.Linear(0, 0, 1, 1), speed = 2, alpha1 = 0, alpha2 = 1 };
		var outro = new AlphaAnimator.State { enable = true, curve = AnimationCurve.Linear(0, 0, 1, 1), speed = 2, alpha1 = 1, alpha2 = 0 };
		AlphaAnimator fade = Make<AlphaAnimator>(a =>
		{
			a.gameObject.AddComponent<MeshRenderer>();
			Set(a, "_onEnable", state);
			Set(a, "_onLoop", new AlphaAnimator.State());
			Set(a, "_onDisable", outro);
			Set(a, "shaderColorParamName", "_Color");
		});
		Material m = fade.GetComponent<Renderer>().material;
		Frames(2);
		// After two frames the fade is below half way, and after 30 more it is at 1 to two
		// decimals.
		Assert.True(m.color.a < 0.5f);
		Frames(30);
		Assert.Equal(1, m.color.a, 2);
		// Disable first plays the outro. Ten frames in, the object is still active with alpha
		// falling, and ten frames later it has been deactivated.
		fade.Disable();
		Frames(10);
		Assert.True(fade.gameObject.activeSelf && m.color.a < 1);
		Frames(10);
		Assert.False(fade.gameObject.activeSelf);
		// With neither the intro nor the loop enabled, the alphas stay as they were.
		AlphaAnimator still = Make<AlphaAnimator>(a =>
		{
			a.gameObject.AddComponent<MeshRenderer>();
			Set(a, "_onEnable", new AlphaAnimator.State());
			Set(a, "_onLoop", new AlphaAnimator.State { curve = AnimationCurve.Linear(0, 0, 1, 1), speed = 2 });
			Set(a, "_onDisable", outro);
			Set(a, "shaderColorParamName", "_Color");
		});
		Frames(5);
		Assert.Equal(1, still.GetComponent<Renderer>().material.color.a);
	}

	[Fact]
	public void AnimationToggleStopsItsClipPastEitherEnd()
	{
		// With a 0.5-second clip, 20 frames are enough to run past either end, where the toggle
		// stops the animation.
		var clip = new AnimationClip { name = "Door", length = 0.5f };
		AnimationToggle toggle = Make<AnimationToggle>(t =>
		{
			t.gameObject.AddComponent<Animation>().AddClip(clip, "Door");
			Set(t, "_clip", clip);
		});
		toggle.PlayForward();
		Assert.True(toggle.animation.isPlaying);
		Frames(20);
		Assert.False(toggle.animation.isPlaying);
		toggle.PlayBackward();
		Assert.True(toggle.animation.IsPlaying("Door"));
		Frames(20);
		Assert.False(toggle.animation.isPlaying);
		// Right after PlayBackward, the first ToggleAnim plays and stops again within 20 frames,
		// and the second starts the clip once more.
		toggle.ToggleAnim();
		Frames(20);
		Assert.False(toggle.animation.isPlaying);
		toggle.ToggleAnim();
		Frames(2);
		Assert.True(toggle.animation.IsPlaying("Door"));
	}

	[Fact]
	public void ReparentWaitsForTheTaggedParent()
	{
		// Reparent keeps looking for an object tagged Hangar. With none, the parent stays null,
		// and an object tagged later becomes the parent one frame after it appears.
		Reparent child = Make<Reparent>(r => Set(r, "_newParentTag", "Hangar"));
		Frames(2);
		Assert.Null(child.transform.parent);
		var hangar = new GameObject("Hangar") { tag = "Hangar" };
		Frames(1);
		Assert.Equal(hangar.transform, child.transform.parent);
	}

	[Fact]
	public void CameraHorizontalKeepsTheHorizontalFieldOfView()
	{
		// At 2000 by 1000 the aspect is 2, so a horizontal view of 90 degrees needs a vertical one
		// of 2·atan(tan 45° / 2) = 2·atan(0.5) ≈ 53.13 degrees. The screen goes back to 1280 by
		// 720 afterwards.
		Screen.width = 2000;
		Screen.height = 1000;
		CameraHorizontal h = Make<CameraHorizontal>(c => c.FieldOfView = 90);
		Frames(1);
		Assert.Equal(53.13f, h.camera.fieldOfView, 1);
		Screen.width = 1280;
		Screen.height = 720;
	}

	[Fact]
	public void BillboardFacesTheMainCameraAndForceScaleHoldsItsScale()
	{
		// The sprite should copy the main camera's rotation of (10, 30, 0) within a frame.
		// ForceScale should put back its scale of 2 after localScale is set to one.
		Camera main = Make<Camera>(c => c.tag = "MainCamera");
		main.transform.rotation = Quaternion.Euler(10, 30, 0);
		BillBoardSprite sprite = Make<BillBoardSprite>();
		ForceScale scale = Make<ForceScale>(s => Set(s, "_scale", new Vector3(2, 2, 2)));
		scale.transform.localScale = Vector3.one;
		Frames(1);
		Assert.Equal(main.transform.rotation, sprite.transform.rotation);
		Assert.Equal(new Vector3(2, 2, 2), scale.transform.localScale);
	}
}
