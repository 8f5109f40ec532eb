// Stand-in for TextMeshPro's texts: they keep text and colour; layout numbers are plain estimates (half a font size per character).
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public struct TMP_CharacterInfo
    {
        public char character;
        public Vector3 bottomLeft;
        public Vector3 bottomRight;
    }

    public class TMP_TextInfo
    {
        public TMP_CharacterInfo[] characterInfo;
        public int characterCount;
    }

    public abstract class TMP_Text : Graphic
    {
        public virtual string text { get; set; } = "";
        public float fontSize { get; set; } = 36f;

        public void SetText(string text) => this.text = text;

        public float preferredWidth => CharWidth * (text ?? "").Length;

        private float CharWidth => fontSize * 0.5f;

        // Characters are laid out left to right from the object's origin, each half a font size wide.
        public TMP_TextInfo GetTextInfo(string text)
        {
            text = text ?? "";
            TMP_TextInfo info = new TMP_TextInfo { characterCount = text.Length, characterInfo = new TMP_CharacterInfo[text.Length] };
            for (int i = 0; i < text.Length; i++)
            {
                info.characterInfo[i] = new TMP_CharacterInfo
                {
                    character = text[i],
                    bottomLeft = new Vector3(i * CharWidth, 0f, 0f),
                    bottomRight = new Vector3((i + 1) * CharWidth, 0f, 0f)
                };
            }
            return info;
        }
    }

    public class TextMeshPro : TMP_Text
    {
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
