using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// A node showing text in a font style at a point size. The text is measured from the font's
/// metrics: it wraps at ClipWidth when Wrap is on (a docked label wraps at its width), may shrink to
/// fit its rectangle, and is justified within it. Undocked, the label is as large as its text. With
/// markup, tags such as &lt;image name='x'/&gt; are not text; an image takes one square of the point size.
/// </summary>
public class FLabel : FNode
{
    protected static readonly FFont sFallbackFont = new FFont(string.Empty, 0.5f, 1.0f);

    protected string mFontName;
    protected string mText = string.Empty;
    protected float mPointSize;
    protected bool mShrinkToFit;
    protected bool mUseMarkup;
    protected bool mConvertToEllipses;
    protected bool mWrap;
    protected FTextParams mTextParams = new FTextParams();
    protected Sides mJustificationX = Sides.CENTER;
    protected Sides mJustificationY = Sides.CENTER;

    protected List<string> mLines = new List<string>();
    protected Vector2 mTextSize;
    protected Vector2 mTextOffset;
    protected FLetterQuadLine[] mLetterQuadLines;
    protected int mMaxQuads = -1;

    public FLabel(string fontName, string text, float pointSize, bool shrinkToFit = false, bool useMarkup = true, bool convertToEllipses = false)
        : this(string.Empty, fontName, text, pointSize, shrinkToFit, useMarkup, convertToEllipses)
    {
    }

    public FLabel(string name, string fontName, string text, float pointSize, bool shrinkToFit = false, bool useMarkup = true, bool convertToEllipses = false)
        : base(name)
    {
        mFontName = fontName;
        mPointSize = pointSize;
        mShrinkToFit = shrinkToFit;
        mUseMarkup = useMarkup;
        mConvertToEllipses = convertToEllipses;
        Text = text;
    }

    public string Text
    {
        get { return mText; }
        set
        {
            mText = value ?? string.Empty;
            mLetterQuadLines = null;
            UpdateText();
        }
    }

    public bool Wrap
    {
        get { return mWrap; }
        set
        {
            mWrap = value;
            UpdateText();
        }
    }

    public float ClipWidth
    {
        get { return mTextParams.ClipWidth; }
        set
        {
            mTextParams.ClipWidth = value;
            UpdateText();
        }
    }

    public FTextParams TextParams
    {
        get { return mTextParams; }
    }

    public float TextWidth
    {
        get { return mTextSize.x; }
    }

    public float TextHeight
    {
        get { return mTextSize.y; }
    }

    public Sides JustificationX
    {
        get { return mJustificationX; }
        set { mJustificationX = value; UpdateJustification(); }
    }

    public Sides JustificationY
    {
        get { return mJustificationY; }
        set { mJustificationY = value; UpdateJustification(); }
    }

    public void Justify(Sides x, Sides y)
    {
        mJustificationX = x;
        mJustificationY = y;
        UpdateJustification();
    }

    /// <summary>
    /// Wraps the text at the label's width (or ClipWidth) from now on; force lays it out again at once.
    /// </summary>
    public void ClipAndWrap(bool force = false)
    {
        mWrap = true;
        if (HasConstraints() && Width > 0)
        {
            mTextParams.ClipWidth = Width;
        }
        UpdateText();
    }

    /// <summary>
    /// Shrinks the text (never grows it) to fit the label's rectangle from now on.
    /// </summary>
    public void ShrinkToFitContainer(bool force = false)
    {
        mShrinkToFit = true;
        UpdateText();
    }

    /// <summary>
    /// Places the text in the label's rectangle by the justification.
    /// </summary>
    public void UpdateJustification()
    {
        float x = mJustificationX == Sides.LEFT ? (mTextSize.x - Width) / 2 : mJustificationX == Sides.RIGHT ? (Width - mTextSize.x) / 2 : 0.0f;
        float y = mJustificationY == Sides.TOP ? (Height - mTextSize.y) / 2 : mJustificationY == Sides.BOTTOM ? (mTextSize.y - Height) / 2 : 0.0f;
        mTextOffset = new Vector2(x, y);
    }

    /// <summary>
    /// Lays the text out again from the label's current rectangle.
    /// </summary>
    public void UpdateLocalPosition()
    {
        UpdateText();
    }

