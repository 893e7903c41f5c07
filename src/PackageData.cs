using UnityEngine;

/// A package of the packages store (airplanes and coins); its store item is a PackageStoreItem.
public class PackageData : ItemPackData
{
	[SerializeField]
	private Texture2D _thumbnail2D;

	public Texture2D Thumbnail2D { get { return _thumbnail2D; } }
}
