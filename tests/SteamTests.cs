using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AchievementSteamTests : SceneTest
{
    [Fact]
    public void UnlocksAndResetsOnlyWhileSteamIsInitialized()
    {
        var steam = Ui("Steam");
        var achievements = Add<AchievementSteam>(steam);
        Load();

        achievements.Achieve101();
        Assert.False(Logged("SteamUserStats"));

        Add<SteamManager>(steam);
        achievements.Achieve101();
        achievements.AchieveCommon();
        Assert.True(Logged("SetAchievement: Achieve101"));
        Assert.True(Logged("StoreStats: stored [Achieve101, XXX]"));

        achievements.ResetAllAchievements();
        Assert.True(Logged("ResetAllStats: achievements too True"));
        Assert.True(Logged("StoreStats: stored []"));
    }
}

public class ButtonFunctionsTests : SceneTest
{
    [Fact]
    public void ButtonsOpenTheirPagesAndTheStoreOnlyWithSteam()
    {
        var functions = Add<ButtonFunctions>(Ui("Buttons"),
            ("qqGroupButton", Add<Button>(Ui("Group"))), ("steamWishlistButton", Add<Button>(Ui("Wishlist"))), ("surveyButton", Add<Button>(Ui("Survey"))));
        Load();
        Host.Frame();

        functions.qqGroupButton.OnPointerClick(Pointer());
        functions.surveyButton.OnPointerClick(Pointer());
        Assert.True(Logged("OpenURL: https://social.example/studio"));
        Assert.True(Logged("OpenURL: https://survey.example/vm/form.aspx#"));

        functions.steamWishlistButton.OnPointerClick(Pointer());
        Assert.True(Logged("Steam API未初始化", LogType.Error));
        Assert.False(Logged("ActivateGameOverlayToStore"));

        Add<SteamManager>(Ui("Steam"));
        var appIdFile = System.IO.Path.Combine(System.AppContext.BaseDirectory, "steam_appid.txt");
        System.IO.File.WriteAllText(appIdFile, "480");
        try { functions.steamWishlistButton.OnPointerClick(Pointer()); }
        finally { System.IO.File.Delete(appIdFile); }
        Assert.True(Logged("ActivateGameOverlayToStore: app 480 k_EOverlayToStoreFlag_AddToCartAndShow"));
    }
}
