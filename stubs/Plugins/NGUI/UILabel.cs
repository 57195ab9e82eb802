// Replacement for NGUI: UILabel, a widget showing text, sized to it as its overflow method says.
using UnityEngine;

public class UILabel : UIWidget
{
	public enum Overflow
	{
		ShrinkContent,
		ClampContent,
		ResizeFreely,
		ResizeHeight,
	}

	string mText = "";
	bool mChanged = true;
	Overflow mOverflow = Overflow.ShrinkContent;
	int mMaxLineCount = 0;
	int mFontSize = 16;
	UIFont mFont;
	Vector2 mPrintedSize;

	public string text
	{
		get { return mText; }
		set
		{
			if (value == null)
				value = "";
			if (mText == value)
				return;
			mText = value;
			mChanged = true;
			ProcessText();
		}
	}

	public Overflow overflowMethod
	{
		get { return mOverflow; }
		set
		{
			if (mOverflow == value)
				return;
			mOverflow = value;
			mChanged = true;
			ProcessText();
		}
	}

	public int maxLineCount
	{
		get { return mMaxLineCount; }
		set
		{
			if (mMaxLineCount == value)
				return;
			mMaxLineCount = Mathf.Max(value, 0);
			mChanged = true;
			ProcessText();
		}
	}

	// The label's font; a label that was given none prints with a plain font of its own size.
	public UIFont font
	{
		get
		{
			if (mFont == null)
				mFont = new UIFont(mFontSize);
			return mFont;
		}
		set
		{
			mFont = value;
			mChanged = true;
			ProcessText();
		}
	}

	public override int width
	{
		get { ProcessText(); return base.width; }
		set
		{
			base.width = value;
			mChanged = true;
			ProcessText();
		}
	}

	public override int height
	{
		get { ProcessText(); return base.height; }
		set
		{
			base.height = value;
			mChanged = true;
			ProcessText();
		}
	}

	// The size of the text as it is printed, in the label's local units.
	public Vector2 printedSize
	{
		get
		{
			ProcessText();
			return mPrintedSize;
		}
	}

	// Hands this label's print settings to NGUIText, for NGUIText.CalculatePrintedSize.
	public void UpdateNGUIText()
	{
		NGUIText.fontSize = font.bmFont.charSize > 0 ? font.bmFont.charSize : mFontSize;
		NGUIText.rectWidth = mOverflow == Overflow.ResizeFreely ? int.MaxValue : mWidth;
	}

	// How many lines fit the label: maxLineCount, and for a label of fixed height, as many as its height holds.
	internal int LineLimit(bool fixedHeight)
	{
		int limit = int.MaxValue;
		if (fixedHeight)
			limit = Mathf.Max(mHeight / Mathf.Max(NGUIText.fontSize, 1), 1);
		if (mMaxLineCount > 0)
			limit = Mathf.Min(limit, mMaxLineCount);
		return limit;
	}

	void ProcessText()
	{
		if (!mChanged)
			return;
		mChanged = false;
		UpdateNGUIText();
		string printed = NGUIText.WrapText(mText, LineLimit(mOverflow == Overflow.ClampContent));
		mPrintedSize = NGUIText.CalculatePrintedSize(printed);
		if (mOverflow == Overflow.ShrinkContent && mPrintedSize.x > 0f && mPrintedSize.y > 0f)
		{
			// The text is printed smaller until it fits.
			float shrink = Mathf.Min(1f, Mathf.Min(mWidth / mPrintedSize.x, mHeight / mPrintedSize.y));
			mPrintedSize *= shrink;
		}
		else if (mOverflow == Overflow.ResizeFreely)
		{
			mWidth = Mathf.Max(Mathf.CeilToInt(mPrintedSize.x), 2);
			mHeight = Mathf.Max(Mathf.CeilToInt(mPrintedSize.y), 2);
		}
		else if (mOverflow == Overflow.ResizeHeight)
		{
			mHeight = Mathf.Max(Mathf.CeilToInt(mPrintedSize.y), 2);
		}
	}
}

// Replacement for NGUI: UIFont, the font a label prints with; here only its glyph size.
public class UIFont
{
	BMFont mFont = new BMFont();

	public UIFont()
	{
	}

	public UIFont(int charSize)
	{
		mFont.charSize = charSize;
	}

	public BMFont bmFont
	{
		get { return mFont; }
	}
}

// Replacement for NGUI: BMFont, a bitmap font's data; here only its glyph size.
public class BMFont
{
	public int charSize;
}
