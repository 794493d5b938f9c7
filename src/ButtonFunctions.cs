/*
 * Wires three buttons at Start: two open fixed web pages in the system browser, and one opens the
 * Steam overlay store page for the running app with the add-to-cart-and-show flag.
 */
using UnityEngine;
using UnityEngine.UI;
using Steamworks;
public class ButtonFunctions : MonoBehaviour
{
    [Header("按钮绑定")]
    public Button qqGroupButton;       // 拖入QQ群按钮
    public Button steamWishlistButton; // 拖入Steam愿望单按钮
    public Button surveyButton;

    void Start()
    {
        // 绑定按钮点击事件
        qqGroupButton.onClick.AddListener(JoinQQGroup);
        steamWishlistButton.onClick.AddListener(AddToSteamWishlist);
        surveyButton.onClick.AddListener(OpenSurvey);
    }

    // 跳转QQ群
    public void JoinQQGroup()
    {

        Application.OpenURL("https://social.example/studio");
    }

    // 加愿望单
    public void AddToSteamWishlist()
    {

        // The overlay call needs an initialised Steam API, so without one the press only logs an
        // error and returns.
        if (!SteamManager.Initialized)
        {
            Debug.LogError("Steam API未初始化！");
            return;
        }
        SteamFriends.ActivateGameOverlayToStore(SteamUtils.GetAppID(), EOverlayToStoreFlag.k_EOverlayToStoreFlag_AddToCartAndShow);

    }
    public void OpenSurvey()
    {
        Application.OpenURL("https://survey.example/vm/form.aspx#");
    }
}
