/*
 * Animates a loading-style label by appending zero to three copies of a character to a localized
 * string, moving one step each interval.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PririRix.TwoForTwo.UI
{
    [RequireComponent(typeof(Text))]
    public class TweenText : MonoBehaviour
    {
        private Text textLabel;

        private string defaultText;
        
        [SerializeField]
        private string key;
        [SerializeField]
        private string addingChar = ".";
        [SerializeField]
        private float interval = 1.0f;
        
        private int countAddingChars;

        // Use this for initialization
        void Start()
        {
            textLabel = GetComponent<Text>();
            defaultText = Lang.LangManager.Instance.Get(key);
            // Calls UpdateText by name at once and then every interval seconds, so renaming that
            // method stops the animation. The localized base text is read only once, here.
            InvokeRepeating("UpdateText", 0.0f, interval);
        }

        private void UpdateText()
        {
            switch (countAddingChars)
            {
                case 0:
                    textLabel.text = defaultText;
                    break;
                case 1:
                    textLabel.text = defaultText + addingChar;
                    break;
                case 2:
                    textLabel.text = defaultText + addingChar + addingChar;
                    break;
                case 3:
                    textLabel.text = defaultText + addingChar + addingChar + addingChar;
                    break;
            }
            
            // Wraps the counter after 3, giving the cycle base, base plus one, base plus two, base
            // plus three, then back to base.
            countAddingChars = countAddingChars == 3 ? 0 : countAddingChars + 1;
        }
    }
}
