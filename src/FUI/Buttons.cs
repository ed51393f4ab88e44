using System;
using UnityEngine;

namespace FUI {
    /// <summary>
    /// Collection of predefined, Styled Buttons.
    /// </summary>
    static class Buttons {
        // -----------------------------------------------------------------------
        // Properties
        // -----------------------------------------------------------------------
        /// <summary>
        /// Gets the size of the HUD square button.
        /// </summary>
        /// <value>The size of the HUD square button.</value>
        public static Vector2 HUDSquareButtonSize {
            // 72 by 72.
            get { return new Vector2(cHUDSquareButtonSize, cHUDSquareButtonSize); }
        }

        /// <summary>
        /// Gets the HUD square button offset.
        /// </summary>
        /// <value>The HUD square button offset.</value>
        public static Vector2 HUDSquareButtonOffset {
            // (16, 16).
            get { return new Vector2(cHUDSquareButtonOffset, cHUDSquareButtonOffset); }
        }

        /// <summary>
        /// Gets the back button offset.
        /// </summary>
        /// <value>The back button offset.</value>
        public static Vector2 BackButtonOffset {
            // The y component is negated, giving (32, -32).
            get { return new Vector2(cBackButtonOffset, -cBackButtonOffset); }
        }

        /// <summary>
        /// Gets the size of the back button.
        /// </summary>
        /// <value>The size of the back button.</value>
        public static Vector2 BackButtonSize {
            get { return new Vector2(cBackButtonSize, cBackButtonSize); }
        }

        /// <summary>
        /// Gets the button foreground color.
        /// </summary>
        /// <value>The button foreground color.</value>
        public static Color ButtonForegroundColor {
            get { return cButtonForegroundColor; }
        }

        /// <summary>
        /// Gets the button font.
        /// </summary>
        /// <value>The button font.</value>
        public static String ButtonFont {
            get { return cButtonFont; }
        }

        /// <summary>
        /// Gets the size of the button point.
        /// </summary>
        /// <value>The size of the button point.</value>
        public static float ButtonPointSize {
            get { return cButtonPointSize; }
        }

        /// <summary>
        /// Gets the button background texture.
        /// </summary>
        /// <value>The button background texture.</value>
        public static String ButtonBackgroundTexture {
            get { return cButtonBackgroundTexture; }
        }

        /// <summary>
        /// Gets the button background texture highlight.
        /// </summary>
        /// <value>The button background texture highlight.</value>
        public static String ButtonBackgroundTextureHighlight {
            get { return cButtonBackgroundTextureHighlight; }
        }

        // -----------------------------------------------------------------------

        // -----------------------------------------------------------------------
        // Static
        // -----------------------------------------------------------------------
        /// <summary>
        /// Standards the button.
        /// </summary>
        /// <returns>A standard sized, colored, and positioned FUIButton.</returns>
        /// <param name="stringId">String identifier.</param>
        /// <param name="onRelease">On release.</param>
        public static FUIButton AllocateStandardButton(String stringId,
                                                       Action<FUIButton, FTouch> onRelease) {
            // Gives a button with no tab, escape or enter handlers that does not take focus.
            return AllocateStandardButton(stringId,
                                          onRelease,
                                          null,
                                          null,
                                          null,
                                          false);
        }

