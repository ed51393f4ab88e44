using UnityEngine;

namespace HOG
{
    /// <summary>
    /// A graph of the recent frame times, shown on the debug page: it keeps the last
    /// cSampleCount frame times, one a frame while it is on stage.
    /// </summary>
    public class FFPSGraph : FNode
    {
        public const int cSampleCount = 120;

        protected CircularBuffer<float> mFrameTimes = new CircularBuffer<float>(cSampleCount, true);

        public FFPSGraph() : base("FPSGraph")
        {
        }

        /// <summary>
        /// Adds the graph to the debug page, once.
        /// </summary>
        public static void PageDebugInit(FUIPage page)
        {
            for (int i = 0; i < page.GetChildCount(); i++)
            {
                if (page.GetChildAt(i) is FFPSGraph)
                {
                    return;
                }
            }
            new FFPSGraph().SetParent(page);
        }

        protected override void HandleUpdate()
        {
            base.HandleUpdate();
            mFrameTimes.Add(Time.deltaTime);
        }
    }
}
