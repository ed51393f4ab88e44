using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows average FPS over each interval plus memory in MB when available, coloured by threshold.
/// </summary>
public class HUDFPS : MonoBehaviour
{
    private float accum = 0;
    // FPS accumulated over the interval
    private int frames = 0;
    // Frames drawn over the interval
    private float timeleft; // Left time for current interval

    public float updateInterval = 0.5f;
    Text mText;

    // Use this for initialization
    void Start()
    {
        mText = GetComponent<Text>();
        if (mText == null)
        {
            Debug.Log("UtilityFramesPerSecond needs a Text component!");
            enabled = false;
            return;
        }
        timeleft = updateInterval;
        // Starts hidden; something must enable it to show the readout.
        enabled = false;
    }

    /// <summary>
    /// Running totals since the last ResetTotal, kept separately from the per-interval sums.
    /// </summary>
    float accum2 = 0;
    int frames2 = 0;

    public void ResetTotal()
    {
        accum2 = 0;
        frames2 = 0;
    }

    public void DebugLog()
    {
    }

    void OnEnable()
    {
        ResetTotal();
    }

    void OnDisable()
    {
        // Clears the readout so a disabled counter leaves no stale number on screen.
        mText.text = string.Empty;
    }
    // Update is called once per frame
    void Update()
    {
        timeleft -= Time.deltaTime;
        // Scaled by timeScale, so slow motion lowers the reported rate.
        float value = Time.timeScale / Time.deltaTime;
        accum += value;
        accum2 += value;
        ++frames;
        ++frames2;

        // Interval ended - update GUI text and start new interval
        if (timeleft <= 0.0)
        {
            // display two fractional digits (f2 format)
            float fps = accum / frames;
            // Bytes to megabytes; a non-positive result hides the memory part.
            float usage = FMemDebug.GetMemUsage() / 1048576.0f;
            string memUsageStr = usage > 0? string.Format("{0:F2} ({1:F1}MB)", fps, usage) : string.Format("{0:F2}", fps);

            mText.text = memUsageStr;
            if (fps < 10) mText.color = Color.red;
            else
            if (fps < 30) mText.color = Color.yellow;
            else mText.color = Color.green;

            timeleft = updateInterval;
            accum = 0.0f;
            frames = 0;
        }
    }
}
