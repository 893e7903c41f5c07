// Stand-in for the NGUI library: the widgets UIWidget, UILabel, UISprite and UITexture (state only, no rendering). Written for this project from how the game's scripts call it.
using System;
using System.Text.RegularExpressions;
using UnityEngine;

[StandInAutoFill]
public class UIWidget : MonoBehaviour
{
	public class AnchorPoint
	{
		public int absolute;
	}

	public AnchorPoint leftAnchor = new AnchorPoint();
	public bool autoResizeBoxCollider;
	public int depth;

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;

	public Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}

	public float alpha
	{
		get { return mColor.a; }
		set { mColor.a = value; }
	}

	public virtual int width
	{
		get { return mWidth; }
		set { mWidth = Math.Max(0, value); }
	}

	public virtual int height
	{
		get { return mHeight; }
		set { mHeight = Math.Max(0, value); }
	}

	public Vector2 localSize
	{
		get { return new Vector2(width, height); }
	}

	// Bounds in the widget's own space, its pivot taken as the centre.
	public Bounds CalculateBounds()
	{
		return new Bounds(Vector3.zero, new Vector3(width, height, 0f));
	}

	// With no atlas or font to measure, being pixel-perfect means sitting on whole pixels.
	public virtual void MakePixelPerfect()
	{
		Vector3 pos = transform.localPosition;
		transform.localPosition = new Vector3(Mathf.Round(pos.x), Mathf.Round(pos.y), Mathf.Round(pos.z));
	}
}

public class UILabel : UIWidget
{
	public enum Overflow { ShrinkContent, ResizeFreely, ResizeHeight }

	// A plain text measure: every visible character is this wide and every line this tall.
	private const float CharWidth = 10f;
	private const int LineHeight = 20;
	private static readonly Regex Markup = new Regex(@"\[(?:[0-9a-fA-F]{6}|[0-9a-fA-F]{8}|-|/?[bisu]|/?su[bp]|/?url(?:=[^\]]*)?)\]");

	[SerializeField] private string mText = "";
	[SerializeField] private Overflow mOverflow = Overflow.ShrinkContent;

	public string text
	{
		get { return mText; }
		set
		{
			mText = value ?? "";
			Resize();
		}
	}

	public Overflow overflowMethod
	{
		get { return mOverflow; }
		set
		{
			mOverflow = value;
			Resize();
		}
	}

	public override int width
	{
		get { return base.width; }
		set
		{
			base.width = value;
			Resize();
		}
	}

	private void Resize()
	{
		if (mOverflow != Overflow.ResizeFreely && mOverflow != Overflow.ResizeHeight) return;
		string[] lines = Markup.Replace(mText, "").Split('\n');
		if (mOverflow == Overflow.ResizeFreely)
		{
			int longest = 0;
			foreach (string line in lines) longest = Math.Max(longest, line.Length);
			mWidth = Mathf.CeilToInt(longest * CharWidth);
			mHeight = lines.Length * LineHeight;
		}
		else
		{
			int perLine = Math.Max(1, (int)(mWidth / CharWidth));
			int count = 0;
			foreach (string line in lines) count += Math.Max(1, (line.Length + perLine - 1) / perLine);
			mHeight = count * LineHeight;
		}
	}
}

public class UISprite : UIWidget
{
	public string spriteName;

	[SerializeField] private float mFillAmount = 1f;

	public float fillAmount
	{
		get { return mFillAmount; }
		set { mFillAmount = Mathf.Clamp01(value); }
	}
}

public class UITexture : UIWidget
{
	public Texture mainTexture;
}
