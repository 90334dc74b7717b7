// Stand-in for Unity's UI (written for this project, not Unity's code): a Text holds its string and an Image
// its sprite; nothing is drawn. LayoutUtility measures a Text plainly (its characters times its font size for
// width, its lines for height), so that over-long text is told from text that fits.
using System;
using System.Linq;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft }
    public enum HorizontalWrapMode { Wrap, Overflow }
    public enum VerticalWrapMode { Truncate, Overflow }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }
}

namespace UnityEngine.UI
{
    public class Graphic : EventSystems.UIBehaviour
    {
        public Color color { get; set; } = Color.white;
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
    }
    public class Text : Graphic
    {
        public string text { get; set; } = "";
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public TextAnchor alignment { get; set; }
        public HorizontalWrapMode horizontalOverflow { get; set; }
        public VerticalWrapMode verticalOverflow { get; set; }
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
        public float fillAmount { get; set; } = 1f;
    }

    public class Selectable : EventSystems.UIBehaviour { public bool interactable { get; set; } = true; }
    public class Button : Selectable { }

    public class Mask : EventSystems.UIBehaviour { public bool showMaskGraphic { get; set; } = true; }

    public class LayoutElement : EventSystems.UIBehaviour
    {
        public float minWidth { get; set; } = -1f;
        public float minHeight { get; set; } = -1f;
        public float preferredWidth { get; set; } = -1f;
        public float preferredHeight { get; set; } = -1f;
    }

    // Sizes its RectTransform to the preferred size each frame, where its fit mode asks for it.
    public class ContentSizeFitter : EventSystems.UIBehaviour
    {
        public enum FitMode { Unconstrained, PreferredSize }
        public FitMode horizontalFit { get; set; }
        public FitMode verticalFit { get; set; }
        private void LateUpdate()
        {
            var rt = (RectTransform)transform;
            Vector2 size = rt.sizeDelta;
            if (horizontalFit == FitMode.PreferredSize) size.x = LayoutUtility.GetPreferredWidth(rt);
            if (verticalFit == FitMode.PreferredSize) size.y = LayoutUtility.GetPreferredHeight(rt);
            rt.sizeDelta = size;
        }
    }

    public static class LayoutUtility
    {
        // A Text: its longest line's characters times its font size; a LayoutElement's set preferred width wins.
        public static float GetPreferredWidth(RectTransform rect)
        {
            LayoutElement element = rect.GetComponent<LayoutElement>();
            if (element != null && element.enabled && element.preferredWidth >= 0f) return element.preferredWidth;
            Text text = rect.GetComponent<Text>();
            if (text == null) return 0f;
            return Lines(text.text).Max(l => l.Length) * (float)text.fontSize;
        }

        // A Text: its lines (wrapped to the box's width when it wraps) times its font size.
        public static float GetPreferredHeight(RectTransform rect)
        {
            LayoutElement element = rect.GetComponent<LayoutElement>();
            if (element != null && element.enabled && element.preferredHeight >= 0f) return element.preferredHeight;
            Text text = rect.GetComponent<Text>();
            if (text == null) return 0f;
            float width = rect.rect.width;
            int lines = 0;
            foreach (string line in Lines(text.text))
                lines += text.horizontalOverflow == HorizontalWrapMode.Wrap && width > 0f
                    ? Math.Max(1, (int)Math.Ceiling(line.Length * (float)text.fontSize / width))
                    : 1;
            return lines * (float)text.fontSize;
        }

        private static string[] Lines(string s) { return (s ?? "").Split('\n'); }
    }
}
