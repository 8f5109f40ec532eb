// Stand-in for TextMeshPro's texts: they keep text and colour; layout numbers are plain estimates (half a font size per character).
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public struct TMP_CharacterInfo
    {
        public Vector3 bottomRight;
    }

    public class TMP_TextInfo
    {
        public TMP_CharacterInfo[] characterInfo;
    }

    public abstract class TMP_Text : Graphic
    {
        // Half the default font size (36), which no text here changes.
        private const float CharWidth = 18f;

        public string text { get; set; } = "";

        public void SetText(string text) => this.text = text;

        // Characters are laid out left to right from the object's origin, each half a font size wide.
        public TMP_TextInfo GetTextInfo(string text)
        {
            text = text ?? "";
            TMP_TextInfo info = new TMP_TextInfo { characterInfo = new TMP_CharacterInfo[text.Length] };
            for (int i = 0; i < text.Length; i++)
            {
                info.characterInfo[i].bottomRight = new Vector3((i + 1) * CharWidth, 0f, 0f);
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
