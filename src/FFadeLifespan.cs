using UnityEngine;

/// <summary>
/// Ends an object's life: it waits FadeDelay seconds, then over FadeTime seconds fades its
/// renderers out (or, with ScaleOut, shrinks it to nothing), stays Linger seconds more and is
/// destroyed.
/// </summary>
public class FFadeLifespan : MonoBehaviour
{
    public float FadeDelay { get; set; }
    public float FadeTime { get; set; }
    public float Linger { get; set; }
    public bool ScaleOut { get; set; }

    protected float mElapsed = 0.0f;
    protected bool mFading = false;
    protected Renderer[] mRenderers;
    protected Color[] mStartColors;
    protected Vector3 mStartScale;

    public void Update()
    {
        mElapsed += Time.deltaTime;

        if (mElapsed < FadeDelay)
        {
            return;
        }

        if (!mFading)
        {
            BeginFade();
        }

        // A zero fade time ends the fade at once.
        float t = (FadeTime > 0.0f) ? Mathf.Clamp01((mElapsed - FadeDelay) / FadeTime) : 1.0f;
        if (ScaleOut)
        {
            transform.localScale = mStartScale * (1.0f - t);
        }
        else
        {
            SetAlpha(1.0f - t);
        }

        if (mElapsed >= FadeDelay + FadeTime + Linger)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// The colours and scale are taken when the fade starts, so changes made during the delay are
    /// kept.
    /// </summary>
    protected void BeginFade()
    {
        mFading = true;
        mStartScale = transform.localScale;
        mRenderers = gameObject.GetComponentsInChildren<Renderer>();
        mStartColors = new Color[mRenderers.Length];
        for (int i = 0; i < mRenderers.Length; i++)
        {
            mStartColors[i] = GetColor(mRenderers[i]);
        }
    }

    protected void SetAlpha(float alpha)
    {
        for (int i = 0; i < mRenderers.Length; i++)
        {
            if (mRenderers[i] == null)
            {
                continue;
            }

            Color c = mStartColors[i];
            Color faded = new Color(c.r, c.g, c.b, c.a * alpha);
            SpriteRenderer spriteRenderer = mRenderers[i] as SpriteRenderer;
            if (spriteRenderer != null)
            {
                spriteRenderer.color = faded;
            }
            else
            {
                mRenderers[i].material.color = faded;
            }
        }
    }

    protected static Color GetColor(Renderer renderer)
    {
        SpriteRenderer spriteRenderer = renderer as SpriteRenderer;
        if (spriteRenderer != null)
        {
            return spriteRenderer.color;
        }
        return renderer.material.color;
    }
}
