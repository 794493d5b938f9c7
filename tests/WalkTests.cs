using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;

public class WalkTests : SceneTest
{
    static Sprite Frame(string name) => new Sprite { name = name };
    static readonly Keyboard keys = Keyboard.current;

    /// <summary>The walking scenes' canvas: scale 0.01, so 100 px are one world unit.</summary>
    GameObject Canvas()
    {
        var canvas = Ui("Canvas");
        canvas.transform.localScale = new Vector3(0.01f, 0.01f, 1f);
        return canvas;
    }

    [Fact]
    public void PlayerWalksInThenScrollsTheSceneAndFiresZones()
    {
        MainCamera();
        var canvas = Canvas();
        var background = Ui("Background", canvas, w: 2000, h: 1000);
        var foreground = Ui("Foreground", canvas);
        var zone = new TriggerZone { zoneName = "Door", centerX = 900, width = 100 };
        var player = Add<PlayerWalkController>(Ui("Player", canvas, w: 100, h: 200), ("backgroundBoundary", background.GetComponent<RectTransform>()),
            ("foreground", foreground.transform), ("background", background.transform), ("entryMask", Add<Image>(Ui("Mask"))),
            ("idleSprite", Frame("idle")), ("walkFrame1", Frame("w1")), ("walkFrame2", Frame("w2")), ("walkFrame3", Frame("w3")), ("walkFrame4", Frame("w4")),
            ("footstepSound1", Clip(Globals.sound_stepcastle)), ("moveSpeed", 1f), ("walkInDuration", 1f), ("maskFadeDuration", 0.5f),
            ("triggerZones", new List<TriggerZone> { zone }));
        var image = player.GetComponent<Image>();
        Load();
        var (started, entered, exited) = (Count(player.onStart), Count(zone.onTriggerEnter), Count(zone.onTriggerExit));
        Assert.Equal(Color.black, player.entryMask.color);

        Host.Run(0.35f);
        Assert.InRange(player.transform.position.x, 4f, 5f);
        Assert.True(player.entryMask.color.a < 1f);
        Host.Run(1f);
        Assert.Equal(1, started());
        Assert.Equal(Vector3.zero, player.transform.position);
        Assert.False(player.entryMask.gameObject.activeSelf);
        Assert.Equal(-1f, player.transform.localScale.x);

        player.gameObject.SetActive(false);
        player.gameObject.SetActive(true);
        keys.aKey.Press();
        Host.Run(0.5f);
        Assert.Equal(0.5f, foreground.transform.position.x, 2);
        Assert.Equal(0.4f, background.transform.position.x, 2);
        Assert.Equal("w2", image.sprite.name);
        Assert.True(Logged("Play: sound_stepcastle"));
        Host.Run(0.5f);
        Assert.Equal(1, entered());
        Host.Run(1f);
        Assert.Equal(1, exited());
        keys.aKey.Release();
        Host.Frame();
        Assert.Equal("idle", image.sprite.name);

        float left = background.transform.position.x;
        keys.rightArrowKey.Press();
        Host.Run(0.25f);
        Assert.Equal(left, background.transform.position.x);
        Host.Run(0.1f);
        Assert.Equal(1f, player.transform.localScale.x);
        Host.Run(1f);
        Assert.True(background.transform.position.x < left - 0.4f);
        Assert.Equal(1, entered());
        keys.rightArrowKey.Release();

        player.DisableMovement();
        keys.dKey.Press();
        Host.Run(0.2f);
        float x = background.transform.position.x;
        Host.Run(0.2f);
        Assert.Equal(x, background.transform.position.x);
        player.EnableMovement();
        Host.Run(0.2f);
        Assert.True(background.transform.position.x < x);
        keys.dKey.Release();

        player.allowMoveLeft = false;
        keys.aKey.Press();
        Host.Run(0.2f);
        Assert.Equal(1f, player.transform.localScale.x);
        keys.aKey.Release();
        player.allowMoveLeft = true;

        Mouse.current.position.Set(new Vector2(-0.3f, 0.2f));
        Mouse.current.leftButton.Press();
        Host.Run(0.35f);
        Assert.Equal(-1f, player.transform.localScale.x);
        x = background.transform.position.x;
        Host.Run(0.2f);
        Assert.True(background.transform.position.x > x);
        Mouse.current.leftButton.Release();
    }

