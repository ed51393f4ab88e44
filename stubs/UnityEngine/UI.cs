// Stands in for the Unity engine (UnityEngine), which is not rebuilt here: the few Unity UI and event-system
// types the game names. Nothing is drawn: they keep their text and colour.

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Base of the Unity UI components.
    /// </summary>
    public class UIBehaviour : MonoBehaviour
    {
    }

    /// <summary>
    /// Routes input to Unity UI (the game uses its own touch handling, so this one routes nothing).
    /// </summary>
    public class EventSystem : UIBehaviour
    {
    }
}

namespace UnityEngine.UI
{
    /// <summary>
    /// Something Unity UI draws.
    /// </summary>
    public abstract class Graphic : UnityEngine.EventSystems.UIBehaviour
    {
        private Color mColor = Color.white;

        public virtual Color color
        {
            get { return mColor; }
            set { mColor = value; }
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    /// <summary>
    /// A Unity UI label.
    /// </summary>
    public class Text : MaskableGraphic
    {
        private string mText = string.Empty;

        public virtual string text
        {
            get { return mText; }
            set { mText = value ?? string.Empty; }
        }

        public Font font { get; set; }
    }
}
