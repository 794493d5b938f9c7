/*
 * Makes the object breathe by scaling it up by `1 + scaleAmp.x` on every axis over half a period,
 * then back to its starting scale. For example, a scale of 1 with an amp of 0.02 reaches 1.02
 * after 1.5 s and returns at 3 s. The whole sequence repeats only when the loop field is -1.
 */
using UnityEngine;
using DG.Tweening;

public class SmoothBreathing : MonoBehaviour
{
    public Vector3 scaleAmp = new Vector3(0.02f,0.02f, 0);
    public float period = 3f;
    public int loopWhenValueEqualsNegativeOne = -1;
    private Sequence breathSequence;

    void Start()
    {
        breathSequence = DOTween.Sequence()
            .Append(transform.DOScale(transform.localScale * (1 + scaleAmp.x), period / 2).SetEase(Ease.InOutSine));

        // Any other value breathes once.
        if (loopWhenValueEqualsNegativeOne == -1)
        {
            breathSequence.SetLoops(-1);
        }

        breathSequence.Append(transform.DOScale(transform.localScale, period / 2).SetEase(Ease.InOutSine));
    }

    void OnDestroy()
    {
        breathSequence.Kill();
    }
}
