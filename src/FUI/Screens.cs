using UnityEngine;

namespace FUI {
    /// <summary>
    /// Utility functions and properties for working with the screens.
    /// </summary>
    static class Screens {
        // -----------------------------------------------------------------------
        // Constants
        // -----------------------------------------------------------------------
        public const float cLetterboxHeight = 150.0f;
        // -----------------------------------------------------------------------

        // -----------------------------------------------------------------------
        // Properties
        // -----------------------------------------------------------------------
        /// <summary>
        /// Gets the size of the letterbox.
        /// </summary>
        /// <value>The size of the letterbox.</value>
        public static Vector2 LetterboxSize {
            // Full screen width by a fixed 150 units high, read from Futile.Screen on each access.
            get { return new Vector2(Futile.Screen.Width, cLetterboxHeight); }
        }

        /// <summary>
        /// Gets the still visible screen height from top to bottom letterbox.
        /// </summary>
        /// <value>The screen height minus letterboxes.</value>
        public static float ScreenHeightMinusLetterboxes {
            // Subtracts one letterbox at the top and one at the bottom. Example: a height of 768
            // gives 468. Heights under 300 give a negative result.
            get { return Futile.Screen.Height - cLetterboxHeight - cLetterboxHeight; }
        }
        // -----------------------------------------------------------------------
    }
}
