using UnityEngine;

/// <summary>
/// On the chapter-title card: Alpha fades the card (its sprites and the chapter title texts) and
/// WhiteAlpha fades the white flash over it, the child named "White". Both are tweened by name.
/// </summary>
public class ChapterTitleAlphaSetter : MonoBehaviour
{
    public const string cWhiteChildName = "White";

    protected float mAlpha = 1f;
    protected float mWhiteAlpha = 1f;

    public float Alpha
    {
        get { return mAlpha; }
        set
        {
            mAlpha = value;
            Transform white = transform.Find(cWhiteChildName);
            SpriteRenderer[] renderers = gameObject.GetComponentsInChildren<SpriteRenderer>();
            for (int i = 0; i < renderers.Length; i++)
            {
                if (white == null || renderers[i].transform != white)
                {
                    renderers[i].color = WithAlpha(renderers[i].color, value);
                }
            }
            if (FApp.ChapterTitle != null)
            {
                FApp.ChapterTitle.color = WithAlpha(FApp.ChapterTitle.color, value);
            }
            if (FApp.ChapterSubTitle != null)
            {
                FApp.ChapterSubTitle.color = WithAlpha(FApp.ChapterSubTitle.color, value);
            }
        }
    }

    public float WhiteAlpha
    {
        get { return mWhiteAlpha; }
        set
        {
            mWhiteAlpha = value;
            Transform white = transform.Find(cWhiteChildName);
            SpriteRenderer renderer = (white != null) ? white.GetComponent<SpriteRenderer>() : null;
            if (renderer != null)
            {
                renderer.color = WithAlpha(renderer.color, value);
            }
        }
    }

    protected static Color WithAlpha(Color c, float alpha)
    {
        return new Color(c.r, c.g, c.b, alpha);
    }
}