    [Fact]
    public void GhostChasesCatchesAndResetsTheRun()
    {
        MainCamera();
        var background = Ui("Background", w: 4000, h: 1000);
        var foreground = Ui("Foreground");
        var zone = new GhostTriggerZone { zoneCenterX = 2100, zoneWidth = 100 };
        var ghost = Add<Image>(Ui("Ghost", foreground, x: -400, w: 100, h: 200));
        var black = Add<Image>(Ui("Black"));
        var flicker = Add<Image>(Ui("Flicker"));
        var player = Add<WalkEscapeFromGhost>(Ui("Player", w: 100, h: 200), ("ghostBoundary", background.GetComponent<RectTransform>()),
            ("ghostForeground", foreground.transform), ("ghostBackground", background.transform), ("ghostImage", ghost), ("ghostBlackScreen", black),
            ("flickerImage", flicker), ("ghostCatchSound", Clip(Globals.sound_ghostscream)), ("ghostIdleSprite", Frame("idle")), ("ghostWalkFrame1", Frame("w1")),
            ("ghostWalkFrame2", Frame("w2")), ("ghostWalkFrame3", Frame("w3")), ("ghostWalkFrame4", Frame("w4")), ("ghostFootstep1", Clip(Globals.sound_stepcastle)),
            ("ghostMoveSpeed", 100f), ("ghostChaseSpeed", 200f), ("ghostFloatAmount", 0f), ("ghostZones", new List<GhostTriggerZone> { zone }));
        var enabled = Count(player.onEnabled);
        Load();
        var (entered, exited, pressStart, pressEnd) = (Count(zone.onZoneEnter), Count(zone.onZoneExit), Count(player.onLongPressStart), Count(player.onLongPressEnd));
        Assert.Equal(1, enabled());

        keys.dKey.Press();
        Host.Run(0.5f);
        Assert.Equal(-50f, foreground.transform.position.x, 0);
        Assert.NotEqual("idle", player.GetComponent<Image>().sprite.name);
        Assert.True(Logged("Play: sound_stepcastle"));
        Host.Run(0.3f);
        Assert.Equal(1, entered());
        keys.dKey.Release();

        Host.Run(0.9f);
        Assert.False(Logged("Play: sound_ghostscream"));
        Host.Run(0.3f);
        Assert.True(Logged("Play: sound_ghostscream"));
        Assert.True(flicker.gameObject.activeSelf && black.gameObject.activeSelf);
        Host.Run(0.55f);
        Assert.Equal(1f, black.color.a);
        Host.Run(1.55f);
        Assert.False(black.gameObject.activeSelf);
        Assert.Equal(0f, foreground.transform.position.x);
        Assert.Equal(1, exited());
        Assert.True(ghost.transform.localPosition.x < -300f);
        Host.Run(0.5f);
        Assert.True(ghost.transform.localPosition.x > -300f);

        Mouse.current.position.Set(new Vector2(40, 0));
        Mouse.current.leftButton.Press();
        Host.Run(0.1f);
        Assert.Equal(0, pressStart());
        Host.Run(0.2f);
        Assert.Equal(1, pressStart());
        Assert.True(foreground.transform.position.x < 0f);
        Mouse.current.leftButton.Release();
        Host.Frame();
        Assert.Equal(1, pressEnd());

        player.gameObject.SetActive(false);
        player.gameObject.SetActive(true);
        Assert.Equal(2, enabled());
        Assert.Equal(0f, foreground.transform.position.x);
        keys.dKey.Press();
        Host.Run(0.25f);
        Assert.Equal("w3", player.GetComponent<Image>().sprite.name);
        keys.dKey.Release();
    }

    [Fact]
    public void GhostRunMovesOnAMouseLongPressOnADeviceWithNoKeyboard()
    {
        Keyboard.current = null;
        var foreground = Ui("Foreground");
        Add<WalkEscapeFromGhost>(Ui("Player", w: 100, h: 200), ("ghostForeground", foreground.transform),
            ("ghostImage", Add<Image>(Ui("Ghost", x: -2000))), ("ghostMoveSpeed", 100f), ("ghostChaseSpeed", 0f));
        Load();

        Mouse.current.position.Set(new Vector2(40, 0));
        Mouse.current.leftButton.Press();
        Host.Run(0.3f);
        Assert.True(foreground.transform.position.x < 0f);
        NoErrors();
    }

