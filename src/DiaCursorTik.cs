/*
 * Raises the object by `jumpHeight` once. From that top position it then bobs down and back up
 * `jumpCount` times, where -1 means forever.
 */
using UnityEngine;
using DG.Tweening;

public class DiaCursorTik : MonoBehaviour
{
    public float jumpHeight = 1f;
    public float jumpDuration = 1f;
    public int jumpCount = -1;

    void Start()
    {
        Jump();
    }

    void Jump()
    {
        transform.DOMoveY(transform.position.y + jumpHeight, jumpDuration).OnComplete(OnJumpComplete);
    }

    void OnJumpComplete()
    {
        // The position read here is the top of the first rise, so the yoyo swings between the top
        // and the start height.
        transform.DOMoveY(transform.position.y - jumpHeight, jumpDuration).SetLoops(jumpCount, LoopType.Yoyo);
    }
}
