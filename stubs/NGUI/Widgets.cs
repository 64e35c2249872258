// Stands in for NGUI 2.x widgets: UIWidget, UISprite, UISlicedSprite, UIFilledSprite, UITexture,
// UILabel, UISpriteAnimation and the assets they draw from, UIAtlas and UIFont. Nothing is drawn;
// each widget keeps its state (colour, alpha, depth, pivot, sprite, texture, text) and sizes itself
// the way NGUI 2.x does, through the transform's local scale.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>The base of the NGUI components here: the cached shortcuts that NGUI's own classes have.</summary>
public abstract class NGUIBehaviour : MonoBehaviour
{
	public GameObject cachedGameObject { get { return gameObject; } }
	public Transform cachedTransform { get { return transform; } }
}

public abstract class UIWidget : NGUIBehaviour
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mDepth = 0;
	protected bool mChanged = true;

	public Color color { get { return mColor; } set { if (mColor != value) { mColor = value; mChanged = true; } } }
	public float alpha { get { return mColor.a; } set { Color c = mColor; c.a = value; color = c; } }
	public int depth { get { return mDepth; } set { if (mDepth != value) { mDepth = value; mChanged = true; } } }
	public Pivot pivot { get { return mPivot; } set { if (mPivot != value) { mPivot = value; mChanged = true; } } }
	public virtual Material material { get; set; }
	public virtual Texture mainTexture { get { Material mat = material; return mat != null ? mat.mainTexture : null; } set { } }
	/// <summary>The widget's size before the transform's scale: one unit square for most widgets.</summary>
	public virtual Vector2 relativeSize { get { return Vector2.one; } }
	/// <summary>Offset of the widget's rectangle from its pivot, in relative size units.</summary>
	internal Vector2 pivotOffset
	{
		get
		{
			int p = (int)mPivot;
			return new Vector2(p % 3 == 0 ? 0f : (p % 3 == 1 ? -0.5f : -1f), p / 3 == 0 ? 0f : (p / 3 == 1 ? 0.5f : 1f));
		}
	}

	public void MarkAsChanged() { mChanged = true; }
	public void MarkAsChangedLite() { mChanged = true; }
	/// <summary>Rebuilds the widget's geometry for its panel if it changed; says whether it did.</summary>
	public bool UpdateGeometry(UIPanel p, bool forceVisible)
	{
		bool changed = mChanged;
		mChanged = false;
		return changed;
	}
	public virtual void MakePixelPerfect()
	{
		Vector3 pos = cachedTransform.localPosition;
		pos.x = Mathf.Round(pos.x);
		pos.y = Mathf.Round(pos.y);
		pos.z = Mathf.Round(pos.z);
		cachedTransform.localPosition = pos;
	}
}

public class UISprite : UIWidget
{
	[SerializeField] UIAtlas mAtlas;
	[SerializeField] string mSpriteName;
	[SerializeField] float mFillAmount = 1f;

	public UIAtlas atlas { get { return mAtlas; } set { if (mAtlas != value) { mAtlas = value; mChanged = true; } } }
	public string spriteName { get { return mSpriteName; } set { if (mSpriteName != value) { mSpriteName = value; mChanged = true; } } }
	/// <summary>The part of the sprite that is drawn, 0..1.</summary>
	public float fillAmount { get { return mFillAmount; } set { float v = Mathf.Clamp01(value); if (mFillAmount != v) { mFillAmount = v; mChanged = true; } } }
	public UIAtlas.Sprite sprite { get { return mAtlas != null ? mAtlas.GetSprite(mSpriteName) : null; } }
	public override Material material { get { return mAtlas != null ? mAtlas.spriteMaterial : null; } set { } }
	/// <summary>The sprite's outer rectangle in texture coordinates (0..1), or an empty rectangle without one.</summary>
	public Rect outerUV
	{
		get
		{
			UIAtlas.Sprite sp = sprite;
			if (sp == null) return new Rect(0f, 0f, 0f, 0f);
			Texture tex = mainTexture;
			if (tex == null || tex.width == 0 || tex.height == 0) return sp.outer;
			return new Rect(sp.outer.x / tex.width, sp.outer.y / tex.height, sp.outer.width / tex.width, sp.outer.height / tex.height);
		}
	}

	/// <summary>Scales the sprite to its size in pixels in the atlas.</summary>
	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		UIAtlas.Sprite sp = sprite;
		if (sp == null) return;
		Vector3 scale = cachedTransform.localScale;
		scale.x = Mathf.RoundToInt(sp.outer.width);
		scale.y = Mathf.RoundToInt(sp.outer.height);
		scale.z = 1f;
		cachedTransform.localScale = scale;
	}
}

public class UISlicedSprite : UISprite
{
	/// <summary>A sliced sprite keeps the size it is given.</summary>
	public override void MakePixelPerfect()
	{
		Vector3 scale = cachedTransform.localScale;
		scale.x = Mathf.Round(scale.x);
		scale.y = Mathf.Round(scale.y);
		cachedTransform.localScale = scale;
	}
}