    /// <summary>
    /// Splits the laid-out text into letters, line by line; no lines when there are no letters.
    /// </summary>
    public void CreateTextQuads()
    {
        FLetterQuadLine[] lines = new FLetterQuadLine[mLines.Count];
        int total = 0;
        for (int i = 0; i < mLines.Count; i++)
        {
            string plain = Plain(mLines[i]);
            int count = 0;
            foreach (char c in plain)
            {
                count += char.IsWhiteSpace(c) ? 0 : 1;
            }
            lines[i] = new FLetterQuadLine { Text = plain, QuadCount = count };
            total += count;
        }
        mLetterQuadLines = total > 0 ? lines : null;
    }

    public FLetterQuadLine[] LetterQuadLines
    {
        get { return mLetterQuadLines; }
    }

    public int TotalQuads
    {
        get
        {
            int total = 0;
            if (mLetterQuadLines != null)
            {
                foreach (FLetterQuadLine line in mLetterQuadLines)
                {
                    total += line.QuadCount;
                }
            }
            return total;
        }
    }

    /// <summary>
    /// How many letters are shown (typed out); -1 shows all.
    /// </summary>
    public int MaxQuads
    {
        get { return mMaxQuads; }
        set { mMaxQuads = value; }
    }

    public void ClearMaxQuads()
    {
        mMaxQuads = -1;
    }

    protected override void HandleSizeChanged()
    {
        if (mWrap && HasConstraints())
        {
            mTextParams.ClipWidth = Width;
        }
        UpdateText();
    }

    protected FFont Font
    {
        get
        {
            FFont font = Futile.AtlasManager != null ? Futile.AtlasManager.GetFontWithStyleAndSize(mFontName, (int)mPointSize) : null;
            return font ?? sFallbackFont;
        }
    }

    /// <summary>
    /// Breaks the text into lines and measures it.
    /// </summary>
    protected void UpdateText()
    {
        FFont font = Font;
        float limit = mTextParams.ClipWidth;
        mLines.Clear();
        foreach (string paragraph in mText.Split('\n'))
        {
            if (mWrap && limit > 0)
            {
                WrapInto(paragraph, font, limit);
            }
            else if (mConvertToEllipses && limit > 0)
            {
                mLines.Add(Ellipsize(paragraph, font, limit));
            }
            else
            {
                mLines.Add(paragraph);
            }
        }

        float width = 0.0f;
        for (int i = 0; i < mLines.Count; i++)
        {
            width = Mathf.Max(width, LineWidth(mLines[i], font));
        }
        Vector2 size = mText.Length == 0 ? Vector2.zero : new Vector2(width, mLines.Count * font.LineHeight * mPointSize);
        SetNaturalSize(size);

        float scale = 1.0f;
        if (mShrinkToFit && HasConstraints() && size.x > 0 && size.y > 0)
        {
            scale = Mathf.Min(1.0f, Mathf.Min(Width / size.x, Height / size.y));
        }
        mTextSize = size * scale;
        UpdateJustification();
    }

    protected void WrapInto(string paragraph, FFont font, float limit)
    {
        string line = string.Empty;
        foreach (string word in paragraph.Split(' '))
        {
            string candidate = line.Length == 0 ? word : line + " " + word;
            if (line.Length > 0 && LineWidth(candidate, font) > limit)
            {
                mLines.Add(line);
                line = word;
            }
            else
            {
                line = candidate;
            }
        }
        mLines.Add(line);
    }

    protected string Ellipsize(string line, FFont font, float limit)
    {
        if (LineWidth(line, font) <= limit)
        {
            return line;
        }
        string plain = Plain(line);
        while (plain.Length > 0 && LineWidth(plain + "...", font) > limit)
        {
            plain = plain.Substring(0, plain.Length - 1);
        }
        return plain + "...";
    }

    protected float LineWidth(string line, FFont font)
    {
        float width = Plain(line).Length * font.Advance * mPointSize;
        if (mUseMarkup)
        {
            width += CountImages(line) * mPointSize;
        }
        return width;
    }

    /// <summary>
    /// The characters of a line without its markup tags.
    /// </summary>
    protected string Plain(string line)
    {
        if (!mUseMarkup)
        {
            return line;
        }
        StringBuilder plain = new StringBuilder();
        bool inTag = false;
        foreach (char c in line)
        {
            if (c == '<')
            {
                inTag = true;
            }
            else if (c == '>')
            {
                inTag = false;
            }
            else if (!inTag)
            {
                plain.Append(c);
            }
        }
        return plain.ToString();
    }

    protected static int CountImages(string line)
    {
        int count = 0;
        for (int i = line.IndexOf("<image"); i >= 0; i = line.IndexOf("<image", i + 1))
        {
            count++;
        }
        return count;
    }
}
