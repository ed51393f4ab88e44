/*
 * Shows a loading screen and runs one-time app startup. Awake reveals the canvas and starts a
 * coroutine that copies FApp.InitPercentage into the text and bar. Start lets only an instance
 * that sees FApp.NeedsBootstrap continue: it clears the flag and runs Bootstrap. Bootstrap waits
 * for FApp.Init and an initialized HUD, pushes the main menu page, calls FApp.BootstrapComplete,
 * then deactivates its GameObject and destroys itself. Any later instance destroys its own
 * component.
 */
using System.Collections;
using System.Collections.Generic;
using BXPCoreUtil;
using UnityEngine;
using UnityEngine.UI;

public class FBootstrap : MonoBehaviour
{
    public enum StartModes
    {
        None,
        Game
    }

    public Canvas LoadingCanvas;
    public Text PercentInitializedText;
    public RectTransform ProgressBar;

    public List<GameObject> PreloadPrefabs = new List<GameObject>();

    public StartModes StartMode;

    protected float mMaxWidth;

    private void Awake()
    {
        if (LoadingCanvas != null && FApp.NeedsBootstrap)
        {
            if (LoadingCanvas.gameObject != null)
            {
                LoadingCanvas.gameObject.SetActive(true);
            }
            LoadingCanvas.enabled = true;
        }

        if (PercentInitializedText != null)
        {
            PercentInitializedText.text = string.Empty;
            PercentInitializedText.enabled = true;
        }

        // stash off the original width of the bar, so when there is % complete, 
        // we can adjust it from this value
        if (ProgressBar != null)
        {
            mMaxWidth = ProgressBar.sizeDelta.x;
            SetProgressBarFill(0.0f);
        }

        StartCoroutine(UpdateLoadingScreen());
    }

    /// <summary>
    /// Sets the width to fill times the original width and moves the bar left by half the lost
    /// width, which keeps the left edge fixed for a centered pivot. With width 200 and fill 0.25,
    /// width becomes 50 and x becomes -75.
    /// </summary>
    protected void SetProgressBarFill(float fill)
    {
        ProgressBar.sizeDelta = new Vector2(mMaxWidth * fill, ProgressBar.sizeDelta.y);
        ProgressBar.localPosition = new Vector2((ProgressBar.sizeDelta.x - mMaxWidth) / 2.0f, 0.0f);
    }

    private IEnumerator UpdateLoadingScreen()
    {
        // Starting at -1 forces the first pass to draw. After that, only a changed percentage
        // redraws, shown as its floor, so 42.7 reads 42%.
        float previousInitPercentage = -1;

        while (true)
        {
            float currentInitPercentage = FApp.InitPercentage;

            if (previousInitPercentage != currentInitPercentage)
            {
                previousInitPercentage = currentInitPercentage;

                if (PercentInitializedText != null)
                {
                    string format = string.Format("{0}%", Mathf.FloorToInt(currentInitPercentage));
                    PercentInitializedText.text = format;
                }

                if (ProgressBar != null)
                {
                    SetProgressBarFill(currentInitPercentage / 100.0f);
                }
            }

            yield return null;
        }
    }

    private void Start()
    {
        if (FApp.NeedsBootstrap)
        {
            FApp.NeedsBootstrap = false;
            StartCoroutine(Bootstrap());
        }
        else
        {
            Object.DestroyObject(this);
        }
    }

    private IEnumerator Bootstrap()
    {
        yield return StartCoroutine(FApp.Init());

        while (FApp.HUD == null || FApp.HUD.Initialized == false)
        {
            yield return null;
        }

        string bootLevel = string.Empty;
        if ( !string.IsNullOrEmpty( bootLevel ) )
        {
            bool loadComplete = false;

            FApp.HUD.LoadLevel(bootLevel, delegate { loadComplete = true; }, delegate { loadComplete = true; }, false);

            while (loadComplete == false)
            {
                yield return null;
            }
        }
        else
        {
            FApp.HUD.PushPage(FApp.HUD.PageLegendMainMenu, true, false);
        }

        FApp.BootstrapComplete();

        // Deactivating the GameObject also stops the UpdateLoadingScreen coroutine, which
        // otherwise never ends.
        gameObject.SetActive(false);
        Object.DestroyObject(this);
    }
}
