/*
 * Spins its object by a set local rotation while it is enabled, using a DOTween sequence built
 * once in Awake that plays on enable and pauses on disable.
 */
using DG.Tweening;
using UnityEngine;

namespace PririRix.UI
{
    public class UIAnimRotate : MonoBehaviour
    {
        private Sequence sq;

        [SerializeField]
        private float delay = 0.3f;
        [SerializeField]
        private Vector3 rotate = new Vector3(0f, 0f, 90f);
        [SerializeField]
        private bool isRepeat = true;
        [SerializeField]
        private Ease ease = Ease.Linear;
        
        private void Awake()
        {
            sq = DOTween.Sequence();
            // FastBeyond360 lets a rotation of 360 degrees or more turn fully instead of taking
            // the shortest path; with isRepeat the turn restarts forever.
            sq.Insert(0f, transform.DOLocalRotate(rotate, delay, RotateMode.FastBeyond360).SetEase(ease));
            if (isRepeat) sq.SetLoops(-1, LoopType.Restart);
        }
        
        private void OnEnable()
        {
            sq.Play();
        }
        private void OnDisable()
        {
            sq.Pause();
        }
    }
}
