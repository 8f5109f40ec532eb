/*
 * Turns its GameObject off once disableAfter seconds of scaled frame time have passed since it was
 * last enabled.
 */
using UnityEngine;

namespace PririRix.TwoForTwo
{
    public class DisableAfterTime : MonoBehaviour
    {
        float currDisableTime;
        public float disableAfter = 1;

        private void OnEnable()
        {
            // Restarts the countdown on each enable, so a reactivated object waits the full delay
            // again.
            currDisableTime = disableAfter;
        }

        // Update is called once per frame
        void Update()
        {
            currDisableTime -= Time.deltaTime;
            if (currDisableTime <= 0)
            {
                gameObject.SetActive(false);
            }
        }
    }
}
