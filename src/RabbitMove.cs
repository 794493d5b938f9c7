/*
 * Clicking buttonA moves the heart onto the rabbit's world position over one second, then fades
 * both images out over one second each.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;

public class RabbitMove : MonoBehaviour
{
    public Button buttonA;
    public Image itemHeart;
    public Image itemRabbit;
    public Button door;

    // 完成事件
    public UnityEvent onComplete;
    void Start()
    {
        buttonA.onClick.AddListener(OnClickButtonA);
    }

    void OnClickButtonA()
    {
        itemHeart.transform.DOMove(itemRabbit.transform.position, 1f).OnComplete(() =>
        {
            FadeOut(itemHeart);
            FadeOut(itemRabbit);
        });
    }

    // 物品淡出
    void FadeOut(Image image)
    {
        // Each finished fade hides its image and activates the door, so the door is activated
        // twice, once per image.
        image.DOFade(0, 1f).OnComplete(() =>
        {
            image.gameObject.SetActive(false);
            door.gameObject.SetActive(true);

            // Both images fade together; the event fires once, with the rabbit's fade.
            if (image == itemRabbit) onComplete?.Invoke();
        });
    }

    void OnDestroy()
    {
        buttonA.onClick.RemoveListener(OnClickButtonA);
    }
}