/// <summary>A sprite drawn only in part, by fillAmount.</summary>
public class UIFilledSprite : UISprite
{
}

public class UITexture : UIWidget
{
	[SerializeField] Rect mRect = new Rect(0f, 0f, 1f, 1f);
	[SerializeField] Texture mTexture;
	[SerializeField] Material mMaterial;

	public Rect uvRect { get { return mRect; } set { if (mRect != value) { mRect = value; mChanged = true; } } }
	public override Material material { get { return mMaterial; } set { if (mMaterial != value) { mMaterial = value; mChanged = true; } } }
	public override Texture mainTexture
	{
		get { return mTexture != null ? mTexture : base.mainTexture; }
		set { if (mTexture != value) { mTexture = value; mChanged = true; } }
	}

	/// <summary>Scales the widget to the pixels of the part of the texture it shows.</summary>
	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		Texture tex = mainTexture;
		if (tex == null) return;
		Vector3 scale = cachedTransform.localScale;
		scale.x = tex.width * mRect.width;
		scale.y = tex.height * mRect.height;
		scale.z = 1f;
		cachedTransform.localScale = scale;
	}
}

public class UILabel : UIWidget
{
	[SerializeField] UIFont mFont;
	[SerializeField] string mText = "";
	[SerializeField] int mMaxLineWidth = 0;
	[SerializeField] bool mEncoding = true;
	[SerializeField] bool mPassword = false;
	[SerializeField] Color mEffectColor = Color.black;

	string mProcessedText;
	Vector2 mSize;
	bool mShouldProcess = true;

	public UIFont font { get { return mFont; } set { if (mFont != value) { mFont = value; Changed(); } } }
	public string text
	{
		get { return mText; }
		set { string v = value ?? ""; if (mText != v) { mText = v; Changed(); } }
	}
	/// <summary>Width in pixels at which lines wrap; 0 never wraps.</summary>
	public int lineWidth { get { return mMaxLineWidth; } set { if (mMaxLineWidth != value) { mMaxLineWidth = value; Changed(); } } }
	/// <summary>Shows every character as an asterisk.</summary>
	public bool password { get { return mPassword; } set { if (mPassword != value) { mPassword = value; Changed(); } } }
	public Color effectColor { get { return mEffectColor; } set { if (mEffectColor != value) { mEffectColor = value; mChanged = true; } } }
	public override Material material { get { return mFont != null ? mFont.material : null; } set { } }

	/// <summary>The text as it is shown: wrapped to lineWidth.</summary>
	public string processedText { get { Process(); return mProcessedText; } }
	/// <summary>The printed size of the shown text in font-size units; the transform's scale gives pixels.</summary>
	public override Vector2 relativeSize { get { Process(); return mSize; } }

	void Changed() { mChanged = true; mShouldProcess = true; }

	void Process()
	{
		if (!mShouldProcess && mProcessedText != null) return;
		mShouldProcess = false;
		float scale = cachedTransform.localScale.x;
		float width = (mMaxLineWidth > 0 && scale > 0f) ? mMaxLineWidth / scale : 0f;
		string shown = mPassword ? new string('*', mText.Length) : mText;
		mProcessedText = UIFont.WrapText(shown, width, mEncoding && !mPassword);
		mSize = UIFont.PrintedSize(mProcessedText, mEncoding && !mPassword);
		if (mSize.x < 1f) mSize.x = 1f;
		if (mSize.y < 1f) mSize.y = 1f;
	}

	/// <summary>Scales the label to the font's size in pixels.</summary>
	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		if (mFont == null) return;
		Vector3 scale = cachedTransform.localScale;
		scale.x = mFont.size;
		scale.y = scale.x;
		scale.z = 1f;
		cachedTransform.localScale = scale;
		mShouldProcess = true;
	}
}

/// <summary>A texture atlas: named sprite rectangles on one material.</summary>
public class UIAtlas : MonoBehaviour
{
	[System.Serializable]
	public class Sprite
	{
		public string name;
		public Rect outer = new Rect(0f, 0f, 1f, 1f);
		public Rect inner = new Rect(0f, 0f, 1f, 1f);
	}

	public Material spriteMaterial;
	public List<Sprite> spriteList = new List<Sprite>();

	/// <summary>The sprite of that name, or null when the atlas has none.</summary>
	public Sprite GetSprite(string name)
	{
		if (string.IsNullOrEmpty(name)) return null;
		foreach (Sprite sp in spriteList)
			if (sp.name == name) return sp;
		return null;
	}
}

/// <summary>A bitmap font. Glyphs are measured in font-size units: a full-width glyph is one unit
/// wide, a half-width (ASCII or half-width kana) glyph half a unit; a line is one unit high.</summary>
public class UIFont : MonoBehaviour
{
	public enum SymbolStyle { None, Uncolored, Colored }

	public Material material;
	[SerializeField] int mSize = 16;

