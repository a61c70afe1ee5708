// Stand-in for UnityEngine.UI and UnityEngine.Events: Text, Image, Button (its onClick event),
// ScrollRect, kept as plain state for the host to read and press.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        List<UnityAction> _listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            _listeners.Add(call);
        }

        public void Invoke()
        {
            foreach (UnityAction call in _listeners.ToArray()) call();
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public Material material;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class TextGenerator
    {
        /// <summary>
        /// No text layout runs here, so this stays 0 unless it is set by hand. Unity computes it
        /// when best fit is on.
        /// </summary>
        public int fontSizeUsedForBestFit;
    }

    public class Text : Graphic
    {
        public string text = "";
        public TextAnchor alignment;
        public int fontSize = 14;
        public bool resizeTextForBestFit;
        public TextGenerator cachedTextGenerator = new TextGenerator();
    }

    public class Button : Behaviour
    {
        public class ButtonClickedEvent : Events.UnityEvent
        {
        }

        public bool interactable = true;
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class ScrollRect : Behaviour
    {
        public float horizontalNormalizedPosition;
    }
}
