// The host's part for one scene, as a scene file and Unity's player loop would do it: GhostGame_A
// with its UI, a SoundManager, a SteamManager, an AchievementSteam wired to OnSucceed, a camera.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Builds one scene by hand and steps it frame by frame until OnEnd fires or 600 frames pass.
/// </summary>
public static class Program
{
    static GameObject root;

    static GameObject Ui(string name, GameObject parent = null)
    {
        var go = new GameObject(name);
        go.AddComponent<RectTransform>().SetParent((parent ?? root).transform, false);
        return go;
    }

    public static void Main()
    {
        string stored = "none";
        // Hooked before any object exists so the StoreStats log line is caught; stored stays
        // "none" if it never appears.
        Application.logMessageReceived += (text, _, _) => { if (text.StartsWith("SteamUserStats.StoreStats")) stored = text; };
        root = new GameObject("Scene");
        // The root stays inactive while fields are wired, so Awake and OnEnable run only once it
        // is activated below.
        root.SetActive(false);

        // Camera.main finds cameras by this tag, and several scripts read it.
        var camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.transform.SetParent(root.transform, false);
        camera.AddComponent<Camera>();

        var sound = new GameObject("SoundManager");
        sound.transform.SetParent(root.transform, false);
        sound.AddComponent<AudioSource>();
        sound.AddComponent<SoundManager>();

        var steam = new GameObject("SteamManager");
        steam.transform.SetParent(root.transform, false);
        steam.AddComponent<SteamManager>();
        var achievements = steam.AddComponent<AchievementSteam>();

        var game = Ui("GhostGame_A").AddComponent<GhostGame_A>();
        game.imageA = Ui("ImageA").AddComponent<Image>();
        game.imageB = Ui("ImageB").AddComponent<Image>();
        game.imageF = Ui("ImageF").AddComponent<Image>();
        game.timerSlider = Ui("TimerSlider").AddComponent<Slider>();
        game.panelB = Ui("PanelB");
        game.escapeButton = Ui("EscapeButton", game.panelB).AddComponent<Button>();
        game.successBanner = Ui("SuccessBanner").GetComponent<RectTransform>();
        game.retryButton = Ui("RetryButton").AddComponent<Button>();
        game.triggerDelay = 1f;
        game.OnEventA.AddListener(() => Debug.Log("Event: OnEventA"));
        // UnityEvent listeners run in the order they were added, so the achievement call runs
        // before the OnSucceed log line.
        game.OnSucceed.AddListener(achievements.Achieve101);   // as wired in the Inspector
        game.OnSucceed.AddListener(() => Debug.Log("Event: OnSucceed"));
        game.OnBadEnd.AddListener(() => Debug.Log("Event: OnBadEnd"));
        bool ended = false;
        game.OnEnd.AddListener(() => { Debug.Log("Event: OnEnd"); ended = true; });

        root.SetActive(true);
        bool clicked = false;
        for (int frame = 0; frame < 60 * 10 && !ended; frame++)
        {
            Host.Frame();
            // Clicks once, on the first frame PanelB makes the button active in the hierarchy.
            if (!clicked && game.escapeButton.gameObject.activeInHierarchy)
            {
                Debug.Log($"Player: escape button clicked at {Time.time:0.00} s");
                game.escapeButton.OnPointerClick(new PointerEventData(EventSystem.current) { position = Vector2.zero });
                clicked = true;
            }
        }
        Debug.Log(ended ? $"Scene ended at {Time.time:0.00} s" : "Scene did not end");
        System.Console.WriteLine($"Achievement: {stored}");
    }
}
