/*
 * Makes a UI button into a numbered puzzle piece: each click hands this GameObject to the scene's
 * SequenceEqualJigSaw and plays a click sound. The jigsaw calls ChangeColor and ResetColor to show
 * selection.
 */
using UnityEngine;
using UnityEngine.UI;

public class PuzzlePieceButton : MonoBehaviour
{
    public int initialNumber;

    private Button button;
    private Image image;
    private Color originalColor;
    public Color selectedColor = Color.yellow; //选中颜色

    void Start()
    {
        button = GetComponent<Button>();
        image = GetComponent<Image>();
        if(image != null)
        {
            // Captured once in Start, so ResetColor returns the Image to the color it had then.
            originalColor = image.color;
        }

        if (button != null)
        {
            button.onClick.AddListener(OnButtonClick);
        }
    }

    void OnButtonClick()
    {
        FindObjectOfType<SequenceEqualJigSaw>().OnPieceClick(gameObject);
        SoundManager.instance.PlaySound("Music/SE/sound_Click", 1f);
    }

    public void ChangeColor()
    {
        if (image != null)
        {
            image.color = selectedColor;
        }
    }

    public void ResetColor()
    {
        if (image != null)
        {
            image.color = originalColor;
        }
    }
}
