using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// The tutorial tips: each scene's tips register by their object's name. A tip shows after its delay
/// while tips are enabled and it's not done yet; hiding it marks it done, which is kept across runs.
public static class TipSystemManager
{
	/// One tip of a scene.
	public abstract class Tip : MonoBehaviour
	{
		protected virtual void Awake()
		{
			Tips[name] = this;
		}

		protected virtual void OnDestroy()
		{
			if (Tips.ContainsKey(name) && Tips[name] == this)
			{
				Tips.Remove(name);
			}
		}

		public bool IsDone { get { return PlayerPrefs.GetInt(DoneKey(name)) == 1; } }

		public void TipDone()
		{
			PlayerPrefs.SetInt(DoneKey(name), 1);
			PlayerPrefs.Save();
		}

		internal void Schedule(bool show, float delay)
		{
			StopAllCoroutines();
			StartCoroutine(Switch(show, delay));
		}

		IEnumerator Switch(bool show, float delay)
		{
			if (delay > 0)
			{
				yield return new WaitForSeconds(delay);
			}
			if (show)
			{
				if (Enabled && !IsDone)
				{
					Show();
				}
			}
			else
			{
				bool shown = Shown;
				Hide();
				if (shown)
				{
					TipDone();
				}
			}
		}

		public abstract bool Shown { get; }
		protected abstract void Show();
		protected abstract void Hide();
	}

	static readonly Dictionary<string, Tip> Tips = new Dictionary<string, Tip>();

	static string DoneKey(string tip) { return "Tip." + tip; }

	public static bool Enabled { get; set; }

	public static Tip GetTip(string tip)
	{
		Tip found;
		return Tips.TryGetValue(tip, out found) ? found : null;
	}

	public static void ShowTip(string tip, float delay)
	{
		Tip found = GetTip(tip);
		if (found != null)
		{
			found.Schedule(true, delay);
		}
	}

	public static void Hide(string tip, float delay)
	{
		Tip found = GetTip(tip);
		if (found != null)
		{
			found.Schedule(false, delay);
		}
	}

	public static bool IsTipDone(string tip)
	{
		return PlayerPrefs.GetInt(DoneKey(tip)) == 1;
	}

	/// Lets the tip show again.
	public static void Reset(string tip)
	{
		PlayerPrefs.DeleteKey(DoneKey(tip));
	}
}
