// Stand-in for UnityEngine.UI (Unity UI): Graphic, Image and Text keeping their state, with a plain text size estimate, written from the game's callers.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        private Color _color = Color.white;

        public virtual Color color { get { return _color; } set { _color = value; } }
        public virtual Material material { get; set; }
        public bool raycastTarget { get; set; } = true;
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }

        // The rect takes the sprite's pixel size.
        public void SetNativeSize()
        {
            RectTransform rt = transform as RectTransform;
            if (sprite == null || rt == null)
            {
                return;
            }
            rt.anchorMax = rt.anchorMin;
            // Unity divides the sprite's rect by the image's pixelsPerUnit here and marks the
            // graphic dirty; this stub takes the raw pixel size, so the two agree only at one
            // pixel per unit.
            rt.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
        }
    }

    public class Text : MaskableGraphic
    {
        private string _text = string.Empty;

        public virtual string text { get { return _text; } set { _text = value ?? string.Empty; } }
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public HorizontalWrapMode horizontalOverflow { get; set; } = HorizontalWrapMode.Wrap;

        // Estimate: half the font size per character, 1.2 x the font size per line.
        private float CharWidth { get { return fontSize * 0.5f; } }

        /// <summary>
        /// Unity measures this with the font's glyph metrics; this stub never reads font, so any
        /// font gives the same width.
        /// </summary>
        public float preferredWidth
        {
            get
            {
                int longest = 0;
                foreach (string line in _text.Split('\n'))
                {
                    longest = Mathf.Max(longest, line.Length);
                }
                return longest * CharWidth;
            }
        }

        public float preferredHeight
        {
            get
            {
                RectTransform rt = transform as RectTransform;
                int maxChars = int.MaxValue;
                if (horizontalOverflow == HorizontalWrapMode.Wrap && rt != null && rt.rect.width > 0f && CharWidth > 0f)
                {
                    maxChars = Mathf.Max(1, (int)(rt.rect.width / CharWidth));
                }
                int lines = 0;
                foreach (string line in _text.Split('\n'))
                {
                    lines += WrappedLines(line, maxChars);
                }
                return lines * fontSize * 1.2f;
            }
        }

        // Greedy word wrap; a word longer than a line is cut.
        private static int WrappedLines(string line, int maxChars)
        {
            int lines = 1;
            int used = 0;
            foreach (string word in line.Split(' '))
            {
                int need = used == 0 ? word.Length : used + 1 + word.Length;
                if (need <= maxChars)
                {
                    used = need;
                    continue;
                }
                if (used > 0)
                {
                    lines++;
                }
                lines += (word.Length - 1) / maxChars;
                used = word.Length - (word.Length - 1) / maxChars * maxChars;
            }
            return lines;
        }
    }
}