        /// <summary>
        /// Standards the button.
        /// </summary>
        /// <returns>A standard sized, colored, and positioned FUIButton.</returns>
        /// <param name="stringId">String identifier.</param>
        /// <param name="onRelease">On release.</param>
        /// <param name="onTab">On tab.</param>
        /// <param name="onEscape">On escape.</param>
        /// <param name="onEnter">On enter.</param>
        /// <param name="wantsFocus">If set to <c>true</c> wants focus.</param>
        public static FUIButton AllocateStandardButton(String stringId,
                                                       Action<FUIButton, FTouch> onRelease,
                                                       Action<FNode, String, bool> onTab,
                                                       Action<FNode, String> onEscape,
                                                       Action<FNode, String> onEnter,
                                                       bool wantsFocus = false) {
            // The node name is "Button_" plus the id. AllocateStandardButton2 uses "Button."
            // instead, so the two give different names for the same id.
            FUIButton button = new FUIButton("Button_" + stringId);

            button.SetBackground(cButtonBackgroundTexture);
            // Focus and non-focus sprites use the same texture constant values, so gaining focus
            // shows no visible change until cButtonBackgroundTextureHighlight differs.
            button.FocusBackgroundSprite = cButtonBackgroundTextureHighlight;
            button.NonFocusBackgroundSprite = cButtonBackgroundTexture;
            button.SetForegroundColor(cButtonForegroundColor);

            // Whatever the assert does, the check below keeps a null onRelease from being
            // registered.
            FAssert.That(onRelease != null, "AllocateStandardButton() called with null onRelease parameter!  Button will have no action!");

            if (onRelease != null) {
                button.AddHandleRelease(onRelease);
            }

            if (onTab != null) {
                button.AddHandleTab(onTab);
            }

            if (onEscape != null) {
                button.AddHandleEscape(onEscape);
            }

            if (onEnter != null) {
                button.AddHandleEnter(onEnter);
            }

            button.WantsFocus = wantsFocus;

            // A missing or empty localised string falls back to the raw id, so the label is never
            // blank.
            String buttonText = FLoc.GetString(stringId, true);
            String buttonLabel = String.IsNullOrEmpty(buttonText) ? stringId : buttonText;
            button.SetText(buttonLabel, cButtonFont, cButtonPointSize, 14.0f);

            return button;
        }
        public static FUIButton AllocateStandardButton2(String stringId,
                                               Action<FUIButton, FTouch> onRelease) {
            return AllocateStandardButton2(stringId,
                                          onRelease,
                                          null,
                                          null,
                                          null,
                                          false);
        }
        /// <summary>
        /// Same as AllocateStandardButton except for the node name, empty focus sprite names, the
        /// font constants and reading the colour live. It has no assert on a null onRelease.
        /// </summary>
        public static FUIButton AllocateStandardButton2(String stringId,
                                                       Action<FUIButton, FTouch> onRelease,
                                                       Action<FNode, String, bool> onTab,
                                                       Action<FNode, String> onEscape,
                                                       Action<FNode, String> onEnter,
                                                       bool wantsFocus) {
            FUIButton button = new FUIButton("Button." + stringId);
            button.SetBackground(cButtonBackgroundTexture);
            // The focus and non-focus sprites are set to empty strings rather than the box
            // texture.
            button.FocusBackgroundSprite = "";
            button.NonFocusBackgroundSprite = "";
            // This reads Colors.UITitle on each call. cButtonForegroundColor is a copy taken once
            // when the type is initialised, so later changes to "UITitle" reach only this
            // overload.
            button.SetForegroundColor(Colors.UITitle);

            if (onRelease != null) {
                button.AddHandleRelease(onRelease);
            }

            if (onTab != null) {
                button.AddHandleTab(onTab);
            }

            if (onEscape != null) {
                button.AddHandleEscape(onEscape);
            }

            if (onEnter != null) {
                button.AddHandleEnter(onEnter);
            }

            button.WantsFocus = wantsFocus;

            String buttonText = FLoc.GetString(stringId, true);
            String buttonLabel = String.IsNullOrEmpty(buttonText) ? stringId : buttonText;
            // The pack font constants hold the same values as the standard ones, so the text
            // currently looks identical.
            button.SetText(buttonLabel, cBuyPackButtonFont, cBuyPackButtonPointSize, 14.0f);

            return button;
        }

        /// <summary>
        /// Allocates a standard on/off toggle button.
        /// </summary>
        /// <returns>The toggle button.</returns>
        /// <param name="stringId">String identifier.</param>
        /// <param name="initialValue">Initial value.</param>
        /// <param name="textPointSize">Text point size.</param>
        /// <param name="textOffset">Text offset.</param>
        /// <param name="handler">Handler.</param>
        public static FUIToggleButton AllocateToggleButton(String stringId,
                                                           bool initialValue,
                                                           float textPointSize,
                                                           float textOffset,
                                                           Action<FUIButton, FTouch> handler) {

            // The button starts checked or unchecked from initialValue. Point size and text offset
            // are chosen by the caller instead of the standard constants.
            FUIToggleButton button = new FUIToggleButton("Button_" + stringId);

            // Set assets.
            const String cOnAsset = "ButtonOn.png";
            const String cOffAsset = "ButtonOff.png";
            // The foreground is the checked image. The unchecked image is set separately.
            button.SetForeground(cOnAsset);
            button.SetForegroundUnchecked(cOffAsset);

            // Add to handler.
            button.AddHandleRelease(handler);

            // Set text.
            String buttonText = FLoc.GetString(stringId, false);
            String buttonLabel = String.IsNullOrEmpty(buttonText) ? stringId : buttonText;
            button.SetText(buttonLabel, cButtonFont, textPointSize, true, textOffset);

            // The initial state is applied after both foreground images and the text have been
            // set.
            button.Checked = initialValue;

            return button;
        }

        /// <summary>
        /// Layouts the button and stack.
        /// </summary>
        /// <param name="button">Button.</param>
        /// <param name="addToStack">Add to stack.</param>
        public static void LayoutAndStackButton(FUIButton button, FNodeStack addToStack) {
            FAssert.That(button != null, "LayoutButtonAndStack called with null button!");
            FAssert.That(addToStack != null, "LayoutButtonAndStack called with null addToStack!");

            // Every stacked button takes the shared FPageShell.cStackButtonSize with no offset,
            // whatever size it had before.
            addToStack.StackChild(button, FPageShell.cStackButtonSize, Vector2.zero);
        }
        // -----------------------------------------------------------------------

        // -----------------------------------------------------------------------
        // Fields
        // -----------------------------------------------------------------------
        static readonly Color cButtonForegroundColor = Colors.UITitle;
        const float cHUDSquareButtonSize = 72.0f;
        const float cBackButtonOffset = 32.0f;
        const float cHUDSquareButtonOffset = 16.0f;
        const String cButtonFont = "DefaultStyle";
        const float cButtonPointSize = 48;
        const float cBackButtonSize = 72.0f;
        const String cButtonBackgroundTexture = "UIBox001.png";
        /// <summary>
        /// This is the same file as the normal background, so the highlight shows no change.
        /// </summary>
        const String cButtonBackgroundTextureHighlight = "UIBox001.png";
        const String cBuyPackButtonFont = "DefaultStyle";
        const float cBuyPackButtonPointSize = 48;
        // -----------------------------------------------------------------------
    }
}
