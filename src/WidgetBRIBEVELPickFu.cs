/*
 * Fills in the question, pictures and background from a Survey, then waits for a pick or a close.
 * A pick counts a tap and a submission, logs the answer, shows the processing view and, after the
 * provider's delay, destroys the widget and reports true. A close counts a cancel and reports
 * false. While the processing view is active, further picks and closes are ignored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Survey = Ads.BRIBEVELPickFu.BRIBEVELPickFuConfigSurvey;

/// The picture survey offered in place of a rewarded video: a question and two pictures. Picking one is
/// a valid answer: it is sent to analytics and, after a short "processing" pause, rewarded; closing is not.
public class WidgetBRIBEVELPickFu : MonoBehaviour
{
	[SerializeField] private UILabel _question;
	[SerializeField] private UITexture _pictureA;
	[SerializeField] private UITexture _pictureB;
	[SerializeField] private UIWidget _background;
	[SerializeField] private GameObject _closeButton;
	[SerializeField] private GameObject _processing;

	Survey _survey;
	Action<bool> _completed;
	float _processingTime = 3;

	public void Show(Survey survey, Action<bool> completed)
	{
		_survey = survey;
		_completed = completed;
		var provider = FindObjectOfType<Ads.BRIBEVELPickFu>();
		if (provider != null)
		{
			_closeButton.SetActive(provider.CloseButtonVisible);
			// Without a provider, the close button keeps its state from the scene and the pause
			// stays at 3 seconds.
			_processingTime = provider.TimeSimulatingProcessingAnswer;
		}
		_question.text = survey.question;
		// A downloaded texture wins; otherwise the picture is loaded from Resources by its local
		// name.
		_pictureA.mainTexture = survey.remote_a_texture != null ? survey.remote_a_texture : Resources.Load<Texture>(survey.local_a);
		_pictureB.mainTexture = survey.remote_b_texture != null ? survey.remote_b_texture : Resources.Load<Texture>(survey.local_b);
		if (survey.has_custom_background)
		{
			_background.color = new Color(survey.custom_background_r, survey.custom_background_g, survey.custom_background_b, survey.custom_background_a);
		}
		_processing.SetActive(false);
		// Every Show counts one impression, kept in PlayerPrefs.
		Count(Ads.BRIBEVELPickFu.keyBRIBEVELPickFuImpressions);
		gameObject.SetActive(true);
	}

	public void PickA()
	{
		Answer(_survey.id_a);
	}

	public void PickB()
	{
		Answer(_survey.id_b);
	}

	public void Close()
	{
		if (_processing.activeSelf)
		{
			return;
		}
		Count(Ads.BRIBEVELPickFu.keyBRIBEVELPickFuCancels);
		Finish(false);
	}

	void Answer(string option)
	{
		if (_processing.activeSelf)
		{
			return;
		}
		Count(Ads.BRIBEVELPickFu.keyBRIBEVELPickFuTaps);
		Count(Ads.BRIBEVELPickFu.keyBRIBEVELPickFuSubmissions);
		Analytics.LogEvent("BRIBEVELPickFuAnswer", new Dictionary<string, string> { { "Survey", _survey.id }, { "Answer", option } });
		_closeButton.SetActive(false);
		_processing.SetActive(true);
		StartCoroutine(FinishAfterProcessing());
	}

	IEnumerator FinishAfterProcessing()
	{
		yield return new WaitForSeconds(_processingTime);
		Finish(true);
	}

	void Finish(bool answered)
	{
		// The callback is taken and cleared before it runs, so Finish reports at most once; Unity
		// destroys the object at the end of the frame, so the callback still runs while the widget
		// exists.
		Action<bool> completed = _completed;
		_completed = null;
		Destroy(gameObject);
		if (completed != null)
		{
			completed(answered);
		}
	}

	static void Count(string key)
	{
		// Adds one to the stored count, e.g. 4 becomes 5, and saves at once.
		PlayerPrefs.SetInt(key, PlayerPrefs.GetInt(key, 0) + 1);
		PlayerPrefs.Save();
	}
}
