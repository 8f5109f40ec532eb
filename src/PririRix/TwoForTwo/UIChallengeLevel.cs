/*
 * Draws one challenge-level button. Init stores the owning UIChallenges, the id and four colors,
 * sets the label and resets the button to NotActive. SetState later recolors the front image with
 * those stored colors, and Click reports this button back to the owner.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace PririRix.TwoForTwo
{
    public class UIChallengeLevel : MonoBehaviour
    {
        [SerializeField]
        private int id;
        [SerializeField]
        private TextMeshProUGUI text;
        [SerializeField]
        private Image front;
        [SerializeField]
        private Image bg;
        [SerializeField]
        private Color32 frontColor;
        [SerializeField]
        private Color32 shadowColor;
        [SerializeField]
        private Color32 currentColor;
        [SerializeField]
        private Color32 notActiveColor;

        [SerializeField]
        private UIChallenges uiChallenges;

        public UIChallenges.UIChallengeState UiChallengeState { get; private set; }
        public int Id { get => id; }

        public void Init(UIChallenges uiChallenges, int id, Color32 frontColor, Color32 shadowColor, Color32 currentColor, Color32 notActiveColor)
        {
            this.uiChallenges = uiChallenges;
            this.id = id;
            this.frontColor = frontColor;
            this.shadowColor = shadowColor;
            this.currentColor = currentColor;
            this.notActiveColor = notActiveColor;

            // The label is id modulo 15 plus one, so numbering restarts every 15 levels; for id
            // 17, 17/15*15 is 15 and the text reads 3.
            text.SetText((id + 1 - (id / 15 * 15)).ToString());

            SetState(UIChallenges.UIChallengeState.NotActive);
        }

        public void SetState(UIChallenges.UIChallengeState uiChallengeState)
        {
            this.UiChallengeState = uiChallengeState;
            // The background takes the shadow color in every state; only the front image varies.
            bg.color = shadowColor;

            switch (uiChallengeState)
            {
                case UIChallenges.UIChallengeState.Active:
                    front.color = frontColor;

                    front.rectTransform.sizeDelta = new Vector2(100, 100);
                    break;
                case UIChallenges.UIChallengeState.NotActive:
                    front.color = notActiveColor;
                    front.rectTransform.sizeDelta = new Vector2(100, 100);
                    break;
                case UIChallenges.UIChallengeState.Current:
                    front.color = currentColor;
                    // Only Current shortens the front to 95 high; the other two states reset it to
                    // 100 by 100.
                    front.rectTransform.sizeDelta = new Vector2(100, 95);
                    break;
            }
        }

        public void Click()
        {
            // Passes this button to the UIChallenges reference, which Init sets or the inspector
            // supplies.
            uiChallenges.OnSelectLevel(this);
        }
    }

}
