/*
 * Pulses its object between its starting scale and a target scale while enabled, using a DOTween
 * sequence built once in Awake.
 */
using DG.Tweening;
using UnityEngine;

namespace PririRix.UI 
{
    public class UIAnimScale : MonoBehaviour
	{
		private Sequence sq;

		[SerializeField]
		private float delay = 0.3f;
		[SerializeField]
		private Vector3 scale = new Vector3(1.05f, 1.05f, 1.05f);
		[SerializeField]
		private bool isRepeat = true;
		[SerializeField]
		private Ease ease = Ease.Linear;

		private void Awake()
		{
			sq = DOTween.Sequence();
			sq.Insert(0f, transform.DOScale(scale, delay).SetEase(ease));

			// Yoyo plays each loop back toward the starting scale, so the object grows and
			// shrinks; pausing below leaves the start to OnEnable.
			if (isRepeat)
				sq.SetLoops(-1, LoopType.Yoyo);

			sq.Pause();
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
