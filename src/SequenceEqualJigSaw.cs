/*
 * Runs a swap puzzle over UI pieces. Awake collects every tagged piece that has a
 * PuzzlePieceButton, and two clicks pick a pair that trade screen positions and numbers. After
 * each swap, each collected piece's number is compared with correctOrder at the same index, and
 * onfinish fires when all of them match.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;

public class SequenceEqualJigSaw : MonoBehaviour
{
    /// <summary>
    /// Awake appends each found piece to both lists at the same index.
    /// </summary>
    public List<Transform> piecesTransforms = new List<Transform>();
    public List<PuzzlePieceButton> piecesButtons = new List<PuzzlePieceButton>();
    public int[] correctOrder;
    private GameObject selectedPiece1 = null;
    private GameObject selectedPiece2 = null;
    public UnityEvent onfinish;
    void Awake()
    {
        // 在场景中找到所有带有PuzzlePieceButton组件的物体
        foreach (GameObject obj in GameObject.FindGameObjectsWithTag("PuzzlePiece"))
        {
            PuzzlePieceButton pieceButton = obj.GetComponent<PuzzlePieceButton>();
            if (pieceButton != null)
            {
                piecesButtons.Add(pieceButton);
                piecesTransforms.Add(obj.transform);
            }
        }
    }

    public void OnPieceClick(GameObject piece)
    {
        PuzzlePieceButton pieceButton = piece.GetComponent<PuzzlePieceButton>();

        if (pieceButton == null)
        {
            return;
        }

        // The first click highlights and stores a piece. A click on a different piece swaps the
        // two and clears the selection, while clicking the selected piece again does nothing, so
        // it stays highlighted.
        if (selectedPiece1 == null)
        {
            selectedPiece1 = piece;
            pieceButton.ChangeColor();
        }
        else if (selectedPiece2 == null && selectedPiece1 != piece)
        {
            selectedPiece2 = piece;
            SwapPieces(selectedPiece1, selectedPiece2);
            selectedPiece1 = null;
            selectedPiece2 = null;
        }
    }

    private void SwapPieces(GameObject piece1, GameObject piece2)
    {
        //存储位置
        RectTransform piece1Transform = piece1.GetComponent<RectTransform>();
        RectTransform piece2Transform = piece2.GetComponent<RectTransform>();
        Vector2 tempPos1 = piece1Transform.anchoredPosition;
        Vector2 tempPos2 = piece2Transform.anchoredPosition;

        //交换位置
        piece1Transform.anchoredPosition = tempPos2;
        piece2Transform.anchoredPosition = tempPos1;

        //使用 DOTween 添加移动动画 (from the old spots, since the positions are already swapped)
        piece1Transform.DOAnchorPos(tempPos2, 0.3f).From(tempPos1).SetEase(Ease.OutBack);
        piece2Transform.DOAnchorPos(tempPos1, 0.3f).From(tempPos2).SetEase(Ease.OutBack);

        //交换编号
        PuzzlePieceButton pieceButton1 = piece1.GetComponent<PuzzlePieceButton>();
        PuzzlePieceButton pieceButton2 = piece2.GetComponent<PuzzlePieceButton>();
        // Numbers move with the pieces, so each number follows its piece to the new slot.
        int tempNumber = pieceButton1.initialNumber;
        pieceButton1.initialNumber = pieceButton2.initialNumber;
        pieceButton2.initialNumber = tempNumber;

        pieceButton1.ResetColor(); // 恢复颜色
        pieceButton2.ResetColor(); // 恢复颜色

        //检查是否完成
        CheckPuzzleCompletion();
    }

    private void CheckPuzzleCompletion()
    {
        bool isCorrectOrder = true;

        //检查是否位置按正确顺序摆好
        for (int i = 0; i < piecesButtons.Count; i++)
        {
            // Indexes follow the order in which Awake collected the pieces, not screen positions,
            // so correctOrder needs an entry for each collected piece, in that order.
            if (piecesButtons[i].initialNumber != correctOrder[i])
            {
                isCorrectOrder = false;
                break;
            }
        }

        if (isCorrectOrder)
        {
            Debug.Log("Puzzle Completed!");
            onfinish?.Invoke();
        }
    }
}
