/*
 * Counts down `countdownTime` seconds in a coroutine while a slider drains from 1 to 0. It raises
 * `onTwentyPercentLeft` once when the slider reaches 0.2, then raises `onFinished` and deactivates
 * its own GameObject. For example, with 5 seconds the twenty-percent event fires at about 4
 * seconds elapsed. `RestartCountdown` reactivates the object first, because a coroutine cannot
 * start on an inactive object.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.Events;

public class CountdownTimer : MonoBehaviour
{
    public float countdownTime = 5f;
    public Slider countdownSlider;

    public UnityEvent onFinished;
    public UnityEvent onTwentyPercentLeft;

    private float elapsedTime = 0f;
    private Coroutine countdownCoroutine;
    private bool twentyPercentEventTriggered = false;

    private void Start()
    {
        countdownSlider.value = 1f;
        elapsedTime = 0f;
    }

    public void StartCountdown()
    {
        // Stopping the old routine prevents two routines from advancing the same `elapsedTime`.
        if (countdownCoroutine != null)
        {
            StopCoroutine(countdownCoroutine);
        }
        elapsedTime = 0f;
        countdownSlider.value = 1f;
        twentyPercentEventTriggered = false;
        countdownCoroutine = StartCoroutine(CountdownRoutine());
    }

    private IEnumerator CountdownRoutine()
    {
        while (elapsedTime < countdownTime)
        {
            elapsedTime += Time.deltaTime;
            float sliderValue = 1f - (elapsedTime / countdownTime);
            countdownSlider.value = sliderValue;

            // 检查是否达到20%并触发事件
            if (!twentyPercentEventTriggered && sliderValue <= 0.2f)
            {
                onTwentyPercentLeft.Invoke();
                twentyPercentEventTriggered = true;
            }

            yield return null;
        }
        onFinished.Invoke();
        // Deactivation hides the timer until `RestartCountdown` is called again.
        gameObject.SetActive(false);
    }

    // 外部调用方法：重启整个流程
    public void RestartCountdown()
    {
        gameObject.SetActive(true);
        StartCountdown();
    }
}
