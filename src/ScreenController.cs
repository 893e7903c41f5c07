using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// Sits on a scene's UI root: shows one screen at a time among the screens below it and goes back to
/// the ones shown before.
[RequireComponent(typeof(UIRoot))]
public class ScreenController : MonoBehaviour
{
	readonly List<UIScreen> _history = new List<UIScreen>();
	UIScreen _current;

	public T GetScreen<T>() where T : UIScreen
	{
		return GetComponentsInChildren<T>(true).FirstOrDefault();
	}

	/// Shows T and hides the screen shown before it, which Back shows again.
	public T ShowScreen<T>() where T : UIScreen
	{
		T screen = GetScreen<T>();
		if (_current != null && _current != screen)
		{
			_history.Add(_current);
		}
		Show(screen);
		return screen;
	}

	public void Back()
	{
		if (_history.Count == 0)
		{
			return;
		}
		UIScreen previous = _history[_history.Count - 1];
		_history.RemoveAt(_history.Count - 1);
		Show(previous);
	}

	void Show(UIScreen screen)
	{
		if (_current != null && _current != screen && _current.IsActive())
		{
			_current.Hide();
		}
		_current = screen;
		screen.Show();
	}
}
