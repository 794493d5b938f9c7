/*
 * Tests UI effect components, grouped into fade, motion, hit and post-processing classes. Each
 * test builds UI objects with SceneTest's helpers, sets a component's fields by name as it is
 * added, calls Load, then advances simulated time with Host.Run or Host.Frame and checks colours,
 * transforms, materials, active flags, log lines and event counts. Each wait either lands inside a
 * tween or just past its end, so the asserted values follow from the configured durations and
 * amounts.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FadeEffectTests : SceneTest
{
    [Fact]
    public void ImageFaderFadesOutThenDisablesAndFadesBackIn()
    {
        var image = Add<Image>(Ui("Picture"));
        var fader = Add<ImageFader>(Ui("Fader"), ("targetImage", image));
        Load();

        // At 0.75 s the fade is part way, with alpha strictly between 0.05 and 0.95 and the object
        // still active; by 1.55 s alpha is 0 and the object is deactivated.
        fader.FadeOutAndDisable();
        Host.Run(0.75f);
        Assert.InRange(image.color.a, 0.05f, 0.95f);
        Assert.True(image.gameObject.activeSelf);
        Host.Run(0.8f);
        Assert.Equal(0f, image.color.a);
        Assert.False(image.gameObject.activeSelf);

        // FadeIn re-activates the object before any time passes, then reaches alpha 1 within 1.55
        // s.
        fader.FadeIn();
        Assert.True(image.gameObject.activeSelf);
        Host.Run(1.55f);
        Assert.Equal(1f, image.color.a);
    }

    [Fact]
    public void ItemButtonFadeSwapsAForBThenRaisesTheEvent()
    {
        var imageA = Add<Image>(Ui("A"));
        var imageB = Add<Image>(Ui("B"));
        imageB.color = new Color(1, 1, 1, 0);
        var swap = Add<ItemButtonFade>(Ui("Swap"), ("buttonA", Add<Button>(imageA.gameObject)), ("buttonB", Add<Button>(imageB.gameObject)),
            ("imageA", imageA), ("imageB", imageB));
        var done = Count(swap.onActionComplete);
        Load();
        // The first frame hides imageB, which starts at alpha 0.
        Host.Frame();
        Assert.False(imageB.gameObject.activeSelf);

        swap.OnButtonAClick();
        Host.Run(0.3f);
        // A second click 0.3 s in, while the swap runs, must not cause a second onActionComplete:
        // the count stays 1 through 4.35 s.
        swap.OnButtonAClick();
        // By 1.35 s A is hidden and B shown, B is opaque by 2.35 s, and the event fires between
        // 2.35 s and 3.35 s.
        Host.Run(1.05f);
        Assert.False(imageA.gameObject.activeSelf);
        Assert.True(imageB.gameObject.activeSelf);
        Host.Run(1f);
        Assert.Equal(1f, imageB.color.a);
        Assert.Equal(0, done());
        Host.Run(1f);
        Assert.Equal(1, done());
        Host.Run(1f);
        Assert.Equal(1, done());
    }

    [Fact]
    public void ImageFlashFlashesItsOwnImageThenStaysOpaque()
    {
        var other = Add<Image>(Ui("Other"));
        var image = Add<Image>(Ui("Flash"));
        image.color = new Color(1, 1, 1, 0);
        // The flash runs on the component's own Image; the Image set as spriteImage ends at full
        // alpha.
        Add<ImageFlash>(image.gameObject, ("spriteImage", other));
        Load();

        // Alpha is near 1 at 0.25 s, near 0 at 0.5 s, and is 1 from 1.6 s on.
        Host.Run(0.25f);
        Assert.True(image.color.a > 0.9f);
        Host.Run(0.25f);
        Assert.True(image.color.a < 0.1f);
        Host.Run(1.1f);
        Assert.Equal(1f, image.color.a);
        Assert.Equal(1f, other.color.a);
    }

    [Fact]
    public void FadeInOutThenDisableRunsOnEveryEnable()
    {
        var image = Add<Image>(Ui("Flash"));
        image.color = new Color(1, 1, 1, 0);
        var fade = Add<FadeInOutThenDisable>(image.gameObject);
        var finished = Count(fade.Onfinish);
        Load();

        // About 1 s of fading in and 1 s of fading out, then the object disables itself and
        // Onfinish fires once.
        Host.Run(1f);
        Assert.Equal(1f, image.color.a);
        Host.Run(1.05f);
        Assert.Equal(0f, image.color.a);
        Assert.False(image.gameObject.activeSelf);
        Assert.Equal(1, finished());

        // Re-enabling runs the whole cycle again, so a second 2.05 s run brings the count to 2.
        image.gameObject.SetActive(true);
        Host.Run(2.05f);
        Assert.Equal(2, finished());
    }

    [Fact]
    public void UIImageInteractiveTweensBetweenItsStates()
    {
        MainCamera();
        var image = Add<Image>(Ui("Item"));
        var item = Add<UIImageInteractive>(image.gameObject, ("inactiveAlpha", 0.2f), ("activationSound", Clip()), ("deactivationSound", Clip(Globals.sound_glass)));
        // After Load an inactive item has zero scale and alpha equal to inactiveAlpha, 0.2.
        Load();
        Assert.Equal(Vector3.zero, image.transform.localScale);
        Assert.Equal(0.2f, image.color.a);

        item.Activate();
        Host.Run(0.35f);
        Assert.Equal(Vector3.one, image.transform.localScale);
        Assert.Equal(1f, image.color.a);
        // Activating an active item again plays no sound, so the click is logged only once.
        item.Activate();
        Assert.Equal(1, LogCount("Play: sound_Click"));

        // Toggling from active tweens back to zero scale and 0.2 alpha and plays the deactivation
        // clip.
        item.ToggleActivation();
        Host.Run(0.35f);
        Assert.False(item.isActive);
        Assert.Equal(Vector3.zero, image.transform.localScale);
        Assert.Equal(0.2f, image.color.a, 3);
        Assert.True(Logged("Play: sound_glass"));
    }

    [Fact]
    public void RabbitMoveBringsTheHeartToTheRabbitAndOpensTheDoor()
    {
        var heart = Add<Image>(Ui("Heart", x: -300));
        var rabbit = Add<Image>(Ui("Rabbit", x: 200, y: 50));
        var door = Add<Button>(Ui("Door"));
        door.gameObject.SetActive(false);
        var move = Add<RabbitMove>(Ui("Rabbit move"), ("buttonA", Add<Button>(Ui("A"))), ("itemHeart", heart), ("itemRabbit", rabbit), ("door", door));
        var done = Count(move.onComplete);
        Load();
        Host.Frame();

        // The click moves the heart onto the rabbit within 1.05 s; by 2.05 s both are hidden, the
        // door is shown and onComplete has fired once.
        move.buttonA.OnPointerClick(Pointer());
        Host.Run(1.05f);
        Assert.Equal(rabbit.transform.position, heart.transform.position);
        Host.Run(1f);
        Assert.False(heart.gameObject.activeSelf || rabbit.gameObject.activeSelf);
        Assert.True(door.gameObject.activeSelf);
        Assert.Equal(1, done());
    }
}

public class MotionEffectTests : SceneTest
{
    [Fact]
    public void DiaCursorTikRisesThenBobsBetweenTopAndStart()
    {
        // Start y 10 plus jumpHeight 20: y is 30 at 1 s, 10 at 2 s and 30 at 3 s, a 2 s
        // up-and-down loop.
        var cursor = Add<DiaCursorTik>(Ui("Cursor", y: 10), ("jumpHeight", 20f));
        Load();

        Host.Run(1f);
        Assert.Equal(30f, cursor.transform.position.y, 2);
        Host.Run(1f);
        Assert.Equal(10f, cursor.transform.position.y, 2);
        Host.Run(1f);
        Assert.Equal(30f, cursor.transform.position.y, 2);
    }

    [Fact]
    public void TitleRabbitMoveBobsLinearlyAndNeedsAnImage()
    {
        var image = Add<Image>(Ui("Rabbit"));
        Add<TitleRabbitMove>(Ui("Mover"), ("image", image));
        var idle = Add<Image>(Ui("Idle", y: 5));
        Add<TitleRabbitMove>(idle.gameObject);
        Load();

        // A linear bob of 100 units: 50 at 0.5 s, 100 at 1 s and back to 0 at 2 s.
        Host.Run(0.5f);
        Assert.Equal(50f, image.rectTransform.anchoredPosition.y, 0);
        Host.Run(0.5f);
        Assert.Equal(100f, image.rectTransform.anchoredPosition.y, 0);
        Host.Run(1f);
        Assert.Equal(0f, image.rectTransform.anchoredPosition.y, 0);
        // The mover with no image set logs an error and leaves its own object at y 5.
        Assert.True(Logged("请在Inspector中指定要移动的Image组件", LogType.Error));
        Assert.Equal(5f, idle.rectTransform.anchoredPosition.y);
    }

    [Fact]
    public void RotateTitleCircleTurnsAtItsSpeedForEver()
    {
        var image = Add<Image>(Ui("Circle"));
        Add<RotateTitleCircle>(Ui("Rotator"), ("image", image), ("rotationSpeed", 90f));
        Load();

        // At 90 degrees a second, 1 s gives 90; four more seconds add a full 360, so the angle
        // reads 90 again.
        Host.Run(1f);
        Assert.Equal(90f, image.transform.localEulerAngles.z, 0);
        Host.Run(4f);
        Assert.Equal(90f, image.transform.localEulerAngles.z, 0);
    }

    [Fact]
    public void SmoothBreathingGrowsAndReturnsUntilDestroyed()
    {
        var breathing = Add<SmoothBreathing>(Ui("Body"), ("scaleAmp", new Vector3(0.1f, 0, 0)), ("period", 2f));
        // A disabled instance must still be destroyable without errors.
        var unticked = Add<SmoothBreathing>(Ui("Unticked"));
        unticked.enabled = false;
        Load();
        Host.Frame();

        // scaleAmp 0.1 on x with period 2: the x scale is 1.1 at 1 s and 1 at 2 s.
        Host.Run(1f);
        Assert.Equal(1.1f, breathing.transform.localScale.x, 2);
        Host.Run(1f);
        Assert.Equal(1f, breathing.transform.localScale.x, 2);
        Host.Run(1f);
        Assert.Equal(1.1f, breathing.transform.localScale.y, 2);

        // The tween is read from the private field breathSequence; destroying the object must kill
        // it.
        var sequence = Get<Sequence>(breathing, "breathSequence");
        Object.Destroy(breathing.gameObject);
        Object.Destroy(unticked.gameObject);
        Host.Frame();
        Assert.False(sequence.IsActive());
        NoErrors();
    }

    [Fact]
    public void FloatingObjectPausesWhenDisabledAndRestartsFromItsStart()
    {
        var floating = Add<FloatingObject>(Ui("Float", y: 100), ("floatDuration", 1f));
        var rect = floating.GetComponent<RectTransform>();
        Load();
        Host.Frame();

        // Floats 20 units either side of its start y 100: 120 at 1 s, 80 at 2 s.
        Host.Run(1f);
        Assert.Equal(120f, rect.anchoredPosition.y, 1);
        Host.Run(1f);
        Assert.Equal(80f, rect.anchoredPosition.y, 1);
        Host.Run(0.5f);
        float paused = rect.anchoredPosition.y;
        // While inactive the position stays frozen; re-enabling snaps it back to 100 and the float
        // restarts from there.
        floating.gameObject.SetActive(false);
        Host.Run(1f);
        Assert.Equal(paused, rect.anchoredPosition.y);

        floating.gameObject.SetActive(true);
        Assert.Equal(100f, rect.anchoredPosition.y);
        Host.Run(1f);
        Assert.Equal(120f, rect.anchoredPosition.y, 1);
    }

    [Fact]
    public void ImageSwayShakesAndReturnsToZeroAndStopsOnRequest()
    {
        var image = Add<Image>(Ui("Sign"));
        var sway = Add<ImageSway>(Ui("Sway"), ("imageToSway", image), ("strength", 10f));
        Load();
        Host.Frame();

        // Strength 10 tilts the image, and by 4.05 s the sway has settled back to 0.
        Host.Run(0.3f);
        Assert.NotEqual(0f, image.transform.localEulerAngles.z);
        Host.Run(3.75f);
        Assert.Equal(0f, image.transform.localEulerAngles.z, 2);

        Host.Run(0.3f);
        // StopSway brings the angle to 0 within 1.05 s and it stays there; StartSway sets it
        // moving again.
        sway.StopSway();
        Host.Run(1.05f);
        Assert.Equal(0f, image.transform.localEulerAngles.z, 2);
        Host.Run(1f);
        Assert.Equal(0f, image.transform.localEulerAngles.z, 2);

        sway.StartSway();
        Host.Run(0.3f);
        Assert.NotEqual(0f, image.transform.localEulerAngles.z);
    }

    [Fact]
    public void MovingButtonDriftsUntilClickedThenPunches()
    {
        var button = Add<MovingButton>(Ui("Moving"), ("moveAmount", 100f), ("duration", 1f));
        var rect = button.GetComponent<RectTransform>();
        var clicked = Count(button.onClickSuccess);
        Load();

        // moveAmount 100 and duration 1: x is -100 at 1 s, +100 at 3 s and 0 at 4 s, so the button
        // drifts left first and each full swing takes 2 s.
        Host.Run(1f);
        Assert.Equal(-100f, rect.anchoredPosition.x, 1);
        Host.Run(2f);
        Assert.Equal(100f, rect.anchoredPosition.x, 1);
        Host.Run(1f);
        Assert.Equal(0f, rect.anchoredPosition.x, 1);
        Host.Run(0.5f);

        // A click fires onClickSuccess at once, freezes x where it is and punches the scale, which
        // is back to one within 1.1 s.
        button.GetComponent<Button>().OnPointerClick(Pointer());
        Assert.Equal(1, clicked());
        float stopped = rect.anchoredPosition.x;
        Host.Run(0.1f);
        Assert.NotEqual(1f, rect.localScale.x);
        Host.Run(1f);
        Assert.Equal(stopped, rect.anchoredPosition.x);
        Assert.Equal(Vector3.one, rect.localScale);
    }

    [Fact]
    public void ScreenCanvasFitMatchesWidthOnlyOnNarrowScreens()
    {
        // Aspect ratios: 1024x768 is 1.33 and gives 0; 1920x1080 is 1.78 and 2560x1080 is 2.37,
        // and both give 1. Each case starts from 0.5, so any change shows.
        foreach (var (w, h, match) in new[] { (1024, 768, 0f), (1920, 1080, 1f), (2560, 1080, 1f) })
        {
            Screen.SetResolution(w, h, false);
            var go = Ui($"Canvas {w}");
            var scaler = Add<CanvasScaler>(go);
            scaler.matchWidthOrHeight = 0.5f;
            Add<ScreenCanvasFit>(go);
            Load();
            Host.Frame();
            Assert.Equal(match, scaler.matchWidthOrHeight);
        }
        // Restores the resolution, so later tests see 1920x1080.
        Screen.SetResolution(1920, 1080, false);
    }
}

public class HitEffectTests : SceneTest
{
    [Fact]
    public void FastFlickerUsesACopyOfItsMaterialOrFlickersTheColourAndRestores()
    {
        var original = new Material((Shader)null) { name = "UI" };
        var flicker = new Material((Shader)null) { name = "Flicker" };
        var withMaterial = Add<Image>(Ui("Lamp"));
        withMaterial.material = original;
        var lamp = Add<FastFlickerEffect>(withMaterial.gameObject, ("flickerMaterial", flicker));
        var plain = Add<Image>(Ui("Plain"));
        plain.color = new Color(0.5f, 0.5f, 0.5f, 1);
        var plainFlicker = Add<FastFlickerEffect>(plain.gameObject);
        Load();

        lamp.TriggerFlicker();
        plainFlicker.TriggerFlicker();
        // At 0.03 s the lamp renders a fresh material, neither the original nor the flicker asset,
        // with _Brightness above 1 and alpha dimmed; the image with no material set flickers its
        // colour instead.
        Host.Run(0.03f);
        var copy = withMaterial.material;
        Assert.NotSame(original, copy);
        Assert.NotSame(flicker, copy);
        Assert.True(copy.GetFloat("_Brightness") > 1f);
        Assert.True(withMaterial.color.a < 1f);
        Assert.NotEqual(new Color(0.5f, 0.5f, 0.5f, 1), plain.color);

        // Afterwards the original material and white colour are back, the copy is destroyed
        // (Unity's == reports a destroyed object as null), and the plain image has its grey again.
        Host.Run(0.4f);
        Assert.Same(original, withMaterial.material);
        Assert.Equal(Color.white, withMaterial.color);
        Assert.True(copy == null);
        Assert.Equal(new Color(0.5f, 0.5f, 0.5f, 1), plain.color);

        // Re-triggering mid-flicker destroys the first copy and keeps the second until that
        // flicker ends.
        lamp.TriggerFlicker();
        Host.Run(0.05f);
        var first = withMaterial.material;
        lamp.TriggerFlicker();
        var second = withMaterial.material;
        Host.Run(0.05f);
        Assert.True(first == null);
        Assert.Same(second, withMaterial.material);
        Assert.True(second != null);
        Host.Run(0.4f);
        Assert.Same(original, withMaterial.material);
        NoErrors();
    }

    [Fact]
    public void StrikeEffectRestoresAndRestartsFromRestWhenTriggeredAgain()
    {
        var image = Add<Image>(Ui("Target", x: 10, y: 20));
        image.color = new Color(0, 0, 1, 1);
        var strike = Add<StrikeEffectWithTween>(image.gameObject);
        var done = Count(strike.onComplete);
        Load();

        // Starting from (10, 20) and blue, both position and colour have changed after 0.05 s.
        strike.TriggerEffect();
        Host.Run(0.05f);
        Assert.NotEqual(new Color(0, 0, 1, 1), image.color);
        Assert.NotEqual(new Vector3(10, 20, 0), image.transform.localPosition);

        // A second trigger snaps back to rest at once and restarts; by 0.25 s one onComplete has
        // been counted and the image is at rest.
        strike.TriggerEffect();
        Assert.Equal(new Vector3(10, 20, 0), image.transform.localPosition);
        Assert.Equal(new Color(0, 0, 1, 1), image.color);
        Host.Run(0.2f);
        Assert.Equal(1, done());
        Assert.Equal(new Vector3(10, 20, 0), image.transform.localPosition);
        Assert.Equal(new Color(0, 0, 1, 1), image.color);
    }

    [Fact]
    public void SpecialEffectSwapsInTheNegativeWithTheShutterThenRestores()
    {
        MainCamera();
        var original = new Material((Shader)null) { name = "UI" };
        var negative = new Material((Shader)null) { name = "Negative" };
        var image = Add<Image>(Ui("Photo", x: 5));
        image.material = original;
        var effect = Add<SpecialEffect>(image.gameObject, ("_negativeMaterial", negative), ("_shutterSound", Clip()));
        var done = Count(effect.OnCompleteEvents);
        Load();
        Host.Frame();

        // At 0.1 s the image shakes with its original material; by 0.25 s a copy of the negative
        // material, named Negative, is on it and the shutter sound has played at volume 0.8.
        Host.Run(0.1f);
        Assert.Same(original, image.material);
        Assert.NotEqual(new Vector3(5, 0, 0), image.transform.localPosition);
        Host.Run(0.15f);
        Assert.Equal("Negative", image.material.name);
        Assert.NotSame(negative, image.material);
        Assert.True(Logged("AudioSource.Play: sound_Click volume 0.8"));

        // By 0.85 s the material, white colour and position are restored and OnCompleteEvents has
        // fired once.
        Host.Run(0.6f);
        Assert.Same(original, image.material);
        Assert.Equal(Color.white, image.color);
        Assert.Equal(new Vector3(5, 0, 0), image.transform.localPosition);
        Assert.Equal(1, done());
    }

    [Fact]
    public void InteractiveHandIconPulsesAndAnswersClicks()
    {
        MainCamera();
        var go = Ui("Hand");
        var icon = Add<InteractiveHandIcon>(go, ("_appearSound", Clip(Globals.sound_uiitem)), ("_interactSound", Clip()));
        var interacted = Count(icon.OnInteracted);
        Load();
        // Load plays the appear sound once.
        Assert.Equal(1, LogCount("Play: sound_uiitem"));

        Host.Run(0.6f);
        Assert.InRange(go.transform.localScale.x, 1.01f, 1.05f);
        // A click fires OnInteracted once and plays the interact clip; the press dips the scale to
        // 0.95 at 0.15 s, and it is back to at least 1 by 0.35 s.
        go.GetComponent<Button>().OnPointerClick(Pointer());
        Assert.Equal(1, interacted());
        Assert.True(Logged("Play: sound_Click"));
        Host.Run(0.15f);
        Assert.Equal(0.95f, go.transform.localScale.x, 2);
        Host.Run(0.2f);
        Assert.True(go.transform.localScale.x >= 1f);

        // Hide deactivates the object; Show resets the scale to one and plays the appear sound a
        // second time.
        icon.Hide();
        Assert.False(go.activeSelf);
        icon.Show();
        Assert.Equal(Vector3.one, go.transform.localScale);
        Assert.Equal(2, LogCount("Play: sound_uiitem"));
    }
}

public class PostEffectTests : SceneTest
{
    [Fact]
    public void CameraPostEffectBlitsWithTheChosenMaterial()
    {
        var camera = MainCamera();
        var overglow = new Material(Shader.Find("Nova/VFX/Overglow"));
        var crt = new Material(Shader.Find("Custom/BlurCamera")) { name = "CRT" };
        var effect = Add<CameraPostEffect>(camera.gameObject, ("overglowMaterial", overglow), ("crtFilterMaterial", crt));
        Load();
        Host.Frame();
        // With no effect enabled the camera blits a plain copy.
        Assert.True(Logged("Graphics.Blit: plain copy"));

        effect.EnableOverglow();
        Host.Run(1f);
        Assert.True(Logged("Graphics.Blit: material Nova/VFX/Overglow"));
        // _T follows PingPong(time * 0.2, 1), compared at the same simulated time.
        Assert.Equal(Mathf.PingPong(Time.time * 0.2f, 1f), overglow.GetFloat("_T"), 4);

        effect.EnableCRTFilter();
        Host.Frame();
        Assert.True(Logged("Graphics.Blit: material CRT"));
        effect.DisableEffects();
        Host.Frame();
        // Disabling returns to the plain copy, which is logged a second time.
        Assert.Equal(2, LogCount("Graphics.Blit: plain copy"));
    }

    [Fact]
    public void ShaderControllerYieldsItsLayersToOtherEffectsAndRestoresChoices()
    {
        var glow = new Material((Shader)null) { name = "Glow" };
        var crt = new Material((Shader)null) { name = "CRT" };
        var glowToggle = Add<Toggle>(Ui("Glow"));
        var crtToggle = Add<Toggle>(Ui("CRT"));
        var go = Ui("Post");
        var post = Add<Nova.PostProcessing>(go);
        Add<ShaderController>(go, ("glowToggle", glowToggle), ("crtToggle", crtToggle), ("glowMaterial", glow), ("crtMaterial", crt));
        Load();
        Host.Frame();

        // The glow toggle puts its material in layer 10 and the CRT toggle puts its material in
        // layer 11; turning CRT off empties layer 11.
        glowToggle.isOn = true;
        crtToggle.isOn = true;
        Assert.Same(glow, post.layers[10]);
        Assert.Same(crt, post.layers[11]);
        Host.Run(1f);
        Assert.Equal(Mathf.PingPong(Time.time * 0.2f, 1f), glow.GetFloat("_T"), 4);

        crtToggle.isOn = false;
        Assert.Null(post.layers[11]);

        // Another effect taking layer 3 makes the controller give up layer 10 and turn both
        // toggles off; SetLayer's result is the value ClearLayer is given to release it.
        int other = post.SetLayer(3, new Material((Shader)null));
        Host.Frame();
        Assert.Null(post.layers[10]);
        Assert.False(glowToggle.isOn || crtToggle.isOn);

        // Releasing layer 3 restores the earlier choice: glow on and back in layer 10, CRT still
        // off.
        post.ClearLayer(3, other);
        Host.Frame();
        Assert.True(glowToggle.isOn);
        Assert.False(crtToggle.isOn);
        Assert.Same(glow, post.layers[10]);
    }
}
