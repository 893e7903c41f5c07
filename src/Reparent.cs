/*
 * Moves this object under a new parent just once, retrying each frame until a tagged parent is
 * found.
 */
using UnityEngine;

public class Reparent : MonoBehaviour 
{
	[SerializeField] private Transform _newParent;
	[SerializeField] private string _newParentTag;

	private bool _alreadySet = false;

	private void Update()
	{
		if(_alreadySet)
		{
			return;	
		}

		// With no tag, the assigned transform is used directly, even when it is null.
		if(_newParentTag == null || _newParentTag == "")
		{
			transform.parent = _newParent;
			_alreadySet = true;
		}
		else
		{
			GameObject parentBySearch = GameObject.FindWithTag(_newParentTag);
			if(parentBySearch)
			{
				transform.parent = parentBySearch.transform;
				_alreadySet = true;
			}
		}
	}
}
