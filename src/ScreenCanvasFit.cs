/*
 * Chooses the CanvasScaler match mode once at start by comparing the screen's aspect ratio with
 * 1920:1080.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenCanvasFit : MonoBehaviour
{
    private void Start()
    {
        float DefaultScreenWidth = 1920;
        float DefaultScreenHeight = 1080;
        float fixedWidth = 0;
        float ScreenHeight = 0;

        float ScreenWidth = Screen.width;
        ScreenHeight = Screen.height;

        float DefaultScreenRatio = DefaultScreenWidth / DefaultScreenHeight;
        float ScreenRatio = ScreenWidth / ScreenHeight;

        // A narrower screen such as 1440×1080 (1.33 against 1.78) matches width (0), while equal
        // or wider screens match height (1); fixedWidth only serves as that flag.
        if (ScreenRatio < DefaultScreenRatio)
        {
            fixedWidth = DefaultScreenRatio / ScreenRatio;
        }

        CanvasScaler canvasScaler = this.transform.GetComponent<CanvasScaler>();
        if (fixedWidth == 0)
        {
            canvasScaler.matchWidthOrHeight = 1;
        }
        else
        {
            canvasScaler.matchWidthOrHeight = 0;
        }
    }
}
