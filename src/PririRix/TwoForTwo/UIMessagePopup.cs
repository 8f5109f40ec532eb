/*
 * Configures a reusable message popup. Each SetValues call sets the text and button colours,
 * replaces every click listener, and shows either the single yes button or the yes/no pair. The
 * two overloads differ only in where the colours come from: the first restores the serialized
 * defaults, and the second takes them from the caller. Because listeners are cleared on every
 * call, callbacks from an earlier message never fire for a later one.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

namespace PririRix.TwoForTwo
{
    public class UIMessagePopup : UIPopup
    {
        [SerializeField] private Text messageLabel;

        [SerializeField] private Button yesButton;
        [SerializeField] private Button noButton;
        [SerializeField] private Button oneYesButton;

        [SerializeField] private Color32 defaultColorYes;
        [SerializeField] private Color32 defaultColorNo;

        public enum MessageType
        {
            OneBtn,
            TwoBtn
        }

        /// <summary>
        /// A null action leaves its button with no listener, so clicking it does nothing here. The
        /// yes action is bound to both yes buttons, so it works whichever layout the type selects.
        /// With OneBtn the no action is still bound, but its button is hidden.
        /// </summary>
        public void SetValues(MessageType type, string message, System.Action clickYesAction = null, System.Action clickNoAction = null)
        {
            messageLabel.text = message;
            // The colours are reset on every call, so colours passed to the other overload do not
            // carry over into a later default message.
            yesButton.image.color = defaultColorYes;
            noButton.image.color = defaultColorNo;

            yesButton.onClick.RemoveAllListeners();
            if (clickYesAction != null)
                yesButton.onClick.AddListener(delegate { clickYesAction(); });


            oneYesButton.onClick.RemoveAllListeners();
            if (clickYesAction != null)
                oneYesButton.onClick.AddListener(delegate { clickYesAction(); });


            noButton.onClick.RemoveAllListeners();
            if (clickNoAction != null)
                noButton.onClick.AddListener(delegate { clickNoAction(); });

            switch (type)
            {
                case MessageType.OneBtn:
                    yesButton.gameObject.SetActive(false);
                    noButton.gameObject.SetActive(false);
                    oneYesButton.gameObject.SetActive(true);
                    break;
                case MessageType.TwoBtn:
                    yesButton.gameObject.SetActive(true);
                    noButton.gameObject.SetActive(true);
                    oneYesButton.gameObject.SetActive(false);
                    break;
                // An out-of-range value cast to MessageType lands here and leaves the buttons'
                // active states as the previous call left them.
                default:
                    break;
            }
        }

        /// <summary>
        /// Same steps as the first overload, but the yes and no colours come from the caller.
        /// Neither overload changes the colour of the single yes button.
        /// </summary>
        public void SetValues(MessageType type, string message, Color32 colorYes, Color32 colorNo, System.Action clickYesAction = null, System.Action clickNoAction = null)
        {
            messageLabel.text = message;
            yesButton.image.color = colorYes;
            noButton.image.color = colorNo;

            yesButton.onClick.RemoveAllListeners();
            if (clickYesAction != null)
                yesButton.onClick.AddListener(delegate { clickYesAction(); });


            oneYesButton.onClick.RemoveAllListeners();
            if (clickYesAction != null)
                oneYesButton.onClick.AddListener(delegate { clickYesAction(); });


            noButton.onClick.RemoveAllListeners();
            if (clickNoAction != null)
                noButton.onClick.AddListener(delegate { clickNoAction(); });

            switch (type)
            {
                case MessageType.OneBtn:
                    yesButton.gameObject.SetActive(false);
                    noButton.gameObject.SetActive(false);
                    oneYesButton.gameObject.SetActive(true);
                    break;
                case MessageType.TwoBtn:
                    yesButton.gameObject.SetActive(true);
                    noButton.gameObject.SetActive(true);
                    oneYesButton.gameObject.SetActive(false);
                    break;
                default:
                    break;
            }
        }
    }
}
