/*
 * Runs a five-element boss fight on UI images, driven by the charm buttons, the auto-fight button
 * and the hint button. The boss shows one element mask at a time, following bossSequence. A charm
 * click is judged by a counter cycle. A correct charm plays effects, deals damage and moves on to
 * the next element. A wrong charm shows error text and, in hard mode, lets the boss strike back at
 * the player. The isProcessing flag blocks new clicks while a coroutine is handling an attack.
 * Hard mode shuffles the button positions after each exchange. Master mode works only together
 * with hard mode: it raises damage from the fourth correct hit and makes the charms scroll, with
 * Update moving them. Start must build the component arrays before InitializeGame runs.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;

/// <summary>
/// Fields under the headers are assigned in the Inspector. Most optional references are
/// null-checked, but bossHealthSlider and bossSequence are used directly in Start and
/// InitializeGame, so they must be set.
/// </summary>
public class BossFightController : MonoBehaviour
{
    [Header("UI 元素")]
    [Tooltip("背景图片")]
    public Image background;
    [Tooltip("Boss身体图片")]
    public Image bossBody;
    [Tooltip("Boss血量条")]
    public Slider bossHealthSlider;
    [Tooltip("错误提示文本")]
    public TMP_Text errorText;
    [Tooltip("胜利图片")]
    public Image victoryImage;

    [Header("Boss属性蒙版")]
    [Tooltip("木属性蒙版")]
    public Image woodMask;
    [Tooltip("火属性蒙版")]
    public Image fireMask;
    [Tooltip("土属性蒙版")]
    public Image earthMask;
    [Tooltip("金属性蒙版")]
    public Image metalMask;
    [Tooltip("水属性蒙版")]
    public Image waterMask;

    [Header("玩家符咒按钮")]
    [Tooltip("木属性符咒按钮")]
    public Button woodButton;
    [Tooltip("火属性符咒按钮")]
    public Button fireButton;
    [Tooltip("土属性符咒按钮")]
    public Button earthButton;
    [Tooltip("金属性符咒按钮")]
    public Button metalButton;
    [Tooltip("水属性符咒按钮")]
    public Button waterButton;

    [Header("符咒特效图片")]
    [Tooltip("木属性特效")]
    public Image woodEffect;
    [Tooltip("火属性特效")]
    public Image fireEffect;
    [Tooltip("土属性特效")]
    public Image earthEffect;
    [Tooltip("金属性特效")]
    public Image metalEffect;
    [Tooltip("水属性特效")]
    public Image waterEffect;

    [Header("困难模式设置")]
    [Tooltip("是否启用困难模式")]
    public bool hardMode = false;
    [Tooltip("主角头像 - 困难模式下必须配置")]
    public Image playerAvatar;
    [Tooltip("主角血量条 - 困难模式下可选")]
    public Slider playerHealthSlider;
    [Tooltip("Boss攻击特效 - 困难模式下可选")]
    public Image bossAttackEffect;
    [Tooltip("Boss攻击伤害值 - 困难模式下有效")]
    public int bossAttackDamage = 20;
    [Tooltip("主角死亡图片 - 困难模式下可选")]
    public Image playerDeathImage;
    [Tooltip("重来按钮 - 困难模式下可选")]
    public Button retryButton;

    [Header("大师模式设置")]
    [Tooltip("是否启用大师模式（需先启用困难模式）")]
    public bool masterMode = false;
    [Tooltip("按钮互换动画时间")]
    public float buttonSwapDuration = 0.5f;
    [Tooltip("大师模式下第四次及之后的攻击伤害")]
    public int masterModeDamage = 20;
    [Tooltip("Boss尸体图片 - 大师模式下可选")]
    public Image bossCorpseImage; // 大师版专用Boss尸体图片
    [Tooltip("符咒移动速度（像素/秒）")]
    public float charmMoveSpeed = 100f;
    [Tooltip("符咒移动动画时间")]
    public float charmMovementDuration = 1f;
    [Tooltip("符咒开始移动音效")]
    public AudioClip charmMoveSound;

    [Header("音效设置")]
    [Tooltip("正确攻击音效")]
    public AudioClip correctSound;
    [Tooltip("错误攻击音效")]
    public AudioClip errorSound;
    [Tooltip("受击音效")]
    public AudioClip hitSound;
    [Tooltip("死亡音效")]
    public AudioClip deathSound;
    [Tooltip("符咒特效音效")]
    public AudioClip charmEffectSound;
    [Tooltip("主角受击音效 - 困难模式下可选")]
    public AudioClip playerHitSound;
    [Tooltip("主角死亡音效 - 困难模式下可选")]
    public AudioClip playerDeathSound;
    [Tooltip("全局音量大小"), Range(0, 1)]
    public float soundVolume = 0.7f;
    [Tooltip("简化动画效果")]
    public bool simplifyAnimations = false; // 不简化动画（可选优化）

    [Header("游戏设置")]
    [Tooltip("每次正确攻击造成的伤害（前三次）"), Range(10, 100)]
    public int damagePerHit = 30;
    [Tooltip("错误提示显示时间")]
    public float errorDisplayTime = 1.5f;
    [Tooltip("Boss死亡后停留时间")]
    public float bossDeathDelay = 1f;
    [Tooltip("胜利图片淡入时间")]
    public float victoryFadeTime = 0.8f;
    [Tooltip("符咒淡入淡出时间")]
    public float charmFadeTime = 0.3f;
    [Tooltip("Boss闪白时间")]
    public float bossFlashTime = 0.1f;
    [Tooltip("Boss属性序列 (0=木,1=火,2=土,3=金,4=水)")]
    public int[] bossSequence = new int[] { 0, 1, 2, 3, 4 };

    [Header("性能优化")]
    [Tooltip("启用性能优化")]
    public bool enablePerformanceOptimization = true;

    [Header("自动战斗和提示")]
    [Tooltip("自动战斗按钮")]
    public Button autoButton;
    [Tooltip("提示按钮")]
    public Button hintButton;
    [Tooltip("提示图片")]
    public Image hintImage;
    [Tooltip("提示图片淡入淡出时间")]
    public float hintFadeTime = 0.5f;

    [Header("事件")]
    [Tooltip("Boss被击败时触发的事件")]
    public UnityEvent onBossDefeated;
    [Tooltip("玩家死亡时触发的事件 - 困难模式下可选")]
    public UnityEvent onPlayerDefeated;
    [Tooltip("自动战斗完成时触发的事件")]
    public UnityEvent onAutoFightFinished;

    /// <summary>
    /// Kept in 0–100 to match the slider range; only HandleCorrectAttack lowers it, and
    /// InitializeGame restores it.
    /// </summary>
    private float currentBossHealth = 100f;
    private float currentPlayerHealth = 100f;
    /// <summary>
    /// Position in bossSequence of the element the boss currently shows.
    /// </summary>
    private int currentSequenceIndex = 0;
    /// <summary>
    /// Set at the start of each attack handler and cleared when it finishes. OnCharmButtonClicked
    /// ignores input while it is set, and after the boss dies it is never cleared.
    /// </summary>
    private bool isProcessing = false;
    /// <summary>
    /// Restored after each white flash, and used as the tint of the corpse image.
    /// </summary>
    private Color originalBossBodyColor; // 保存Boss身体原始颜色
    /// <summary>
    /// Captured in InitializeGame and restored after the red hit flash on the player avatar.
    /// </summary>
    private Color originalPlayerColor;

    // 大师模式相关
    private int correctAttackCount = 0;

    // 自动战斗相关
    private bool isAutoFighting = false;

    // 提示相关
    private bool isHintVisible = false;
    /// <summary>
    /// Kept so a new hint click can kill a fade that is still running before starting the opposite
    /// one.
    /// </summary>
    private Tween hintTween;

    // 性能优化相关
    private Image[] masks;
    /// <summary>
    /// The arrays below are indexed by Element value: slot 0 is wood and slot 4 is water.
    /// </summary>
    private Button[] buttons;
    private Image[] effects;
    private Sequence effectSequence;
    private Tween bossHealthTween;
    /// <summary>
    /// Each health tween is stored so that a newer change can kill the older tween before starting
    /// its own.
    /// </summary>
    private Tween playerHealthTween;

    // 按钮布局相关
    private Vector2[] buttonOriginalPositions;
    /// <summary>
    /// Stops a second shuffle from starting while a swap animation is still running.
    /// </summary>
    private bool isRearrangingButtons = false;

    // 符咒移动相关
    private bool areCharmsMoving = false;
    /// <summary>
    /// These are captured once in Start, so later resolution changes do not update them.
    /// </summary>
    private float screenWidth;
    private Vector2 screenCenter;
    private float totalScrollWidth;
    private float charmSpacing;

    /// <summary>
    /// Builds the arrays in Element order and records each button's starting position before any
    /// shuffle, so ResetButtonPositions can restore it. It then wires the auto and hint buttons and
    /// calls InitializeGame, which loops over these arrays.
    /// </summary>
    private void Start()
    {
        // 初始化数组
        masks = new Image[] { woodMask, fireMask, earthMask, metalMask, waterMask };
        buttons = new Button[] { woodButton, fireButton, earthButton, metalButton, waterButton };
        effects = new Image[] { woodEffect, fireEffect, earthEffect, metalEffect, waterEffect };
        // Boss血量设置
        bossHealthSlider.minValue = 0;
        bossHealthSlider.maxValue = 100;
        bossHealthSlider.value = 100;

        // 初始化按钮原始位置
        buttonOriginalPositions = new Vector2[buttons.Length];
        for (int i = 0; i < buttons.Length; i++)
        {
            if (buttons[i] != null)
            {
                // A null button leaves its entry as Vector2.zero; ResetButtonPositions skips null
                // buttons anyway.
                buttonOriginalPositions[i] = buttons[i].GetComponent<RectTransform>().anchoredPosition;
            }
        }

        // 缓存屏幕尺寸
        screenWidth = Screen.width;
        // Screen.width and Screen.height are ints, so this is integer division; a 1921-pixel-wide
        // screen gives a center x of 960.
        screenCenter = new Vector2(Screen.width / 2, Screen.height / 2);
        // The scroll band is twice the screen width, centered on the screen. For a width of 1920
        // it runs from x = -960 to x = 2880, so part of it always lies off screen.
        totalScrollWidth = screenWidth * 2;

        // 确保提示图片初始为可见并完全透明
        if (hintImage != null)
        {
            hintImage.gameObject.SetActive(true);
            // The image stays active with alpha 0 so that the first hint click can fade it in from
            // transparent.
            hintImage.color = new Color(hintImage.color.r, hintImage.color.g, hintImage.color.b, 0f);
        }

        // 为自动战斗按钮添加监听器
        if (autoButton != null)
        {
            // RemoveAllListeners drops only listeners added from script, so a second registration
            // cannot stack duplicate handlers; listeners set in the Inspector stay.
            autoButton.onClick.RemoveAllListeners();
            autoButton.onClick.AddListener(OnAutoButtonClicked);
        }

        // 为提示按钮添加监听器
        if (hintButton != null)
        {
            hintButton.onClick.RemoveAllListeners();
            hintButton.onClick.AddListener(OnHintButtonClicked);
        }

        InitializeGame();
    }

    /// <summary>
    /// Shared by Start and ResetGame. It restores health, the sequence position and the counters,
    /// sets the mode-specific UI, shows the first mask, rebinds the charm buttons and puts them
    /// back in their recorded places.
    /// </summary>
    private void InitializeGame()
    {
        // 设置Boss血量
        currentBossHealth = 100f;
        bossHealthSlider.value = currentBossHealth;
        currentSequenceIndex = 0;
        correctAttackCount = 0;
        areCharmsMoving = false;
        // Lets a new auto fight start after a reset.
        isAutoFighting = false; // 重置自动战斗状态

        // 设置血量条不可交互
        bossHealthSlider.interactable = false;
        if (playerHealthSlider != null)
        {
            playerHealthSlider.interactable = false;
        }

        // 初始化困难模式UI
        if (hardMode)
        {
            // 设置主角血量
            currentPlayerHealth = 100f;

            if (playerHealthSlider != null)
            {
                playerHealthSlider.minValue = 0;
                playerHealthSlider.maxValue = 100;
                playerHealthSlider.value = currentPlayerHealth;
                playerHealthSlider.gameObject.SetActive(true);
            }

            // 初始化主角头像
            if (playerAvatar != null)
            {
                playerAvatar.gameObject.SetActive(true);
                // Read here so that HandleBossCounterAttack can undo its red flash.
                originalPlayerColor = playerAvatar.color;
            }
            else
            {
                // The fight still runs without an avatar; only the hit flash is skipped.
                Debug.LogError("困难模式需要配置主角头像！");
            }

            // 隐藏死亡图片和重来按钮
            if (playerDeathImage != null)
            {
                playerDeathImage.gameObject.SetActive(false);
            }

            if (retryButton != null)
            {
                retryButton.gameObject.SetActive(false);
            }
        }
        else
        {
            // 非困难模式隐藏不必要的UI
            if (playerAvatar != null)
            {
                playerAvatar.gameObject.SetActive(false);
            }

            if (playerHealthSlider != null)
            {
                playerHealthSlider.gameObject.SetActive(false);
            }
        }

        // 隐藏所有元素
        foreach (Image effect in effects)
        {
            if (effect != null)
            {
                effect.gameObject.SetActive(false);
                // Resets to opaque white because earlier fades leave effect alpha at 0.
                effect.color = Color.white;
            }
        }

        // 初始化错误文本
        if (errorText != null)
        {
            errorText.gameObject.SetActive(false);
            // HandleWrongAttack fades this text to alpha 0, so full red is restored here.
            errorText.color = Color.red;
        }

        // 初始化胜利图片
        if (victoryImage != null)
        {
            victoryImage.gameObject.SetActive(false);
            victoryImage.color = Color.white;
        }

        // 隐藏Boss攻击特效
        if (bossAttackEffect != null)
        {
            bossAttackEffect.gameObject.SetActive(false);
        }

        // 隐藏Boss尸体图片
        if (bossCorpseImage != null)
        {
            bossCorpseImage.gameObject.SetActive(false);
        }

        // 隐藏所有蒙版
        foreach (Image mask in masks)
        {
            if (mask != null)
            {
                mask.gameObject.SetActive(false);
            }
        }

        // 显示第一个蒙版（根据Boss序列）
        if (bossSequence.Length > 0)
        {
            // Only the mask of the first element starts visible; every other mask was hidden by
            // the loop above.
            int firstElement = bossSequence[0];
            if (firstElement < masks.Length && masks[firstElement] != null)
            {
                masks[firstElement].gameObject.SetActive(true);
            }
            else
            {
                Debug.LogError($"未配置属性 {firstElement} 的蒙版图片");
            }
        }

        // 设置Boss初始状态
        if (bossBody != null)
        {
            originalBossBodyColor = bossBody.color;
        }

        // 初始化按钮事件
        for (int i = 0; i < buttons.Length; i++)
        {
            if (buttons[i] != null)
            {
                // A copy is needed because the lambda would otherwise capture the shared loop
                // variable and every button would report buttons.Length.
                int elementIndex = i;
                buttons[i].onClick.RemoveAllListeners();
                buttons[i].onClick.AddListener(() => OnCharmButtonClicked(elementIndex));
            }
        }

        // 设置重来按钮事件
        if (retryButton != null)
        {
            retryButton.onClick.RemoveAllListeners();
            // The retry button restarts the whole fight through ResetGame.
            retryButton.onClick.AddListener(ResetGame);
        }

        // 重置按钮位置
        ResetButtonPositions();

        // 重置自动战斗按钮状态
        if (autoButton != null)
        {
            // AutoFight leaves this button disabled when it ends; only a reset turns it back on.
            autoButton.interactable = true;
        }
    }

    // 自动战斗按钮点击事件
    private void OnAutoButtonClicked()
    {
        // Refuses to start while an attack is running, after the boss is dead, or while an auto
        // fight is already going.
        if (isProcessing || currentBossHealth <= 0 || isAutoFighting) return;

        // 禁用自动战斗按钮
        if (autoButton != null)
        {
            autoButton.interactable = false;
        }

        // 开始自动战斗（无限循环直到Boss被打败）
        isAutoFighting = true;
        StartCoroutine(AutoFight());
    }

    // 自动战斗协程
    private IEnumerator AutoFight()
    {
        // 根据Boss当前元素选择正确的符咒
        while (currentBossHealth > 0 && !isProcessing)
        {
            // Reads the boss's current element, then looks up the charm index that counters it.
            Element bossElement = (Element)bossSequence[currentSequenceIndex];
            int correctIndex = FindCorrectElementIndex(bossElement);

            // FindCorrectElementIndex returns -1 only for values outside the enum, which breaks
            // the loop with an error.
            if (correctIndex >= 0)
            {
                // 触发正确攻击
                OnCharmButtonClicked(correctIndex);

                // 等待攻击处理完成 (a killing blow leaves isProcessing set)
                yield return new WaitUntil(() => !isProcessing || currentBossHealth <= 0);

                // 等待一小段时间让进度条稳定
                yield return new WaitForSeconds(0.3f);
            }
            else
            {
                Debug.LogError("找不到正确的元素!");
                break;
            }
        }

        // 自动战斗完成 - 触发完成事件
        if (onAutoFightFinished != null)
        {
            // For a win, this fires about 0.3 seconds after the killing blow, while
            // HandleBossDeath is still playing its flashes and fades.
            onAutoFightFinished.Invoke();
        }

        // 不自动启用自动战斗按钮，保持禁用状态
        isAutoFighting = false;
    }

    // 查找正确的元素索引
    private int FindCorrectElementIndex(Element bossElement)
    {
        // Inverse of IsCorrectElement. For example, a Fire boss (1) returns 4 (Water), and
        // IsCorrectElement(Water, Fire) is true.
        switch (bossElement)
        {
            case Element.Wood:
                return 3; // 金克木
            case Element.Fire:
                return 4; // 水克火
            case Element.Earth:
                return 0; // 木克土
            case Element.Metal:
                return 1; // 火克金
            case Element.Water:
                return 2; // 土克水
            default:
                return -1;
        }
    }

    // 提示按钮点击事件
    private void OnHintButtonClicked()
    {
        if (hintImage == null) return;

        // 停止当前动画
        if (hintTween != null && hintTween.IsActive())
        {
            // Killing the running fade keeps a pending fade-out OnComplete from deactivating the
            // image after a fade-in has started.
            hintTween.Kill();
        }

        if (isHintVisible)
        {
            // 淡出
            hintTween = hintImage.DOFade(0f, hintFadeTime)
                .SetEase(Ease.InOutSine)
                .OnComplete(() =>
                {
                    // Deactivated only after the fade-out finishes, so the image stays visible
                    // while it fades.
                    hintImage.gameObject.SetActive(false);
                });
        }
        else
        {
            // 淡入
            hintImage.gameObject.SetActive(true);
            hintTween = hintImage.DOFade(1f, hintFadeTime)
                .SetEase(Ease.InOutSine);
        }

        // The flag flips at once, not when the tween ends, so a fast second click reverses the
        // current fade.
        isHintVisible = !isHintVisible;
    }

    /// <summary>
    /// Public so that other code can call it as well as the retry button. It clears the death UI
    /// and the hint state, then calls InitializeGame.
    /// </summary>
    public void ResetGame()
    {
        // 隐藏死亡图片和重来按钮
        if (playerDeathImage != null)
        {
            playerDeathImage.gameObject.SetActive(false);
        }

        if (retryButton != null)
        {
            retryButton.gameObject.SetActive(false);
        }

        // 重置提示状态
        if (hintImage != null)
        {
            // 停止当前动画
            if (hintTween != null && hintTween.IsActive())
            {
                hintTween.Kill();
            }

            // 隐藏提示图片
            hintImage.gameObject.SetActive(false);
            isHintVisible = false;
        }

        // 重新初始化游戏
        InitializeGame();
    }

    // 重置按钮位置
    private void ResetButtonPositions()
    {
        // Sets each button back to the position recorded in Start and to unit scale.
        for (int i = 0; i < buttons.Length; i++)
        {
            if (buttons[i] != null)
            {
                RectTransform rt = buttons[i].GetComponent<RectTransform>();
                rt.anchoredPosition = buttonOriginalPositions[i];
                rt.localScale = Vector3.one;
            }
        }
    }

    // 困难模式下重新排列按钮
    private void RearrangeButtons()
    {
        // Skipped outside hard mode, during a swap, and while charms are scrolling, because Update
        // is then setting the positions.
        if (!hardMode || isRearrangingButtons || areCharmsMoving)
        {
            return;
        }

        isRearrangingButtons = true;

        // 创建随机顺序
        List<Vector2> shuffledPositions = new List<Vector2>();
        // Collects the current positions rather than the originals from Start, so each shuffle
        // starts from wherever the last one left the buttons.
        foreach (Button button in buttons)
        {
            if (button != null)
            {
                shuffledPositions.Add(button.GetComponent<RectTransform>().anchoredPosition);
            }
        }

        // 洗牌算法
        Shuffle(shuffledPositions);

        // 执行动画
        Sequence swapSequence = DOTween.Sequence();
        // Button i moves to shuffled entry i. Joining all the moves in one Sequence makes them run
        // at the same time.
        for (int i = 0; i < buttons.Length; i++)
        {
            if (buttons[i] != null)
            {
                RectTransform rt = buttons[i].GetComponent<RectTransform>();
                swapSequence.Join(
                    rt.DOAnchorPos(shuffledPositions[i], buttonSwapDuration)
                        .SetEase(Ease.InOutQuad)
                );
            }
        }

        swapSequence.OnComplete(() =>
        {
            // Clearing the guard only on completion allows the next shuffle once every button has
            // arrived.
            isRearrangingButtons = false;
        });
    }

    // 洗牌算法
    private void Shuffle<T>(List<T> list)
    {
        // Fisher–Yates shuffle. Random.Range(int, int) excludes its upper bound, so count + 1 lets
        // an element stay where it is. For five items, count takes 4, 3, 2, 1, with picks from
        // 0–4, 0–3, 0–2 and 0–1.
        int count = list.Count;
        while (count > 1)
        {
            count--;
            int randomIndex = Random.Range(0, count + 1);
            T temp = list[randomIndex];
            list[randomIndex] = list[count];
            list[count] = temp;
        }
    }

    /// <summary>
    /// Single entry point for both player clicks and AutoFight. It drops input while busy, after
    /// the boss dies, or after the player dies in hard mode.
    /// </summary>
    private void OnCharmButtonClicked(int elementIndex)
    {
        if (isProcessing) return;
        if (currentBossHealth <= 0) return;
        if (hardMode && currentPlayerHealth <= 0) return;

        // 禁用所有按钮（防止连击）
        foreach (Button button in buttons)
        {
            if (button != null)
            {
                // Disabled here; HandleCorrectAttack and HandleWrongAttack enable the buttons
                // again when they finish.
                button.interactable = false;
            }
        }

        // 判断是否正确
        Element playerElement = (Element)elementIndex;
        // The cast relies on bossSequence values matching the Element numbering.
        Element bossElement = (Element)bossSequence[currentSequenceIndex];

        if (IsCorrectElement(playerElement, bossElement))
        {
            StartCoroutine(HandleCorrectAttack(elementIndex));
        }
        else
        {
            StartCoroutine(HandleWrongAttack());
        }
    }

    /// <summary>
    /// Counter cycle: Wood beats Earth, Fire beats Metal, Earth beats Water, Metal beats Wood,
    /// Water beats Fire. Any other pairing, including the same element, is wrong.
    /// </summary>
    private bool IsCorrectElement(Element player, Element boss)
    {
        switch (player)
        {
            case Element.Wood: return boss == Element.Earth;
            case Element.Fire: return boss == Element.Metal;
            case Element.Earth: return boss == Element.Water;
            case Element.Metal: return boss == Element.Wood;
            case Element.Water: return boss == Element.Fire;
            default: return false;
        }
    }

    /// <summary>
    /// Coroutine run for a correct charm. It plays the charm effect, flashes the boss, applies
    /// damage and tweens the slider. After that it either starts the death sequence or advances the
    /// mask, and in the modes that use them it triggers the shuffle and charm movement.
    /// </summary>
    private IEnumerator HandleCorrectAttack(int elementIndex)
    {
        isProcessing = true;

        // 大师模式：增加正确攻击计数
        if (masterMode && hardMode)
        {
            // Counted only when master and hard mode are both on; this count selects the damage
            // and starts charm movement.
            correctAttackCount++;
        }

        // 播放音效
        AudioSource.PlayClipAtPoint(correctSound, Camera.main.transform.position, soundVolume);

        // 淡出所有按钮
        foreach (Button button in buttons)
        {
            if (button != null)
            {
                // With performance optimization on, the buttons vanish at once instead of fading
                // over charmFadeTime.
                FadeButton(button, 0f, charmFadeTime);
                button.interactable = false;
            }
        }

        // 显示特效
        if (elementIndex < effects.Length && effects[elementIndex] != null)
        {
            Image currentEffect = effects[elementIndex];
            currentEffect.gameObject.SetActive(true);
            // Starts transparent so that the sequence below fades it in.
            currentEffect.color = new Color(1, 1, 1, 0);

            // 停止之前的特效动画
            if (effectSequence != null && effectSequence.IsActive())
            {
                // A new click kills the previous effect sequence so that two sequences do not
                // drive the same transforms.
                effectSequence.Kill();
            }

            // 创建优化的特效动画
            effectSequence = DOTween.Sequence();

            if (simplifyAnimations)
            {
                // 简化版动画
                effectSequence.Append(currentEffect.DOFade(1f, 0.15f));
                effectSequence.Join(currentEffect.transform.DOScale(1.1f, 0.15f));
            }
            else
            {
                // 完整动画
                effectSequence.Append(currentEffect.DOFade(1f, 0.2f));
                effectSequence.Join(currentEffect.transform.DOScale(1.2f, 0.2f));
                effectSequence.Append(
                    currentEffect.transform.DOShakePosition(0.3f, 10f, 20)
                );
            }

            // Both variants end by scaling back to 1, so the effect does not stay enlarged.
            effectSequence.Append(currentEffect.transform.DOScale(1f, 0.1f));

            // 播放特效音效
            AudioSource.PlayClipAtPoint(charmEffectSound, Camera.main.transform.position, soundVolume);

            // The waits cover the sequence lengths: 0.15 + 0.1 = 0.25 s for the simple variant and
            // 0.2 + 0.3 + 0.1 = 0.6 s for the full one.
            yield return new WaitForSeconds(simplifyAnimations ? 0.4f : 0.6f);
        }
        else
        {
            Debug.LogWarning("未配置符咒特效，跳过动画");
            // Yields one frame so that the coroutine still pauses before the hit step.
            yield return null;
        }

        // 播放Boss受击动画
        if (bossBody != null)
        {
            // 播放受击音效
            AudioSource.PlayClipAtPoint(hitSound, Camera.main.transform.position, soundVolume);

            // 闪白
            bossBody.color = Color.white;

            if (!simplifyAnimations)
            {
                // 震动
                bossBody.transform.DOShakePosition(0.2f, 5f, 15);
            }

            // The boss stays white for bossFlashTime seconds before its stored color comes back.
            yield return new WaitForSeconds(bossFlashTime);
            bossBody.color = originalBossBodyColor;
        }

        // 计算伤害（大师模式第四次及之后的攻击伤害更高）
        int damage = damagePerHit;
        // correctAttackCount > 3 means the fourth correct hit and every later one; with both
        // damage defaults the fourth hit still ends the fight at 0.
        if (masterMode && hardMode && correctAttackCount > 3) // 包含第四次及之后的攻击
        {
            damage = masterModeDamage;
        }

        // 伤害Boss
        currentBossHealth = Mathf.Max(0, currentBossHealth - damage);

        // 使用DOTween进行Boss血量动画
        if (bossHealthTween != null && bossHealthTween.IsActive())
        {
            bossHealthTween.Kill();
        }

        // Tweens from whatever the slider shows now to the new health over 0.5 seconds; killing
        // the old tween first stops two tweens from writing the value.
        bossHealthTween = DOTween.To(() => bossHealthSlider.value, x => bossHealthSlider.value = x, currentBossHealth, 0.5f);

        // 检查是否击败Boss
        if (currentBossHealth <= 0)
        {
            // Returns without clearing isProcessing or enabling the buttons, so input stays locked
            // during and after the death sequence.
            StartCoroutine(HandleBossDeath());
            yield break;
        }

        // 切换到下一个元素
        if (currentSequenceIndex < bossSequence.Length)
        {
            // Hides the mask of the element that was just beaten.
            int currentElement = bossSequence[currentSequenceIndex];
            if (currentElement < masks.Length && masks[currentElement] != null)
            {
                masks[currentElement].gameObject.SetActive(false);
            }
        }

        // Wraps around; with five entries, index 4 goes back to 0.
        currentSequenceIndex = (currentSequenceIndex + 1) % bossSequence.Length;

        // After the modulo this check is always true.
        if (currentSequenceIndex < bossSequence.Length)
        {
            int nextElement = bossSequence[currentSequenceIndex];
            if (nextElement < masks.Length && masks[nextElement] != null)
            {
                masks[nextElement].gameObject.SetActive(true);
            }
            else
            {
                Debug.LogError($"未配置属性 {nextElement} 的蒙版图片");
            }
        }

        // 隐藏特效
        if (elementIndex < effects.Length && effects[elementIndex] != null)
        {
            // Waits out the fade before deactivating, so the effect does not vanish abruptly.
            effects[elementIndex].DOFade(0f, charmFadeTime);
            yield return new WaitForSeconds(charmFadeTime);
            effects[elementIndex].gameObject.SetActive(false);
        }

        // 重新启用按钮
        foreach (Button button in buttons)
        {
            if (button != null)
            {
                // Buttons return to full alpha, undoing the fade-out at the start of the attack.
                FadeButton(button, 1f, charmFadeTime);
                button.interactable = true;
            }
        }

        // Cleared before the hard- and master-mode steps; those tweens run on their own and do not
        // block the next click.
        isProcessing = false;

        // 困难模式下重新排列按钮
        if (hardMode && !areCharmsMoving)
        {
            // This runs only while the charms are still. From the fourth correct hit on they are
            // scrolling, so no shuffle happens.
            RearrangeButtons();
        }

        // 大师模式：第三次及之后的正确攻击启动符咒移动
        if (masterMode && hardMode && correctAttackCount >= 4)
        {
            // From the fourth hit on, the charms are already scrolling. Clearing the flag stops
            // Update from moving them while StartCharmMovement gathers them and spreads them out
            // again.
            areCharmsMoving = false;
            StartCoroutine(StartCharmMovement());
        }
        else if (masterMode && hardMode && correctAttackCount == 3)
        {
            // The third correct hit starts charm movement for the first time.
            StartCoroutine(StartCharmMovement());
        }
    }

    // 大师模式：符咒汇聚后水平分布并开始移动
    private IEnumerator StartCharmMovement()
    {
        // 激活5个攻击按钮
        foreach (Button button in buttons)
        {
            // Buttons hidden by any earlier step are shown again and made clickable while they
            // move.
            if (button != null)
            {
                button.gameObject.SetActive(true);
                button.interactable = true;
            }
        }

        // 播放符咒移动音效
        if (charmMoveSound != null)
        {
            AudioSource.PlayClipAtPoint(charmMoveSound, Camera.main.transform.position, soundVolume);
        }

        // 第一阶段：汇聚到屏幕中心
        Sequence converge = DOTween.Sequence();
        foreach (Button button in buttons)
        {
            if (button != null)
            {
                RectTransform rt = button.GetComponent<RectTransform>();
                Vector2 targetPos;

                // Converts the screen center into the parent's local space, the space that
                // anchoredPosition uses.
                RectTransformUtility.ScreenPointToLocalPointInRectangle(
                    rt.parent.GetComponent<RectTransform>(),
                    screenCenter,
                    Camera.main,
                    out targetPos
                );

                // Each Join adds a tween that runs in parallel with the rest, so all charms gather
                // at the center and scale to 1.2 together.
                converge.Join(
                    rt.DOAnchorPos(targetPos, charmMovementDuration)
                        .SetEase(Ease.OutBack)
                );

                // 缩放动画
                converge.Join(
                    rt.transform.DOScale(1.2f, charmMovementDuration)
                        .SetEase(Ease.OutBack)
                );
            }
        }

        // 等待汇聚完成
        yield return converge.WaitForCompletion();

        // 计算水平分布的参数
        charmSpacing = totalScrollWidth / buttons.Length;
        // Splits the band into five equal slots and places each charm at the middle of its slot.
        // For a width of 1920: spacing 768, startX -960, so the targets are -576, 192, 960, 1728
        // and 2496. Only the middle three are on screen.
        float startX = screenCenter.x - totalScrollWidth / 2;
        List<Vector2> distributedPositions = new List<Vector2>();

        // This loop uses every button without a null check, so all five must be assigned.
        for (int i = 0; i < buttons.Length; i++)
        {
            // 计算目标位置（在屏幕外）
            float targetX = startX + charmSpacing * (i + 0.5f);
            Vector2 targetScreenPos = new Vector2(targetX, screenCenter.y);
            Vector2 targetPos;

            RectTransformUtility.ScreenPointToLocalPointInRectangle(
                buttons[i].GetComponent<RectTransform>().parent.GetComponent<RectTransform>(),
                targetScreenPos,
                Camera.main,
                out targetPos
            );

            distributedPositions.Add(targetPos);
        }

        // Moves the charms to their slots while scaling them back to 1, in parallel; scrolling
        // starts only after this finishes.
        Sequence distribute = DOTween.Sequence();
        for (int i = 0; i < buttons.Length; i++)
        {
            if (buttons[i] != null)
            {
                RectTransform rt = buttons[i].GetComponent<RectTransform>();

                distribute.Join(
                    rt.DOAnchorPos(distributedPositions[i], charmMovementDuration)
                        .SetEase(Ease.OutBack)
                );

                // 缩放回原大小
                distribute.Join(
                    rt.transform.DOScale(1f, charmMovementDuration)
                        .SetEase(Ease.OutBack)
                );
            }
        }

        // 等待分布完成
        yield return distribute.WaitForCompletion();

        // 标记符咒开始移动（但不移动Boss）
        areCharmsMoving = true;
    }

    /// <summary>
    /// Scrolls the charms each frame, but only while areCharmsMoving is set and both master and
    /// hard mode are on.
    /// </summary>
    private void Update()
    {
        // 如果符咒正在移动，更新符咒位置
        if (areCharmsMoving && masterMode && hardMode)
        {
            // Converts the speed into distance for this frame; for example, 100 px/s at 0.02 s
            // moves 2 px.
            float moveDistance = charmMoveSpeed * Time.deltaTime;

            // 移动符咒
            for (int i = 0; i < buttons.Length; i++)
            {
                if (buttons[i] != null)
                {
                    RectTransform rt = buttons[i].GetComponent<RectTransform>();

                    // 获取当前屏幕位置
                    Vector2 currentScreenPos = RectTransformUtility.WorldToScreenPoint(Camera.main, rt.position);

                    // 向左移动
                    currentScreenPos.x -= moveDistance;

                    // 检查是否移出屏幕左侧，如果移出则从右侧重新进入
                    if (currentScreenPos.x < screenCenter.x - totalScrollWidth / 2)
                    {
                        // Wraps a charm that passes the left edge of the band to the right by one
                        // band width. For a width of 1920, x = -962 becomes 2878. Because the band
                        // is exactly five slots wide, the charms keep their spacing.
                        currentScreenPos.x += totalScrollWidth;
                    }

                    // 转换为本地坐标
                    Vector2 localPos;
                    // Converts the new screen point back into the parent's local space for
                    // anchoredPosition.
                    RectTransformUtility.ScreenPointToLocalPointInRectangle(
                        rt.parent.GetComponent<RectTransform>(),
                        currentScreenPos,
                        Camera.main,
                        out localPos
                    );

                    // 设置新位置
                    rt.anchoredPosition = localPos;
                }
            }
        }
    }

    /// <summary>
    /// Coroutine run for a wrong charm. It shows error feedback, enables the buttons again, and in
    /// hard mode chains into the boss counterattack, which then clears isProcessing.
    /// </summary>
    private IEnumerator HandleWrongAttack()
    {
        isProcessing = true;

        // 播放错误音效
        AudioSource.PlayClipAtPoint(errorSound, Camera.main.transform.position, soundVolume);

        // 显示错误提示
        if (errorText != null)
        {
            errorText.gameObject.SetActive(true);
            errorText.color = Color.red;

            if (!simplifyAnimations)
            {
                errorText.transform.DOShakePosition(0.3f, 3f);
            }

            // Fades the text from full red to transparent over errorDisplayTime and waits for the
            // fade to finish.
            yield return errorText.DOFade(0f, errorDisplayTime).WaitForCompletion();

            errorText.gameObject.SetActive(false);
            // Restores full alpha so the next error starts visible.
            errorText.color = Color.red;
        }
        else
        {
            yield return new WaitForSeconds(errorDisplayTime);
        }

        // 重新启用按钮
        foreach (Button button in buttons)
        {
            if (button != null)
            {
                // The buttons are enabled before the counterattack, but isProcessing still blocks
                // clicks until it is cleared.
                button.interactable = true;
            }
        }

        // 困难模式下的Boss攻击
        if (hardMode && currentPlayerHealth > 0)
        {
            // Waits for the nested coroutine; the counterattack clears isProcessing itself.
            yield return StartCoroutine(HandleBossCounterAttack());
        }
        else
        {
            isProcessing = false;
        }
    }

    // Boss反击主角
    private IEnumerator HandleBossCounterAttack()
    {
        // 显示Boss攻击特效（可选）
        if (bossAttackEffect != null)
        {
            // Starts transparent and fades in over 0.2 seconds while the hit plays.
            bossAttackEffect.gameObject.SetActive(true);
            bossAttackEffect.color = new Color(1, 1, 1, 0);
            bossAttackEffect.DOFade(1f, 0.2f);
        }

        // 播放受击音效
        if (playerHitSound != null)
        {
            AudioSource.PlayClipAtPoint(playerHitSound, Camera.main.transform.position, soundVolume);
        }

        // 播放主角受击动画
        if (playerAvatar != null)
        {
            // Shows the avatar red for 0.1 seconds, then restores the color saved in
            // InitializeGame.
            playerAvatar.color = Color.red;
            yield return new WaitForSeconds(0.1f);
            playerAvatar.color = originalPlayerColor;
        }

        // 伤害主角
        currentPlayerHealth = Mathf.Max(0, currentPlayerHealth - bossAttackDamage);

        // 更新主角血量动画
        if (playerHealthSlider != null)
        {
            // Kills an unfinished health tween so that only the newest target is animated.
            if (playerHealthTween != null && playerHealthTween.IsActive())
            {
                playerHealthTween.Kill();
            }

            playerHealthTween = DOTween.To(() => playerHealthSlider.value, x => playerHealthSlider.value = x, currentPlayerHealth, 0.5f);
        }

        // 隐藏Boss攻击特效（可选）
        if (bossAttackEffect != null)
        {
            bossAttackEffect.DOFade(0f, 0.3f);
            // Waits out the 0.3-second fade before deactivating the effect.
            yield return new WaitForSeconds(0.3f);
            bossAttackEffect.gameObject.SetActive(false);
        }

        // 检查是否击败主角
        if (currentPlayerHealth <= 0)
        {
            // HandlePlayerDeath clears isProcessing, but OnCharmButtonClicked still rejects clicks
            // because player health is 0.
            StartCoroutine(HandlePlayerDeath());
        }
        else
        {
            isProcessing = false;
        }

        // 在所有攻击逻辑完成后重新排列按钮
        if (hardMode && !areCharmsMoving)
        {
            // The shuffle runs after every counterattack, even a fatal one, unless the charms are
            // scrolling.
            RearrangeButtons();
        }
    }

    /// <summary>
    /// Plays the win sequence in order. It hides the health bar, effects, buttons and masks,
    /// flashes the boss three times, shows and fades the corpse in master mode, fades the boss out,
    /// fades in the victory image and then invokes onBossDefeated.
    /// </summary>
    private IEnumerator HandleBossDeath()
    {
        // 播放Boss死亡音效
        AudioSource.PlayClipAtPoint(deathSound, Camera.main.transform.position, soundVolume);

        // 1. 首先隐藏Boss血量条
        if (bossHealthSlider != null)
        {
            // Nothing else in this class shows the bar again after this.
            bossHealthSlider.gameObject.SetActive(false);
        }

        // 2. 隐藏所有特效
        foreach (Image effect in effects)
        {
            if (effect != null)
            {
                effect.gameObject.SetActive(false);
            }
        }

        // 3. 隐藏所有符咒攻击图片
        foreach (Button button in buttons)
        {
            if (button != null)
            {
                button.gameObject.SetActive(false);
            }
        }

        // 4. 隐藏所有属性蒙版
        foreach (Image mask in masks)
        {
            if (mask != null)
            {
                mask.gameObject.SetActive(false);
            }
        }

        // 5. Boss闪三次
        if (bossBody != null)
        {
            // Each flash is white then normal, each for bossFlashTime, so the default 0.1 gives
            // 0.6 seconds in total.
            for (int i = 0; i < 3; i++)
            {
                bossBody.color = Color.white;
                yield return new WaitForSeconds(bossFlashTime);
                bossBody.color = originalBossBodyColor;
                yield return new WaitForSeconds(bossFlashTime);
            }
        }

        // 大师模式：显示尸体图片
        if (masterMode && hardMode && bossCorpseImage != null)
        {
            // The corpse is placed over the boss body with the same scale and tint; this step
            // reads bossBody directly, so the body must be assigned when a corpse image is used.
            bossCorpseImage.gameObject.SetActive(true);
            bossCorpseImage.color = originalBossBodyColor;
            bossCorpseImage.transform.localScale = bossBody.transform.localScale;
            bossCorpseImage.transform.position = bossBody.transform.position;

            yield return new WaitForSeconds(0.5f);
        }

        // 6. 等一段时间
        yield return new WaitForSeconds(bossDeathDelay);

        // 7. Boss淡出
        if (bossBody != null)
        {
            // Each fade is given a matching one-second wait so the steps play one after another.
            bossBody.DOFade(0f, 1f);
            yield return new WaitForSeconds(1f);
        }

        // 大师模式：Boss尸体淡出
        if (masterMode && hardMode && bossCorpseImage != null)
        {
            bossCorpseImage.DOFade(0f, 1f);
            yield return new WaitForSeconds(1f);
        }

        // 8. 显示胜利图片
        if (victoryImage != null)
        {
            victoryImage.gameObject.SetActive(true);
            victoryImage.color = new Color(1, 1, 1, 0);
            victoryImage.DOFade(1f, victoryFadeTime);
            yield return new WaitForSeconds(victoryFadeTime);
        }

        // 9. 触发胜利事件
        if (onBossDefeated != null)
        {
            // Fires only after the victory fade has had its full victoryFadeTime.
            onBossDefeated.Invoke();
        }
    }

    // 玩家死亡处理
    private IEnumerator HandlePlayerDeath()
    {
        // 播放主角死亡音效
        if (playerDeathSound != null)
        {
            AudioSource.PlayClipAtPoint(playerDeathSound, Camera.main.transform.position, soundVolume);
        }

        // 显示死亡图片
        if (playerDeathImage != null)
        {
            playerDeathImage.gameObject.SetActive(true);
            playerDeathImage.color = new Color(1, 1, 1, 0);
            playerDeathImage.DOFade(1f, 0.5f);
        }

        // 显示重来按钮
        if (retryButton != null)
        {
            retryButton.gameObject.SetActive(true);
        }

        // 触发玩家死亡事件
        if (onPlayerDefeated != null)
        {
            onPlayerDefeated.Invoke();
        }

        // Clearing the flag does not re-enable play, because the player's zero health still blocks
        // clicks until ResetGame runs.
        isProcessing = false;
        yield return null;
    }

    // 按钮淡入淡出
    private void FadeButton(Button button, float targetAlpha, float duration)
    {
        // Buttons without an image are skipped.
        if (button == null || button.image == null)
            return;

        // The instant alpha change ignores duration.
        if (enablePerformanceOptimization)
        {
            // 直接设置alpha值，减少DOTween调用
            Color color = button.image.color;
            color.a = targetAlpha;
            button.image.color = color;
        }
        else
        {
            button.image.DOFade(targetAlpha, duration);
        }
    }

    // 确保所有Tween都被正确清理
    public void OnDestroy()
    {
        // Kills the four tweens held in fields. Effect fades, button swaps and charm-movement
        // tweens are not stored, so they are not covered here.
        if (effectSequence != null && effectSequence.IsActive())
            effectSequence.Kill();

        if (bossHealthTween != null && bossHealthTween.IsActive())
            bossHealthTween.Kill();

        if (playerHealthTween != null && playerHealthTween.IsActive())
            playerHealthTween.Kill();

        if (hintTween != null && hintTween.IsActive())
            hintTween.Kill();
    }

    /// <summary>
    /// The values match the array slots and the codes used in bossSequence, so casts between int
    /// and Element line up.
    /// </summary>
    private enum Element
    {
        Wood = 0,
        Fire = 1,
        Earth = 2,
        Metal = 3,
        Water = 4
    }
}
