/*
 * Tests a boss fight controller by building its whole UI in code: a camera, named UI objects for
 * the boss, its health slider, error, victory and hint images, the auto and hint buttons, five
 * element charm buttons with masks and effect images, and eight sound clips, each set on the
 * controller field of the same name. Each test then clicks through OnPointerClick, advances
 * simulated time with Host.Run and checks health values, active flags, colours, charm positions
 * and how often the controller's events fired. Fixed Random seeds make the hard and master mode
 * shuffles repeatable.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BossFightTests : SceneTest
{
    static readonly string[] elements = { "wood", "fire", "earth", "metal", "water" };

    /// <summary>
    /// Extra settings are applied after every default field, so a test can override any of them;
    /// Load and one Host.Frame then let the controller start before it is returned.
    /// </summary>
    BossFightController Fight(params (string field, object value)[] settings)
    {
        MainCamera();
        var charms = Ui("Charms");
        var fight = Add<BossFightController>(Ui("Fight"), ("bossBody", Add<Image>(Ui("Boss"))), ("bossHealthSlider", Add<Slider>(Ui("BossHealth"))),
            ("errorText", Add<TMPro.TMP_Text>(Ui("Error"))), ("victoryImage", Add<Image>(Ui("Victory"))), ("autoButton", Add<Button>(Ui("Auto"))),
            ("hintButton", Add<Button>(Ui("Hint"))), ("hintImage", Add<Image>(Ui("HintImage"))));
        for (int i = 0; i < 5; i++)
        {
            var button = Add<Button>(Ui(elements[i], charms, x: i * 100));
            Add<Image>(button.gameObject);
            Set(fight, elements[i] + "Button", button);
            Set(fight, elements[i] + "Mask", Add<Image>(Ui(elements[i] + " mask")));
            Set(fight, elements[i] + "Effect", Add<Image>(Ui(elements[i] + " effect")));
        }
        foreach (var sound in new[] { "correctSound", "errorSound", "hitSound", "deathSound", "charmEffectSound", "playerHitSound", "playerDeathSound", "charmMoveSound" })
            Set(fight, sound, Clip());
        foreach (var (field, value) in settings) Set(fight, field, value);
        Load();
        Host.Frame();
        return fight;
    }

    /// <summary>
    /// Reads a public field by composed name, so element 3 gives metalButton; GetField without
    /// binding flags finds public fields only, and for any other field it returns null and GetValue
    /// throws.
    /// </summary>
    static Button Charm(BossFightController fight, int element) => (Button)typeof(BossFightController).GetField(elements[element] + "Button").GetValue(fight);
    static Image Mask(BossFightController fight, int element) => (Image)typeof(BossFightController).GetField(elements[element] + "Mask").GetValue(fight);

    [Fact]
    public void RightCharmsWearTheBossDownWrongOnesShowTheErrorAndAutoFightFinishes()
    {
        var fight = Fight();
        var (defeated, autoDone) = (Count(fight.onBossDefeated), Count(fight.onAutoFightFinished));
        Assert.True(Mask(fight, 0).gameObject.activeSelf);

        // The fight rejects this click: the error text shows at once and has hidden itself by 1.55
        // s, with the boss still at 100.
        Charm(fight, 0).OnPointerClick(Pointer());     // wood against a wood boss
        Assert.True(fight.errorText.gameObject.activeSelf);
        Host.Run(1.55f);
        Assert.False(fight.errorText.gameObject.activeSelf);
        Assert.Equal(100f, fight.bossHealthSlider.value);

        // The hit takes 100 down to 70, and the active mask moves from the wood charm to the fire
        // charm.
        Charm(fight, 3).OnPointerClick(Pointer());     // metal beats wood
        Host.Run(0.3f);
        Assert.True(fight.metalEffect.gameObject.activeSelf);
        Host.Run(0.9f);
        Assert.Equal(70f, fight.bossHealthSlider.value, 1);
        Assert.False(Mask(fight, 0).gameObject.activeSelf);
        Assert.True(Mask(fight, 1).gameObject.activeSelf);

        fight.hintButton.OnPointerClick(Pointer());
        Host.Run(0.55f);
        Assert.Equal(1f, fight.hintImage.color.a);
        fight.hintButton.OnPointerClick(Pointer());
        Host.Run(0.55f);
        Assert.False(fight.hintImage.gameObject.activeSelf);

        fight.autoButton.OnPointerClick(Pointer());
        // The auto fight ends within 4.5 s with the boss at 0 and its slider hidden, but
        // onBossDefeated fires only within the next 3.5 s, once the boss has faded out.
        Host.Run(4.5f);
        Assert.Equal(1, autoDone());
        Assert.Equal(0f, fight.bossHealthSlider.value);
        Assert.False(fight.bossHealthSlider.gameObject.activeSelf);
        Assert.Equal(0, defeated());
        Host.Run(3.5f);
        Assert.Equal(0f, fight.bossBody.color.a);
        Assert.True(fight.victoryImage.gameObject.activeSelf);
        Assert.Equal(1, defeated());
    }

    [Fact]
    public void HardModeBossHitsBackReshufflesAndKillsThePlayerUntilRetry()
    {
        UnityEngine.Random.InitState(1);
        var fight = Fight(("hardMode", true), ("playerAvatar", Add<Image>(Ui("Player"))), ("playerHealthSlider", Add<Slider>(Ui("PlayerHealth"))),
            ("playerDeathImage", Add<Image>(Ui("Dead"))), ("retryButton", Add<Button>(Ui("Retry"))), ("bossAttackDamage", 60));
        var defeated = Count(fight.onPlayerDefeated);
        var before = Enumerable.Range(0, 5).Select(i => Charm(fight, i).transform.localPosition).ToArray();

        // In hard mode a rejected click makes the boss hit back: the avatar is red by 1.55 s, and
        // by 2.55 s damage 60 leaves the player at 100 - 60 = 40.
        Charm(fight, 1).OnPointerClick(Pointer());
        Host.Run(1.55f);
        Assert.Equal(Color.red, fight.playerAvatar.color);
        Host.Run(1.0f);
        Assert.Equal(40f, fight.playerHealthSlider.value, 1);
        // The charms must hold the same five positions in a new assignment, which comparing the
        // x-sorted lists checks.
        var after = Enumerable.Range(0, 5).Select(i => Charm(fight, i).transform.localPosition).ToArray();
        Assert.NotEqual(before, after);
        Assert.Equal(before.OrderBy(p => p.x), after.OrderBy(p => p.x));

        // A second rejected click takes 40 - 60 below zero, so the player is defeated once, and a
        // charm clicked after that leaves the boss at 100.
        Charm(fight, 1).OnPointerClick(Pointer());
        Host.Run(2.5f);
        Assert.Equal(1, defeated());
        Assert.True(fight.playerDeathImage.gameObject.activeSelf && fight.retryButton.gameObject.activeSelf);
        Charm(fight, 3).OnPointerClick(Pointer());
        Host.Run(1.5f);
        Assert.Equal(100f, fight.bossHealthSlider.value);

        fight.retryButton.OnPointerClick(Pointer());
        Assert.False(fight.playerDeathImage.gameObject.activeSelf);
        Assert.Equal(100f, fight.playerHealthSlider.value);
        Assert.Equal(before, Enumerable.Range(0, 5).Select(i => Charm(fight, i).transform.localPosition).ToArray());
    }

    [Fact]
    public void MasterModeScrollsTheCharmsFromTheThirdHitAndHitsHarderAfterIt()
    {
        UnityEngine.Random.InitState(2);
        var fight = Fight(("hardMode", true), ("masterMode", true), ("playerAvatar", Add<Image>(Ui("Player"))),
            ("damagePerHit", 10), ("masterModeDamage", 40), ("charmMovementDuration", 0.5f));
        // The charms the fight accepts, in order: metal, water, wood, fire.
        int[] right = { 3, 4, 0, 1 };

        for (int hit = 0; hit < 3; hit++)
        {
            Charm(fight, right[hit]).OnPointerClick(Pointer());
            // The third wait is shorter, 1.45 s, to check the state right after the third hit: 10
            // damage per hit gives 100 - 3 * 10 = 70.
            Host.Run(hit < 2 ? 1.6f : 1.45f);
        }
        Assert.Equal(70f, fight.bossHealthSlider.value, 1);
        Assert.Equal(1.2f, Charm(fight, 0).transform.localScale.x, 1);
        // With charmMovementDuration 0.5, charm 0 moves 50 units left within the next 0.5 s.
        Host.Run(0.6f);
        float x = Charm(fight, 0).transform.localPosition.x;
        Host.Run(0.5f);
        Assert.Equal(x - 50f, Charm(fight, 0).transform.localPosition.x, 0);

        // The fourth hit uses masterModeDamage, 70 - 40 = 30.
        Charm(fight, right[3]).OnPointerClick(Pointer());
        Host.Run(1.6f);
        Assert.Equal(30f, fight.bossHealthSlider.value, 1);
    }
}
