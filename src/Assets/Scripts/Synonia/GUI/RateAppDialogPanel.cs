/*
 * Handles the three buttons of a rate-app dialog, each storing a different integer under the Vote
 * PlayerPrefs key and saving at once. The store-page button stores 2, the mailto link 1 and
 * refusal 3.
 */
using Assets.Scripts.Synonia.Data;
using UnityEngine;

namespace Assets.Scripts.Synonia.GUI
{
    public class RateAppDialogPanel : MonoBehaviour
    {
        private const string Vote = "Vote";

        [SerializeField]
        private string _email = "feedback@studio.example";

        private void Start()
        {
        }

        public void YesClick()
        {
            FindObjectOfType<SocialUrl>().OpenStoreUrl();
            PlayerPrefs.SetInt(Vote, 2);
            PlayerPrefs.Save();
        }

        public void SendFeedbackClick()
        {
            Application.OpenURL("mailto:" + _email);
            PlayerPrefs.SetInt(Vote, 1);
            PlayerPrefs.Save();
        }

        public void NoClick()
        {
            PlayerPrefs.SetInt(Vote, 3);
            PlayerPrefs.Save();
        }
    }
}