	/// <summary>Line height in pixels.</summary>
	public int size { get { return mSize; } set { mSize = value; } }

	public Vector2 CalculatePrintedSize(string text, bool encoding, SymbolStyle symbolStyle)
	{
		return PrintedSize(text, encoding);
	}

	internal static float GlyphWidth(char c)
	{
		return (c < 0x80 || (c >= 0xFF61 && c <= 0xFF9F)) ? 0.5f : 1f;
	}

	/// <summary>Length of an encoding tag ([rrggbb] or [-]) starting at index, or 0.</summary>
	internal static int TagLength(string text, int index)
	{
		if (text[index] != '[') return 0;
		if (index + 2 < text.Length && text[index + 1] == '-' && text[index + 2] == ']') return 3;
		if (index + 7 < text.Length && text[index + 7] == ']')
		{
			for (int i = 1; i < 7; ++i)
				if (!System.Uri.IsHexDigit(text[index + i])) return 0;
			return 8;
		}
		return 0;
	}

	internal static Vector2 PrintedSize(string text, bool encoding)
	{
		if (string.IsNullOrEmpty(text)) return Vector2.zero;
		float width = 0f, line = 0f;
		int lines = 1;
		for (int i = 0; i < text.Length; ++i)
		{
			char c = text[i];
			if (c == '\n') { ++lines; line = 0f; continue; }
			if (encoding) { int tag = TagLength(text, i); if (tag > 0) { i += tag - 1; continue; } }
			line += GlyphWidth(c);
			if (line > width) width = line;
		}
		return new Vector2(width, lines);
	}

	/// <summary>Wraps text so no line is wider than width units (0: no limit). A line breaks at the last space before the limit when the
	/// line has one, otherwise before the glyph that passes it.</summary>
	internal static string WrapText(string text, float width, bool encoding)
	{
		if (string.IsNullOrEmpty(text)) return "";
		List<string> lines = new List<string>();
		foreach (string paragraph in text.Split('\n'))
		{
			if (width <= 0f) { lines.Add(paragraph); continue; }
			StringBuilder line = new StringBuilder();
			float lineWidth = 0f;
			int lastSpace = -1;
			for (int i = 0; i < paragraph.Length; ++i)
			{
				char c = paragraph[i];
				int tag = encoding ? TagLength(paragraph, i) : 0;
				if (tag > 0) { line.Append(paragraph, i, tag); i += tag - 1; continue; }
				float w = GlyphWidth(c);
				if (lineWidth + w > width && line.Length > 0)
				{
					if (c == ' ') { lines.Add(line.ToString()); line.Length = 0; lineWidth = 0f; lastSpace = -1; continue; }
					if (lastSpace > 0)
					{
						string rest = line.ToString(lastSpace + 1, line.Length - lastSpace - 1);
						lines.Add(line.ToString(0, lastSpace));
						line.Length = 0;
						line.Append(rest);
						lineWidth = PrintedSize(rest, encoding).x;
					}
					else
					{
						lines.Add(line.ToString());
						line.Length = 0;
						lineWidth = 0f;
					}
					lastSpace = -1;
				}
				if (c == ' ') lastSpace = line.Length;
				line.Append(c);
				lineWidth += w;
			}
			lines.Add(line.ToString());
		}
		return string.Join("\n", lines);
	}
}

/// <summary>Steps a sprite through the atlas sprites whose names start with namePrefix.</summary>
public class UISpriteAnimation : NGUIBehaviour
{
	[SerializeField] int mFPS = 30;
	[SerializeField] string mPrefix = "";
	[SerializeField] bool mLoop = true;

	UISprite mSprite;
	float mDelta = 0f;
	int mIndex = 0;
	bool mActive = true;
	List<string> mSpriteNames = new List<string>();

	void Start() { RebuildSpriteList(); }

	void Update()
	{
		if (!mActive || mSpriteNames.Count < 2 || mFPS <= 0) return;
		mDelta += Time.deltaTime;
		float rate = 1f / mFPS;
		while (rate < mDelta)
		{
			mDelta -= rate;
			if (++mIndex >= mSpriteNames.Count)
			{
				mIndex = 0;
				mActive = mLoop;
			}
			if (mActive) mSprite.spriteName = mSpriteNames[mIndex];
		}
	}

	void RebuildSpriteList()
	{
		if (mSprite == null) mSprite = GetComponent<UISprite>();
		mSpriteNames.Clear();
		if (mSprite == null || mSprite.atlas == null) return;
		foreach (UIAtlas.Sprite sp in mSprite.atlas.spriteList)
			if (string.IsNullOrEmpty(mPrefix) || sp.name.StartsWith(mPrefix)) mSpriteNames.Add(sp.name);
		mSpriteNames.Sort();
	}

	public void Reset()
	{
		mActive = true;
		mIndex = 0;
		mDelta = 0f;
		if (mSprite != null && mSpriteNames.Count > 0) mSprite.spriteName = mSpriteNames[mIndex];
	}
}
