/*
 * Scene tests for puzzle and presentation components: paired pick buttons, drag-and-drop, a
 * wardrobe, a swap jigsaw, cabinets with hand icons, a character map walk, karaoke captions and
 * two horror image sequences. Each test sets fields by name, counts events with Count, calls Load
 * and advances time with Host.Run. It then asserts on alpha, positions, sprites, active flags and
 * logged sound calls. Reset methods are checked to restore starting positions, sprites and alphas.
 * The map test checks that destroying a component stops its own animation without stopping or
 * completing an unrelated tween.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PickTests : SceneTest
{
    /// <summary>
    /// Builds the picks with buttons at x -100 and 100, each given a CanvasGroup that the fade acts
    /// on, and a 1 s float duration. single switches to single-button mode.
    /// </summary>
    TwoButtonPicks Picks(bool single)
    {
        MainCamera();
        Button Pick(string name, float x) { var b = Add<Button>(Ui(name, x: x)); Add<CanvasGroup>(b.gameObject); return b; }
        var picks = Add<TwoButtonPicks>(Ui("Picks"), ("buttonA", Pick("A", -100)), ("buttonB", Pick("B", 100)), ("imageA", Add<Image>(Ui("ImageA"))),
            ("imageB", Add<Image>(Ui("ImageB"))), ("bothCompleteSound", Clip(Globals.sound_combine)), ("isSingleButtonMode", single), ("floatDuration", 1f));
        Load();
        Host.Frame();
        return picks;
    }

    [Fact]
    public void BothPicksFadeButtonsIntoImagesThenCompleteOnce()
    {
        var picks = Picks(false);
        var (buttonA, buttonB) = (Get<Button>(picks, "buttonA"), Get<Button>(picks, "buttonB"));
        var (imageA, imageB) = (Get<Image>(picks, "imageA"), Get<Image>(picks, "imageB"));
        var both = Count(picks.onBothPicked);
        // Both images start transparent, and after one float duration both buttons have risen to y
        // 20.
        Assert.Equal(0f, imageA.color.a);
        Host.Run(1f);
        Assert.Equal(20f, buttonA.transform.localPosition.y, 1);
        Assert.Equal(20f, buttonB.transform.localPosition.y, 1);

        // Clicking A fades its CanvasGroup to 0 and image A to full within 0.55 s, without
        // completing the pair.
        buttonA.OnPointerClick(Pointer());
        Host.Run(0.55f);
        Assert.Equal(0f, buttonA.GetComponent<CanvasGroup>().alpha);
        Assert.Equal(1f, imageA.color.a);
        Assert.Equal(0, both());
        // The second click on B is a repeat, yet completion and the combine clip each happen only
        // once.
        buttonB.OnPointerClick(Pointer());
        buttonB.OnPointerClick(Pointer());
        Host.Run(0.55f);
        Assert.Equal(1, both());
        Assert.Equal(1, LogCount("Play: sound_combine"));

        // ResetSystem makes image B transparent again, restores button B's alpha and returns it to
        // x 100.
        picks.ResetSystem();
        Assert.Equal(0f, imageB.color.a);
        Assert.Equal(1f, buttonB.GetComponent<CanvasGroup>().alpha);
        Assert.Equal(new Vector3(100, 0, 0), buttonB.transform.localPosition);
    }

    [Fact]
    public void SingleButtonModeHidesBDoesNotFloatAndCompletesASecondAfterThePick()
    {
        var picks = Picks(true);
        var buttonA = Get<Button>(picks, "buttonA");
        var single = Count(picks.onSingleButtonComplete);
        Assert.False(Get<Button>(picks, "buttonB").gameObject.activeSelf);
        // In single mode button A does not float and stays at y 0.
        Host.Run(0.5f);
        Assert.Equal(0f, buttonA.transform.localPosition.y);

        // The single-button completion fires between 1.45 and 1.55 s after the click.
        buttonA.OnPointerClick(Pointer());
        Host.Run(1.45f);
        Assert.Equal(0, single());
        Host.Run(0.1f);
        Assert.Equal(1, single());
    }
}

public class DragTests : SceneTest
{
    [Fact]
    public void DropOnTheTargetFadesTheItemAndSwapsTheSpriteElseItGoesBack()
    {
        // Two distinct sprites let the test check by identity that the target sprite is swapped
        // and later restored.
        var (oldSprite, newSprite) = (new Sprite(), new Sprite());
        var target = Add<Image>(Ui("Target", x: 300));
        target.sprite = oldSprite;
        var drag = Add<DragAndDrop>(Ui("Drag"), ("imageAButton", Ui("Item").GetComponent<RectTransform>()), ("imageBButton", target.rectTransform),
            ("enableTargetChange", true), ("targetImageComponent", target), ("newTargetSprite", newSprite));
        var dropped = Count(drag.onDropSuccess);
        Load();
        Host.Frame();
        var item = drag.imageAButton;

        // Dragging from (10, 0) to (60, 40) moves the item by the pointer delta (50, 40), not to
        // the pointer itself. Dropped away from the target at x 300, it returns to zero within
        // 0.35 s.
        drag.OnBeginDrag(Pointer(10, 0));
        drag.OnDrag(Pointer(60, 40));
        Assert.Equal(new Vector2(50, 40), item.anchoredPosition);
        drag.OnEndDrag(Pointer(60, 40));
        Host.Run(0.35f);
        Assert.Equal(Vector2.zero, item.anchoredPosition);

        // A drop at x 250 counts as on the target. The item fades to 0 by 0.25 s and the sprite
        // swaps by 0.5 s. The target is opaque by 0.8 s, but success fires only between 0.8 and
        // 1.3 s.
        drag.OnBeginDrag(Pointer(0, 0));
        drag.OnDrag(Pointer(250, 0));
        drag.OnEndDrag(Pointer(250, 0));
        Host.Run(0.25f);
        Assert.Equal(0f, item.GetComponent<CanvasGroup>().alpha);
        Host.Run(0.25f);
        Assert.Same(newSprite, target.sprite);
        Host.Run(0.3f);
        Assert.Equal(1f, target.color.a);
        Assert.Equal(0, dropped());
        Host.Run(0.5f);
        Assert.Equal(1, dropped());

        // ResetTarget restores the old sprite, and ResetDragItem returns the item to zero with
        // full alpha.
        drag.ResetTarget();
        drag.ResetDragItem();
        Assert.Same(oldSprite, target.sprite);
        Assert.Equal(Vector2.zero, item.anchoredPosition);
        Assert.Equal(1f, item.GetComponent<CanvasGroup>().alpha);
    }

    [Fact]
    public void WardrobePlacesEachGarmentOnTheCharacterAndCompletesTheOutfit()
    {
        MainCamera();
        // Garments start at (-300, 0) and (-300, -200). The character zone sits at x 200, 200 wide
        // and 400 tall.
        var wardrobe = Add<WardrobeSystem>(Ui("Wardrobe"), ("topGarment", Ui("Top", x: -300).GetComponent<RectTransform>()),
            ("bottomGarment", Ui("Bottom", x: -300, y: -200).GetComponent<RectTransform>()), ("characterZone", Ui("Character", x: 200, w: 200, h: 400).GetComponent<RectTransform>()),
            ("topWornImage", Add<Image>(Ui("TopWorn"))), ("bottomWornImage", Add<Image>(Ui("BottomWorn"))), ("fullOutfitImage", Add<Image>(Ui("Full"))),
            ("placeSound", Clip(Globals.sound_putin)), ("completeSound", Clip(Globals.sound_combine)));
        var complete = Count(wardrobe.onOutfitComplete);
        Load();
        Host.Frame();
        // After Load each garment carries a GarmentDragger, and the bottom one is typed Bottom.
        var top = wardrobe.topGarment.GetComponent<GarmentDragger>();
        var bottom = wardrobe.bottomGarment.GetComponent<GarmentDragger>();
        Assert.Equal(GarmentType.Bottom, bottom.garmentType);

        // A drop at (-100, 300) misses the character, so the top returns to (-300, 0) within 0.35
        // s.
        top.OnBeginDrag(Pointer(-300, 0));
        top.OnDrag(Pointer(-100, 300));
        top.OnEndDrag(Pointer(-100, 300));
        Host.Run(0.35f);
        Assert.Equal(new Vector2(-300, 0), wardrobe.topGarment.anchoredPosition);

        // A drop at (180, 50) places the top. The place clip plays, the garment fades out and its
        // worn image becomes opaque.
        top.OnBeginDrag(Pointer(-300, 0));
        top.OnDrag(Pointer(180, 50));
        top.OnEndDrag(Pointer(180, 50));
        Host.Run(0.55f);
        Assert.True(Logged("Play: sound_putin"));
        Assert.Equal(0f, wardrobe.topGarment.GetComponent<CanvasGroup>().alpha);
        Assert.Equal(1f, wardrobe.topWornImage.color.a);

        // Placing the bottom while the top is worn shows the full outfit and hides the top's worn
        // image. Completion fires between 0.55 and 1.05 s with the combine clip.
        bottom.OnBeginDrag(Pointer(-300, -200));
        bottom.OnDrag(Pointer(200, -100));
        bottom.OnEndDrag(Pointer(200, -100));
        Host.Run(0.55f);
        Assert.Equal(1f, wardrobe.fullOutfitImage.color.a);
        Assert.Equal(0f, wardrobe.topWornImage.color.a);
        Assert.Equal(0, complete());
        Host.Run(0.5f);
        Assert.Equal(1, complete());
        Assert.True(Logged("Play: sound_combine"));

        // ResetWardrobe returns the bottom to its start at alpha 1 and hides the full outfit.
        wardrobe.ResetWardrobe();
        Assert.Equal(new Vector2(-300, -200), wardrobe.bottomGarment.anchoredPosition);
        Assert.Equal(1f, wardrobe.bottomGarment.GetComponent<CanvasGroup>().alpha);
        Assert.Equal(0f, wardrobe.fullOutfitImage.color.a);
    }

    [Fact]
    public void JigsawSwapsClickedPiecesAndFinishesInTheCorrectOrder()
    {
        SoundManagerObject();
        var pieces = new List<PuzzlePieceButton>();
        // Three tagged pieces sit at x 0, 100 and 200 with numbers 2, 1, 0, the reverse of the
        // correct order 0, 1, 2.
        for (int i = 0; i < 3; i++)
        {
            var go = Ui($"Piece{i}", x: i * 100);
            go.tag = "PuzzlePiece";
            Add<Image>(go);
            Add<Button>(go);
            pieces.Add(Add<PuzzlePieceButton>(go, ("initialNumber", new[] { 2, 1, 0 }[i])));
        }
        var jigsaw = Add<SequenceEqualJigSaw>(Ui("Jigsaw"), ("correctOrder", new[] { 0, 1, 2 }));
        var finished = Count(jigsaw.onfinish);
        Load();
        Host.Frame();
        // The jigsaw has gathered all three tagged pieces by the first frame.
        Assert.Equal(3, jigsaw.piecesButtons.Count);

        Button Of(int i) => pieces[i].GetComponent<Button>();
        // The first click tints piece 0 with its selected color. The repeat click keeps it
        // selected, so the click on piece 1 swaps the two.
        Of(0).OnPointerClick(Pointer());
        Assert.Equal(pieces[0].selectedColor, pieces[0].GetComponent<Image>().color);
        Assert.True(Logged("PlayOneShot: sound_Click"));
        Of(0).OnPointerClick(Pointer());
        Of(1).OnPointerClick(Pointer());
        // The swap is animated: piece 0 is still at zero right after the click and reaches x 100
        // within 0.35 s. The numbers are now 1, 2, 0 and the tint is cleared.
        Assert.Equal(Vector2.zero, pieces[0].GetComponent<RectTransform>().anchoredPosition);
        Host.Run(0.35f);
        Assert.Equal(new Vector2(100, 0), pieces[0].GetComponent<RectTransform>().anchoredPosition);
        Assert.Equal((1, 2), (pieces[0].initialNumber, pieces[1].initialNumber));
        Assert.Equal(Color.white, pieces[0].GetComponent<Image>().color);
        Assert.Equal(0, finished());

        // Swapping pieces 0 and 2 gives 0, 2, 1, which does not finish. Swapping 1 and 2 gives 0,
        // 1, 2, and finish fires at once without waiting for the move.
        Of(0).OnPointerClick(Pointer());
        Of(2).OnPointerClick(Pointer());
        Assert.Equal(0, finished());
        Of(1).OnPointerClick(Pointer());
        Of(2).OnPointerClick(Pointer());
        Assert.Equal(1, finished());
    }
}

public class CabinetTests : SceneTest
{
    [Fact]
    public void HandIconOpensTheCabinetContentAndItsExitButtonClosesIt()
    {
        MainCamera();
        // The hand prefab carries a Button, and the content prefab has a CabinetContent plus a
        // child Exit button used to close it.
        var hand = Host.Prefab("Hand");
        hand.AddComponent<RectTransform>();
        hand.AddComponent<Image>();
        hand.AddComponent<Button>();
        var content = Host.Prefab("Content");
        content.AddComponent<RectTransform>();
        var contentEnd = Count(content.AddComponent<CabinetContent>().OnEnd);
        Ui("Exit", content).AddComponent<Button>();

        var parent = Ui("Contents");
        var cabinetImage = Add<Image>(Ui("Cabinet1"));
        var mask = Add<Image>(Ui("Mask"));
        // Cabinet 1 is active by default with a display image and an open clip. Cabinet 2 is
        // inactive and has no display image.
        var first = new CabinetInteractionSystem.CabinetItem { id = 1, displayImageObject = cabinetImage.gameObject, contentPrefab = content,
            handIconLocalPosition = new Vector3(50, 60, 0), openSound = Clip(Globals.sound_opendoor), isActiveByDefault = true };
        var second = new CabinetInteractionSystem.CabinetItem { id = 2, contentPrefab = content, handIconLocalPosition = new Vector3(-50, 0, 0) };
        var system = Add<CabinetInteractionSystem>(Ui("Cabinets"), ("_handIconPrefab", hand), ("_contentParent", parent.transform),
            ("_cabinetList", new List<CabinetInteractionSystem.CabinetItem> { first, second }), ("_sharedMaskObject", mask.gameObject));
        Load();
        var (loaded, cabinetLoaded, unloaded) = (Count(system.onContentLoaded), Count(first.onContentLoaded), Count(system.onContentUnloaded));

        // Cabinet 1's icon is placed at its configured local position, and by 0.6 s it has pulsed
        // above scale 1.
        var icon = parent.transform.GetComponentInChildren<Button>();
        Assert.Equal(new Vector3(50, 60, 0), icon.transform.localPosition);
        Host.Run(0.6f);
        Assert.True(icon.transform.localScale.x > 1f);

        // The clicked icon is gone by the next frame and the open clip plays. The display image
        // stays up for about 1.25 s, then content appears under the contents parent and both load
        // events fire, with the mask off 0.3 s later.
        icon.OnPointerClick(Pointer());
        Host.Frame();
        Assert.True(icon == null);
        Assert.True(cabinetImage.gameObject.activeSelf);
        Assert.True(Logged("Play: sound_opendoor"));
        Host.Run(1.25f);
        Assert.False(cabinetImage.gameObject.activeSelf);
        var opened = Object.FindObjectOfType<CabinetContent>();
        Assert.Same(parent.transform, opened.transform.parent);
        Assert.Equal((1, 1), (loaded(), cabinetLoaded()));
        Host.Run(0.3f);
        Assert.False(mask.gameObject.activeSelf);

        // The exit button shows the display image again briefly. After 0.8 s more, end and unload
        // have each fired once, the content is destroyed, and the mask and display image are
        // hidden.
        opened.GetComponentInChildren<Button>().OnPointerClick(Pointer());
        Host.Run(0.3f);
        Assert.True(cabinetImage.gameObject.activeSelf);
        Host.Run(0.8f);
        Assert.Equal((1, 1), (contentEnd(), unloaded()));
        Assert.True(opened == null);
        Assert.False(mask.gameObject.activeSelf || cabinetImage.gameObject.activeSelf);

        // Activating cabinet 2 spawns its icon at (-50, 0, 0), and deactivating removes it within
        // a frame. Opening the inactive cabinet 2 or the unknown id 99 creates no content, but
        // opening cabinet 1 does.
        system.ActivateCabinet(2);
        Assert.Equal(new Vector3(-50, 0, 0), parent.transform.GetComponentInChildren<Button>().transform.localPosition);
        system.DeactivateCabinet(2);
        Host.Frame();
        Assert.Null(parent.transform.GetComponentInChildren<Button>());
        system.OpenCabinetById(2);
        system.OpenCabinetById(99);
        Host.Run(1.3f);
        Assert.Null(Object.FindObjectOfType<CabinetContent>());
        system.OpenCabinetById(1);
        Host.Run(1.3f);
        Assert.NotNull(Object.FindObjectOfType<CabinetContent>());
    }
}

public class CharacterMapTests : SceneTest
{
    [Fact]
    public void HoverShowsTheMapAndAClickWalksToTheTarget()
    {
        SoundManagerObject();
        var character = Ui("Character").GetComponent<RectTransform>();
        // Jumps last 0.5 s, and the target button sits at x 200.
        var map = Add<CharacterMapController>(Ui("Map"), ("mainCharacter", character), ("floatingMap", Add<Image>(Ui("FloatingMap"))),
            ("midpointIndicator", Add<Image>(Ui("Midpoint"))), ("targetButton", Add<Button>(Ui("Target", x: 200))), ("jumpDuration", 0.5f));
        var finished = Count(map.OnFinish);
        Load();
        Host.Frame();
        var floating = Get<Image>(map, "floatingMap");
        var midpoint = Get<Image>(map, "midpointIndicator");

        // Hovering shows the floating map and raises the character to y 10 within 0.5 s. Leaving
        // hides the map and puts the character back at zero.
        map.OnPointerEnter(Pointer());
        Assert.True(floating.gameObject.activeSelf);
        Host.Run(0.5f);
        Assert.Equal(10f, character.anchoredPosition.y, 1);
        map.OnPointerExit(Pointer());
        Assert.False(floating.gameObject.activeSelf);
        Assert.Equal(Vector2.zero, character.anchoredPosition);

        // A target click plays the step one-shot. The midpoint indicator appears between 0.9 and
        // 1.1 s, and by 2.05 s the character is at (200, 0) with OnFinish fired once.
        Get<Button>(map, "targetButton").OnPointerClick(Pointer());
        Assert.True(Logged("PlayOneShot: sound_stepcastle"));
        Host.Run(0.9f);
        Assert.False(midpoint.gameObject.activeSelf);
        Host.Run(0.2f);
        Assert.True(midpoint.gameObject.activeSelf);
        Host.Run(0.95f);
        Assert.Equal(new Vector2(200, 0), character.anchoredPosition);
        Assert.Equal(1, finished());
        // A hover and exit after arriving leave the character at (200, 0), so the rest position
        // has moved with the walk.
        map.OnPointerEnter(Pointer());
        Host.Run(0.3f);
        map.OnPointerExit(Pointer());
        Assert.Equal(new Vector2(200, 0), character.anchoredPosition);

        var other = Add<Image>(Ui("Other"));
        int faded = 0;
        // faded counts completions of a 3 s fade that must survive the map being destroyed.
        other.DOFade(0, 3f).OnComplete(() => faded++);
        map.OnPointerEnter(Pointer());
        // Destroying the map mid-hover freezes the character's y. The unrelated fade keeps running
        // and does not complete early.
        Object.Destroy(map);
        Host.Frame();
        float y = character.anchoredPosition.y;
        Host.Run(0.2f);
        Assert.Equal(y, character.anchoredPosition.y);
        Assert.True(other.color.a > 0.5f);
        Assert.Equal(0, faded);
    }
}

public class CaptionTests : SceneTest
{
    [Fact]
    public void LinesFillInTurnGroupByGroupThenCompleteAndReplay()
    {
        // Each line pairs a background and a fill image under its group, with a 1 s fill.
        KTVCaptionSystem.LyricLine Line(GameObject group, string name) =>
            new KTVCaptionSystem.LyricLine { backgroundImage = Add<Image>(Ui(name, group)), fillImage = Add<Image>(Ui(name + " fill", group)), fillDuration = 1f };
        var (group1, group2) = (Ui("Group1"), Ui("Group2"));
        var lines1 = new List<KTVCaptionSystem.LyricLine> { Line(group1, "L1"), Line(group1, "L2") };
        var lines2 = new List<KTVCaptionSystem.LyricLine> { Line(group2, "L3") };
        var ktv = Add<KTVCaptionSystem>(Ui("KTV"), ("group1Lines", lines1), ("group2Lines", lines2), ("startDelay", 0.5f));
        var done = Count(ktv.onAllLyricsCompleted);
        Load();
        Host.Frame();
        // After Load each group has a CanvasGroup starting at alpha 0, and fill images are set to
        // the Filled type.
        var (canvas1, canvas2) = (group1.GetComponent<CanvasGroup>(), group2.GetComponent<CanvasGroup>());
        Assert.Equal(0f, canvas1.alpha);
        Assert.Equal(Image.Type.Filled, lines1[0].fillImage.type);

        Host.Run(1f);
        Assert.Equal(1f, canvas1.alpha);
        Assert.Equal(0.5f, lines1[0].fillImage.fillAmount, 1);
        Host.Run(0.75f);
        Assert.Equal(1f, lines1[0].fillImage.fillAmount);
        Assert.Equal(0f, lines1[1].fillImage.fillAmount);
        Host.Run(1.3f);
        Assert.Equal(1f, lines1[1].fillImage.fillAmount);
        // At 3.6 s group 1 has faded out and group 2 is shown. By 5.15 s its single line is done,
        // the all-complete event has fired and group 2 is hidden.
        Host.Run(0.55f);
        Assert.Equal(0f, canvas1.alpha);
        Assert.Equal(1f, canvas2.alpha);
        Host.Run(1.55f);
        Assert.Equal(1, done());
        Assert.Equal(0f, canvas2.alpha);

        ktv.ResetLyrics();
        Assert.Equal(0f, lines2[0].fillImage.fillAmount);
        ktv.TestLyrics();
        Host.Run(0.5f);
        Assert.Equal(0.5f, lines1[0].fillImage.fillAmount, 1);
    }
}

public class HorrorTests : SceneTest
{
    [Fact]
    public void HorrorSequencePlaysFourStagesAtTheirTimesThenCompletes()
    {
        MainCamera();
        var images = new Image[4];
        var stages = new HorrorSequence.StageConfig[4];
        // Each of the four stages targets its own image, and the same loop fills the image array.
        for (int i = 0; i < 4; i++) stages[i] = new HorrorSequence.StageConfig { targetImage = images[i] = Add<Image>(Ui($"Stage{i}")) };
        var sequence = Add<HorrorSequence>(Ui("Horror"), ("_stages", stages), ("_shortSoundEffect", Clip(Globals.sound_ghostscream)), ("_longSoundEffect", Clip(Globals.sound_laughhorri)));
        var done = Count(sequence.OnCompleteEvents);
        // A sequence with only two stages logs the four-element error and is disabled by Load.
        var broken = Add<HorrorSequence>(Ui("Broken"), ("_stages", new HorrorSequence.StageConfig[2]));
        Load();
        Assert.True(Logged("阶段配置必须包含4个元素", LogType.Error));
        Assert.False(broken.enabled);
        Assert.All(images, i => Assert.False(i.gameObject.activeSelf));

        // Stage 0 appears within 2/60 s, and by about 0.28 s it is mostly opaque with the short
        // scream at volume 0.8.
        Host.Run(2 / 60f);
        Assert.True(images[0].gameObject.activeSelf);
        Host.Run(0.25f);
        Assert.True(images[0].color.a > 0.8f);
        Assert.True(Logged("Play: sound_ghostscream volume 0.8"));
        // By about 0.38 s stage 1 is shown and stage 0's image destroyed. By about 0.98 s stage 2
        // shows with the long laugh at volume 1, while stage 1's image still exists.
        Host.Run(0.1f);
        Assert.True(images[1].gameObject.activeSelf);
        Assert.True(images[0] == null);
        Host.Run(0.6f);
        Assert.True(images[2].gameObject.activeSelf && images[1] != null);
        Assert.True(Logged("Play: sound_laughhorri volume 1"));
        // By about 1.88 s stage 2 is destroyed and stage 3 shown. Stage 3 is opaque at 2.23 s, but
        // completion fires only by 2.33 s.
        Host.Run(0.9f);
        Assert.True(images[2] == null);
        Assert.True(images[3].gameObject.activeSelf);
        Assert.Equal(0, done());
        Host.Run(0.35f);
        Assert.Equal(1f, images[3].color.a);
        Assert.Equal(0, done());
        Host.Run(0.1f);
        Assert.Equal(1, done());
    }

    [Fact]
    public void HorrorImageAnimationShowsAndHidesInTurnAndStopsWithoutCompleting()
    {
        MainCamera();
        var (a, b, c) = (Add<Image>(Ui("A")), Add<Image>(Ui("B")), Add<Image>(Ui("C")));
        // The assertions fit a timeline in which A shows at 0.5 s with a sound and B at 1.0 s. A
        // hides at 1.2 s, C shows at 1.4 s and B hides at 2.4 s.
        var items = new List<HorrorImageAnimation.ImageAnimationItem>
        {
            new HorrorImageAnimation.ImageAnimationItem { imageToShow = a, showDelay = 0.5f, showSound = Clip() },
            new HorrorImageAnimation.ImageAnimationItem { imageToShow = b, showDelay = 0.5f, imageToHide = a, hideDelay = 0.2f },
            new HorrorImageAnimation.ImageAnimationItem { imageToShow = c, showDelay = 0.2f, imageToHide = b, hideDelay = 1f },
        };
        var anim = Add<HorrorImageAnimation>(Ui("Anim"), ("animationSequence", items));
        var (started, completed) = (Count(anim.onSequenceStart), Count(anim.onSequenceComplete));
        Load();

        // Starting again while running is ignored, so the start event counts once.
        anim.StartAnimationSequence();
        anim.StartAnimationSequence();
        Assert.Equal(1, started());
        Assert.False(a.gameObject.activeSelf);
        Host.Run(0.55f);
        Assert.True(a.gameObject.activeSelf);
        Assert.True(Logged("Play: sound_Click"));
        Host.Run(0.75f);
        Assert.False(a.gameObject.activeSelf);
        Assert.True(b.gameObject.activeSelf);
        Host.Run(0.25f);
        Assert.True(c.gameObject.activeSelf && b.gameObject.activeSelf);
        Host.Run(1.05f);
        Assert.False(b.gameObject.activeSelf);
        Assert.Equal(1, completed());

        // Stopping 0.3 s into a rerun leaves A hidden, since its 0.5 s delay never elapses. The
        // complete event is not raised, so the counts end at two starts and one completion.
        anim.StartAnimationSequence();
        Host.Run(0.3f);
        anim.StopAnimationSequence();
        Host.Run(3f);
        Assert.False(a.gameObject.activeSelf);
        Assert.Equal((2, 1), (started(), completed()));
    }
}