    WalkTitleScene Title(bool autoWalk, List<TitleTriggerZone> zones, GameObject background)
    {
        MainCamera();
        var title = Add<WalkTitleScene>(Ui("Player", background.transform.parent.gameObject, w: 100, h: 200), ("titleBackgroundBoundary", background.GetComponent<RectTransform>()),
            ("titleForeground", Ui("Foreground", background.transform.parent.gameObject).transform), ("titleBackground", background.transform), ("titleEntryMask", Add<Image>(Ui("Mask"))),
            ("titleIdleSprite", Frame("idle")), ("titleWalkFrames", new[] { Frame("w1"), Frame("w2") }), ("titleMoveSpeed", 1f), ("autoWalkSpeed", 1f),
            ("titleWalkInDuration", 1f), ("titleMaskFadeDuration", 0.5f), ("autoWalkMaskFadeDuration", 0.5f), ("titleStartXInBackground", 1100f),
            ("titleFixedWalkDuration", 1f), ("autoWalkToLeftBoundary", autoWalk), ("titleTriggerZones", zones));
        Load();
        return title;
    }

    [Fact]
    public void TitleSceneRevealsZonePicturesOnceAndEndsWithTheFixedWalk()
    {
        var background = Ui("Background", Canvas(), w: 2000, h: 1000);
        var fade = new TitleTriggerZone { titleCenterX = 950, titleWidth = 40, titleTargetObject = Ui("Fading"), titleEffectType = TitleTriggerZone.EffectType.FadeInOut };
        var rise = new TitleTriggerZone { titleCenterX = 900, titleWidth = 40, titleTargetObject = Ui("Rising", background, y: 100), titleEffectType = TitleTriggerZone.EffectType.RiseFromBottom };
        var title = Title(false, new List<TitleTriggerZone> { fade, rise }, background);
        var (started, ended) = (Count(title.titleOnStart), Count(title.titleOnEnd));
        Host.Frame();
        Assert.False(fade.titleTargetObject.activeSelf || rise.titleTargetObject.activeSelf);

        Host.Run(0.35f);
        Assert.InRange(title.transform.position.x, 0.5f, 1f);
        Host.Run(1f);
        Assert.Equal(1, started());
        Assert.Equal(Vector3.zero, title.transform.position);

        title.gameObject.SetActive(false);
        title.gameObject.SetActive(true);
        Mouse.current.position.Set(new Vector2(-0.2f, 0));
        Mouse.current.leftButton.Press();
        Host.Run(0.15f);
        Assert.Equal("w2", title.GetComponent<Image>().sprite.name);
        Host.Run(0.3f);
        Assert.True(fade.titleTargetObject.activeSelf);
        Assert.True(background.transform.position.x > 0.3f);
        Mouse.current.leftButton.Release();
        keys.leftArrowKey.Press();
        Host.Run(0.6f);
        Assert.Equal(1f, fade.titleTargetObject.GetComponent<CanvasGroup>().alpha);
        Assert.True(rise.titleTargetObject.activeSelf);
        keys.leftArrowKey.Release();
        Assert.True(rise.titleTargetObject.transform.localPosition.y < 0f);
        Host.Run(1f);
        Assert.Equal(100f, rise.titleTargetObject.transform.localPosition.y, 0);
        Host.Run(1f);
        Assert.False(fade.titleTargetObject.activeSelf);
        Host.Run(2f);
        Assert.False(rise.titleTargetObject.activeSelf);
        Assert.Equal(new Vector3(0, 100, 0), rise.titleTargetObject.transform.localPosition);

        title.StartFixedWalk();
        var (x, backgroundX) = (title.transform.position.x, background.transform.position.x);
        Host.Frame();
        Assert.Equal(0.8f * (title.transform.position.x - x), background.transform.position.x - backgroundX, 4);
        Host.Run(1.05f);
        Assert.InRange((title.transform.position.x - background.transform.position.x) * 100f, -991f, -988f);
        Assert.True(title.titleEntryMask.gameObject.activeSelf);
        Assert.Equal(0, ended());
        Host.Run(0.5f);
        Assert.Equal(1, ended());
        Assert.Equal(1f, title.titleEntryMask.color.a);
    }

    [Fact]
    public void TitleSceneAutoWalksToTheLeftBoundaryAndEnds()
    {
        var background = Ui("Background", Canvas(), w: 400, h: 1000);
        var title = Title(true, new List<TitleTriggerZone>(), background);
        var ended = Count(title.titleOnEnd);

        Host.Run(1.4f);
        Assert.False(title.titleEntryMask.gameObject.activeSelf);
        Host.Run(2f);
        Assert.InRange(background.transform.position.x, 1f, 1.9f);
        Host.Run(0.6f);
        Assert.Equal(0, ended());
        Assert.True(title.titleEntryMask.gameObject.activeSelf);
        Host.Run(0.5f);
        Assert.Equal(1, ended());
        Assert.InRange(background.transform.position.x, 1.97f, 2f);
    }
}
