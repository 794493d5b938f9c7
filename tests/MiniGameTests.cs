/*
 * Scene tests for timed mini-games: a countdown slider, hold and swipe quick-time events, a
 * direction-swipe game, stance-bar click games, two escape games and a camera shutter game. Each
 * test sets component fields by name, wraps events with Count, calls Load and usually one
 * Host.Frame. It then drives input through pointer handlers and advances time with Host.Run before
 * asserting on slider values, active flags, colors, positions and logged sound calls. Several
 * tests start an unrelated DOFade tween before a retry and assert it is still active afterwards,
 * so restarting a game must not stop other tweens.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TimerTests : SceneTest
{
    [Fact]
    public void CountdownRunsTheSliderDownRaisesItsEventsAndRestarts()
    {
        var slider = Add<Slider>(Ui("Slider"));
        // A countdownTime of 2 s sets the scale for every assertion below, so after 1 s the slider
        // is expected at half, 0.5.
        var timer = Add<CountdownTimer>(Ui("Timer"), ("countdownSlider", slider), ("countdownTime", 2f));
        // twenty() and finished() are read later as the number of times each event has fired so
        // far.
        var twenty = Count(timer.onTwentyPercentLeft);
        var finished = Count(timer.onFinished);
        Load();
        Host.Frame();

        timer.StartCountdown();
        Host.Run(1f);
        Assert.Equal(0.5f, slider.value, 1);
        // Elapsed time is now 1 + 0.65 = 1.65 s of 2 s, leaving 0.35 s, below the 0.4 s that is 20
        // percent. The twenty-percent event must have fired once while finish has not.
        Host.Run(0.65f);
        Assert.Equal(1, twenty());
        Assert.Equal(0, finished());
        // Another 0.4 s brings elapsed time to 2.05 s, past the end. Finish fires, the slider sits
        // at exactly 0, and the timer's own GameObject is expected to be deactivated.
        Host.Run(0.4f);
        Assert.Equal((1, 1), (twenty(), finished()));
        Assert.Equal(0f, slider.value);
        Assert.False(timer.gameObject.activeSelf);

        // Restarting must reactivate the object and refill the slider to nearly 1 at once. A full
        // 2.1 s run then repeats both events, bringing each count to 2.
        timer.RestartCountdown();
        Assert.True(timer.gameObject.activeSelf);
        Assert.True(slider.value > 0.99f);
        Host.Run(2.1f);
        Assert.Equal((2, 2), (twenty(), finished()));
    }
}

public class QTETests : SceneTest
{
    [Fact]
    public void HoldingToTheEndStrikesAndReleasingOrLeavingCancels()
    {
        MainCamera();
        var slider = Add<Slider>(Ui("Progress"));
        var item = Add<Image>(Ui("Item", x: 40));
        var image = Add<Image>(Ui("Hold", x: 10));
        // The hold lasts 1 s with item shake and shake sound on. The item sits at x 40 and the
        // hold image at x 10, so their restored positions can be compared exactly.
        var qte = Add<QTElongclick>(image.gameObject, ("progressSlider", slider), ("holdDuration", 1f), ("enableItemShake", true),
            ("itemToShake", item), ("enableShakeSound", true), ("shakeSound", Clip()));
        var done = Count(qte.onComplete);
        Load();
        Host.Frame();
        // The progress slider starts hidden and is shown only while a hold is in progress.
        Assert.False(slider.gameObject.activeSelf);

        qte.OnPointerDown(Pointer());
        Assert.True(slider.gameObject.activeSelf);
        // Half of the 1 s hold gives slider 0.5. The item is displaced by the shake, and the shake
        // clip has been played three times within that half second.
        Host.Run(0.5f);
        Assert.Equal(0.5f, slider.value, 1);
        Assert.NotEqual(new Vector3(40, 0, 0), item.transform.localPosition);
        Assert.Equal(3, LogCount("Play: sound_Click"));
        // Releasing early hides the slider and puts the shaken item back at exactly x 40.
        qte.OnPointerUp(Pointer());
        Assert.False(slider.gameObject.activeSelf);
        Assert.Equal(new Vector3(40, 0, 0), item.transform.localPosition);

        qte.OnPointerDown(Pointer());
        Host.Run(0.5f);
        // Leaving the image mid-hold cancels like a release, so running the remaining 1 s
        // afterwards must not complete.
        qte.OnPointerExit(Pointer());
        Assert.False(slider.gameObject.activeSelf);
        Host.Run(1f);
        Assert.Equal(0, done());

        qte.OnPointerDown(Pointer());
        // 1.05 s exceeds the 1 s hold, so the slider hides and the image is tinted. 0.2 s later
        // completion has fired once and the image is back at x 10 and white.
        Host.Run(1.05f);
        Assert.False(slider.gameObject.activeSelf);
        Assert.NotEqual(Color.white, image.color);
        Host.Run(0.2f);
        Assert.Equal(1, done());
        Assert.Equal(new Vector3(10, 0, 0), image.transform.localPosition);
        Assert.Equal(Color.white, image.color);
    }

    [Fact]
    public void SwipeInAnAllowedDirectionCompletesAfterTheVisualMoves()
    {
        var visual = Ui("Visual");
        // Left swipes are disallowed. The visual starts hidden and is shown from pointer down
        // until release or completion.
        var swipe = Add<SwipeQTE>(Ui("Swipe"), ("allowLeft", false), ("swipeVisual", visual.GetComponent<RectTransform>()));
        var done = Count(swipe.onSwipeCompleted);
        Load();
        Assert.False(visual.activeSelf);

        swipe.OnPointerDown(Pointer(0, 0));
        Assert.True(visual.activeSelf);
        // An 80-unit leftward drag does nothing even after 0.5 s, because allowLeft is false.
        swipe.OnDrag(Pointer(-80, 0));
        Host.Run(0.5f);
        Assert.Equal(0, done());

        swipe.OnPointerUp(Pointer(-80, 0));
        Assert.False(visual.activeSelf);
        swipe.OnPointerDown(Pointer(0, 0));
        // A drag to (20, 10), about 22 units, does not complete. The upward drag to (0, 60) is
        // accepted, but its completion event only arrives after 0.35 s, by which time the visual
        // is hidden again.
        swipe.OnDrag(Pointer(20, 10));
        Assert.Equal(0, done());
        swipe.OnDrag(Pointer(0, 60));
        Assert.Equal(0, done());
        Host.Run(0.35f);
        Assert.Equal(1, done());
        Assert.False(visual.activeSelf);

        swipe.OnPointerDown(Pointer(0, 0));
        swipe.OnDrag(Pointer(80, 0));
        // Here the pointer is released 2/60 s after a right drag. Completion still arrives after
        // the release, raising the count to 2.
        Host.Run(2 / 60f);
        swipe.OnPointerUp(Pointer(80, 0));
        Host.Run(0.35f);
        Assert.Equal(2, done());
    }
}

public class SwipeQTEGameTests : SceneTest
{
    /// <summary>
    /// Turns the required-direction enum into a unit vector, so the test can drag along it or
    /// against it.
    /// </summary>
    static Vector2 Direction(SwipeQTEGame.SwipeDirection d) =>
        d == SwipeQTEGame.SwipeDirection.Up ? Vector2.up : d == SwipeQTEGame.SwipeDirection.Down ? Vector2.down : d == SwipeQTEGame.SwipeDirection.Left ? Vector2.left : Vector2.right;

    [Fact]
    public void SwipingTheRequiredWayWinsAWrongWayShakesAndTimeOutFails()
    {
        MainCamera();
        // Seeding Unity's random state makes random choices repeat between runs, which keeps the
        // required direction read below stable.
        UnityEngine.Random.InitState(3);
        var game = Add<SwipeQTEGame>(Ui("Game"), ("imageA", Add<Image>(Ui("A"))), ("imageB", Add<Image>(Ui("B"))), ("imageF", Add<Image>(Ui("F"))),
            ("timerSlider", Add<Slider>(Ui("Timer"))), ("panelB", Ui("Panel")), ("successBanner", Ui("Banner").GetComponent<RectTransform>()),
            ("retryButton", Add<Button>(Ui("Retry"))), ("triggerDelay", 1f), ("escapeDuration", 2f), ("minSwipeDistance", 100f),
            ("directionErrorSound", Clip(Globals.sound_Notopen)));
        var (eventA, succeeded, badEnd, ended) = (Count(game.OnEventA), Count(game.OnSucceed), Count(game.OnBadEnd), Count(game.OnEnd));
        Load();
        Host.Frame();

        // After the 1 s triggerDelay, event A has fired once and image A is fully white. 0.25 s
        // later the panel, timer slider and image B are all shown.
        Host.Run(1f);
        Assert.Equal(1, eventA());
        Assert.Equal(Color.white, game.imageA.color);
        Host.Run(0.25f);
        Assert.True(game.panelB.activeSelf && game.timerSlider.gameObject.activeSelf && game.imageB.gameObject.activeSelf);
        // 0.5 s into the 2 s escape window the slider reads 1.5. It therefore holds remaining
        // seconds, not a 0 to 1 fraction.
        Host.Run(0.5f);
        Assert.Equal(1.5f, game.timerSlider.value, 1);

        var right = Direction(game.requiredDirection);
        game.OnPointerDown(Pointer());
        // A 100-unit drag opposite the required direction plays the error clip and shakes the game
        // object off its zero local position.
        game.OnDrag(Pointer(-right.x * 100, -right.y * 100));
        Assert.True(Logged("Play: sound_Notopen"));
        Host.Run(0.1f);
        Assert.NotEqual(Vector3.zero, game.transform.localPosition);

        game.OnPointerDown(Pointer());
        // A drag of only 55 along the required direction succeeds at once, even though
        // minSwipeDistance is 100. The banner shows and the panel hides, and 0.85 s later succeed
        // and end have each fired once with no bad end.
        game.OnDrag(Pointer(right.x * 55, right.y * 55));
        Assert.True(game.successBanner.gameObject.activeSelf);
        Assert.False(game.panelB.activeSelf);
        Host.Run(0.85f);
        Assert.Equal((1, 1, 0), (succeeded(), ended(), badEnd()));

        // RestartGame shows image A again and hides the banner. Waiting 1.25 s plus the 2.05 s
        // window with no input ends in image F and the retry button, and 1.05 s more fires the bad
        // end.
        game.RestartGame();
        Assert.True(game.imageA.gameObject.activeSelf);
        Assert.False(game.successBanner.gameObject.activeSelf);
        Host.Run(1.25f + 2.05f);
        Assert.True(game.imageF.gameObject.activeSelf && game.retryButton.gameObject.activeSelf);
        Assert.Equal(2, eventA());
        Host.Run(1.05f);
        Assert.Equal(1, badEnd());

        // An unrelated tween is started so the retry path can be checked to leave it running.
        var other = Add<Image>(Ui("Other")).DOFade(0, 10f);
        game.retryButton.OnPointerClick(Pointer());
        Host.Run(1.25f + 2.05f);
        // Retrying, letting a second round time out and clicking retry again counts a second bad
        // end. Image F is back at zero local position and the other tween is still active.
        game.retryButton.OnPointerClick(Pointer());
        Assert.Equal(2, badEnd());
        Assert.Equal(Vector3.zero, game.imageF.transform.localPosition);
        Assert.True(other.IsActive());
    }
}

public class StanceBarTests : SceneTest
{
    /// <summary>
    /// Compares only x of the world corners: index 0 is bottom-left and 3 is bottom-right. The hand
    /// counts as inside when its left edge is at or right of the red zone's left edge and its right
    /// edge is at or left of the red zone's right edge.
    /// </summary>
    static bool Inside(RectTransform hand, RectTransform red)
    {
        var (h, r) = (new Vector3[4], new Vector3[4]);
        hand.GetWorldCorners(h);
        red.GetWorldCorners(r);
        return h[0].x >= r[0].x && h[3].x <= r[3].x;
    }

    [Fact]
    public void ShapeClickStopsTheBouncingHandAndJudgesTheRedZone()
    {
        var go = Ui("Button");
        // The game finds its parts by these child names. The second test shows a missing ShapeRed
        // is reported by name.
        Ui("ShapeGrey", go, w: 400, h: 20);
        var red = Ui("ShapeRed", go, x: 100, w: 80, h: 20).GetComponent<RectTransform>();
        var hand = Ui("ShapeHand", Ui("Holder", go), w: 20, h: 20).GetComponent<RectTransform>();
        var image = Add<Image>(go);
        // With moveSpeed 400 the hand is at x 200 after 0.5 s and back at 100 after 0.75 s. That
        // means it turned at 200, half the 400-wide bar.
        var game = Add<ShapeClickGame>(go, ("moveSpeed", 400f));
        var (success, fail) = (Count(game.onSuccess), Count(game.onFail));
        Load();

        Host.Run(0.5f);
        Assert.Equal(200f, hand.anchoredPosition.x, 0);
        Host.Run(0.25f);
        // At x 100 the 20-wide hand lies within the 80-wide red zone placed at x 100.
        Assert.Equal(100f, hand.anchoredPosition.x, 0);
        Assert.True(Inside(hand, red));

        // A further 0.25 s brings the hand to about x 0, outside the red zone, so this click is a
        // miss.
        Host.Run(0.25f);
        game.OnPointerDown(Pointer());
        float stopped = hand.anchoredPosition.x;
        Host.Run(0.1f);
        // The miss drops the hand below y 0 without sideways movement. Fail fires within 0.2 s,
        // the image turns red and then white, and bouncing resumes.
        Assert.True(hand.anchoredPosition.y < 0);
        Assert.Equal(stopped, hand.anchoredPosition.x);
        Host.Run(0.1f);
        Assert.Equal((0, 1), (success(), fail()));
        Host.Run(0.15f);
        Assert.Equal(Color.red, image.color);
        Host.Run(0.15f);
        Assert.Equal(Color.white, image.color);
        Assert.NotEqual(stopped, hand.anchoredPosition.x);

        while (!Inside(hand, red)) Host.Frame();
        // Single frames are stepped until the hand overlaps the red zone, so this click must count
        // as a success and turn the image green.
        game.OnPointerDown(Pointer());
        Host.Run(0.35f);
        Assert.Equal((1, 1), (success(), fail()));
        Assert.Equal(Color.green, image.color);

        // ResetGame puts the hand at x 0, and it stays there for 0.5 s, so bouncing does not
        // restart by itself.
        game.ResetGame();
        Assert.Equal(0f, hand.anchoredPosition.x);
        Host.Run(0.5f);
        Assert.Equal(0f, hand.anchoredPosition.x);
    }

    [Fact]
    public void ShapeClickWithoutItsPartsLogsAnErrorAndNeverStarts()
    {
        var go = Ui("Button");
        Ui("ShapeGrey", go);
        Add<Image>(go);
        var game = Add<ShapeClickGame>(go);
        var started = Count(game.onGameStart);
        Load();
        Host.Frame();
        // With no ShapeRed or ShapeHand children, a click logs an error naming ShapeRed and
        // onGameStart never fires.
        game.OnPointerDown(Pointer());
        Assert.True(Logged("找不到子物体: ShapeRed", LogType.Error));
        Assert.Equal(0, started());
    }

    [Fact]
    public void GhostCatchingCountsDownJudgesClicksAndRetries()
    {
        MainCamera();
        UnityEngine.Random.InitState(5);
        var bar = Ui("Bar");
        var grey = Add<Image>(Ui("Grey", bar, w: 400, h: 20));
        var red = Add<Image>(Ui("Red", bar, w: 50, h: 20));
        var hand = Add<Image>(Ui("Hand", bar, w: 10, h: 10));
        var background = Add<Image>(Ui("Background"));
        var game = Add<GhostCatchingGame>(Ui("Game"), ("backgroundImage", background), ("ghostImage", Add<Image>(Ui("Ghost"))),
            ("timerText", Add<TMPro.TMP_Text>(Ui("Timer"))), ("stanceBarParent", bar), ("shapeGrey", grey), ("shapeRed", red), ("shapeHand", hand),
            ("successImage", Add<Image>(Ui("Success"))), ("failImage", Add<Image>(Ui("Fail"))), ("retryButton", Add<Button>(Ui("Retry"))),
            ("maxTimer", 3f), ("handSpeed", 300f), ("timerSound", Clip(Globals.sound_keypress)));
        var succeeded = Count(game.onGameSuccess);
        Load();
        Host.Frame();
        // Ghost and stance bar stay hidden until the 1 s intro has passed.
        Assert.False(game.ghostImage.gameObject.activeSelf || bar.activeSelf);

        Host.Run(1f);
        Assert.True(game.ghostImage.gameObject.activeSelf && bar.activeSelf);
        // The timer shows whole seconds as two digits, 03 for maxTimer 3. The red zone is resized
        // to 120 wide even though it was built 50 wide.
        Assert.Equal("03", game.timerText.text);
        Assert.Equal(120f, red.rectTransform.rect.width, 3);
        Host.Run(0.2f);
        Assert.Equal(1f, game.ghostImage.color.a);

        while (Inside(hand.rectTransform, red.rectTransform)) Host.Frame();
        // The frames are stepped until the hand leaves the red zone, so this click misses. There
        // is no success and the background is tinted, and 2.2 s more runs the timer to 00 and
        // shows fail and retry.
        game.OnPointerDown(Pointer());
        Host.Run(0.65f);
        Assert.Equal(0, succeeded());
        Assert.NotEqual(Color.white, background.color);
        Host.Run(2.2f);
        Assert.Equal("00", game.timerText.text);
        Assert.True(game.failImage.gameObject.activeSelf && game.retryButton.gameObject.activeSelf);

        var other = Add<Image>(Ui("Other")).DOFade(0, 10f);
        // Retry hides the fail image and leaves the unrelated tween running. After 1.05 s a click
        // inside the red zone succeeds, shows the success image and hides retry.
        game.retryButton.OnPointerClick(Pointer());
        Assert.False(game.failImage.gameObject.activeSelf);
        Assert.True(other.IsActive());
        Host.Run(1.05f);
        while (!Inside(hand.rectTransform, red.rectTransform)) Host.Frame();
        game.OnPointerDown(Pointer());
        Host.Run(0.65f);
        Assert.Equal(1, succeeded());
        Assert.True(game.successImage.gameObject.activeSelf);
        Assert.False(game.retryButton.gameObject.activeSelf);
    }
}

public class EscapeGameTests : SceneTest
{
    /// <summary>
    /// Builds a GhostGame_A with a 1 s trigger delay and a 2 s escape window, then places its
    /// escape button under panelB.
    /// </summary>
    GhostGame_A GhostGame()
    {
        SoundManagerObject();
        var game = Add<GhostGame_A>(Ui("Game"), ("imageA", Add<Image>(Ui("A"))), ("imageB", Add<Image>(Ui("B"))), ("imageF", Add<Image>(Ui("F"))),
            ("timerSlider", Add<Slider>(Ui("Timer"))), ("panelB", Ui("Panel")), ("successBanner", Ui("Banner").GetComponent<RectTransform>()),
            ("retryButton", Add<Button>(Ui("Retry"))), ("triggerDelay", 1f), ("escapeDuration", 2f));
        game.escapeButton = Add<Button>(Ui("Escape", game.panelB));
        return game;
    }

    [Fact]
    public void GhostGameAEscapesInTimeOrFailsWithThreeRedFlashes()
    {
        var game = GhostGame();
        var (eventA, succeeded, badEnd, ended) = (Count(game.OnEventA), Count(game.OnSucceed), Count(game.OnBadEnd), Count(game.OnEnd));
        Load();
        Host.Frame();

        // At 1 s event A fires with the laugh one-shot and image A is white. 0.1 s later image A
        // gives way to image B and the timer.
        Host.Run(1f);
        Assert.Equal(1, eventA());
        Assert.True(Logged("PlayOneShot: sound_Showlaugh"));
        Assert.Equal(Color.white, game.imageA.color);
        Host.Run(0.1f);
        Assert.False(game.imageA.gameObject.activeSelf);
        Assert.True(game.imageB.gameObject.activeSelf && game.timerSlider.gameObject.activeSelf);

        // Escaping shows the success banner at once, but succeed and end are only raised between
        // 0.75 and 0.85 s later.
        game.escapeButton.OnPointerClick(Pointer());
        Assert.True(game.successBanner.gameObject.activeSelf);
        Host.Run(0.75f);
        Assert.Equal(0, succeeded());
        Host.Run(0.1f);
        Assert.Equal((1, 1), (succeeded(), ended()));

        game.RestartGame();
        Assert.True(game.imageA.gameObject.activeSelf);
        // After a restart, 1.1 s plus the 2.05 s window with no escape brings up image F and retry
        // and plays the kick clip. Image F's green falls below 0.3 in a red flash, and 1.6 s later
        // bad end and end have fired.
        Host.Run(1.1f + 2.05f);
        Assert.True(game.imageF.gameObject.activeSelf && game.retryButton.gameObject.activeSelf);
        Assert.True(Logged("PlayOneShot: sound_kickattack"));
        Host.Run(0.2f);
        Assert.True(game.imageF.color.g < 0.3f);
        Host.Run(1.6f);
        Assert.Equal(1, badEnd());
        Assert.Equal(1, ended());

        var other = Add<Image>(Ui("Other")).DOFade(0, 10f);
        // Retry hides itself, makes image A fully transparent and spares the other tween. 1.05 s
        // later event A has fired a third time, once each for the first round, the restart and the
        // retry.
        game.retryButton.OnPointerClick(Pointer());
        Assert.False(game.retryButton.gameObject.activeSelf);
        Assert.Equal(Color.clear, game.imageA.color);
        Assert.True(other.IsActive());
        Host.Run(1.05f);
        Assert.Equal(3, eventA());
    }

    [Fact]
    public void EscapeGameScaresThenWinsOnAClickOrFailsOnTimeOut()
    {
        MainCamera();
        var escape = Add<Button>(Ui("Escape"));
        Add<Image>(escape.gameObject);
        var game = Add<EscapeGameController>(Ui("Game"), ("scareImage", Add<Image>(Ui("Scare"))), ("timerSlider", Add<Slider>(Ui("Timer"))),
            ("escapeButton", escape), ("successImage", Add<Image>(Ui("Success"))), ("failImage", Add<Image>(Ui("Fail"))), ("retryButton", Add<Button>(Ui("Retry"))),
            ("countdownSound", Clip(Globals.sound_keypress)), ("gameDuration", 2f));
        var (started, succeeded, failed) = (Count(game.onGameStart), Count(game.onGameSuccess), Count(game.onGameFail));
        Load();
        Host.Frame();
        // The game starts during Load: after one frame onGameStart has fired and the countdown
        // clip has played, with the escape button still hidden.
        Assert.Equal(1, started());
        Assert.True(Logged("Play: sound_keypress"));
        Assert.False(escape.gameObject.activeSelf);

        // After 2 s the scare image, timer and escape button are visible. 0.5 s later the button
        // image alpha is 0.3, checked to two decimals.
        Host.Run(2f);
        Assert.True(game.scareImage.gameObject.activeSelf && game.timerSlider.gameObject.activeSelf && escape.gameObject.activeSelf);
        Host.Run(0.5f);
        Assert.Equal(0.3f, escape.GetComponent<Image>().color.a, 2);
        escape.OnPointerClick(Pointer());
        Assert.True(game.successImage.gameObject.activeSelf);
        Assert.Equal(1, succeeded());

        // StartGame hides the success image and counts a second start. With no click, 2 s before
        // the button appears plus the 2 s gameDuration ends in failure by 4.05 s.
        game.StartGame();
        Assert.False(game.successImage.gameObject.activeSelf);
        Host.Run(4.05f);
        Assert.True(game.failImage.gameObject.activeSelf && game.retryButton.gameObject.activeSelf);
        Assert.Equal((2, 1), (started(), failed()));

        var other = Add<Image>(Ui("Other")).DOFade(0, 10f);
        // Retry starts a third round directly, and 2.05 s later the escape button gives a second
        // success.
        game.retryButton.OnPointerClick(Pointer());
        Assert.False(game.failImage.gameObject.activeSelf);
        Assert.Equal(3, started());
        Assert.True(other.IsActive());
        Host.Run(2.05f);
        escape.OnPointerClick(Pointer());
        Assert.Equal(2, succeeded());
    }
}

public class CameraShootingTests : SceneTest
{
    [Fact]
    public void ShutterInTheClearWindowSucceedsAndOutsideItIsPenalised()
    {
        MainCamera();
        var background = Add<Image>(Ui("Background"));
        var shutter = Add<Button>(Ui("Shutter", x: 30));
        var game = Add<CameraShootingGame>(Ui("Game"), ("_shootingBackground", background), ("_shutterButton", shutter), ("_shutterSound", Clip()));
        var succeeded = Count(Get<UnityEngine.Events.UnityEvent>(game, "_onShutterSuccess"));
        Load();
        Host.Frame();
        // The background material uses the Custom/BlurCamera shader, and its _BlurAmount and
        // _FlashIntensity values are read below.
        var blur = background.material;
        Assert.Equal("Custom/BlurCamera", blur.shader.name);

        // At 1.1 s the blur is 6, so this click falls outside the clear window. The background is
        // tinted and the shutter shaken off x 30, and a second click during that penalty still
        // gives no success.
        Host.Run(1.1f);
        Assert.Equal(6f, blur.GetFloat("_BlurAmount"), 0);
        shutter.OnPointerClick(Pointer());
        Host.Run(0.05f);
        Assert.NotEqual(Color.white, background.color);
        Assert.NotEqual(new Vector3(30, 0, 0), shutter.transform.localPosition);
        shutter.OnPointerClick(Pointer());
        Host.Run(0.9f);
        Assert.Equal(Color.white, background.color);
        Assert.Equal(new Vector3(30, 0, 0), shutter.transform.localPosition);
        Assert.Equal(0, succeeded());

        // At 2.4 s total the blur is about 0, so a click sets flash intensity 2.5 and plays the
        // clip. Success follows between 0.35 and 0.45 s later.
        Host.Run(0.35f);
        Assert.Equal(0f, blur.GetFloat("_BlurAmount"), 1);
        shutter.OnPointerClick(Pointer());
        Assert.Equal(2.5f, blur.GetFloat("_FlashIntensity"));
        Assert.True(Logged("Play: sound_Click"));
        Host.Run(0.35f);
        Assert.Equal(0, succeeded());
        Host.Run(0.1f);
        Assert.Equal(1, succeeded());
    }
}
