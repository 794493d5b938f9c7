/*
 * Loads audio clips from Resources by path and plays them through the single AudioSource on the
 * same GameObject, which other scripts reach through a static instance. Globals holds the path
 * strings those callers pass in. Background music goes through PlayBGM, which caches clips by path
 * and replaces whatever the source is playing. PlaySound layers one-shot clips over that music on
 * the same source. Callers must run after this component's Awake, or instance and audioSource are
 * still unset.
 */
using System.Collections.Generic;
using UnityEngine;
//全局变量
public class Globals
{
    /// <summary>
    /// Each constant is a path relative to a Resources folder, with no file extension, as
    /// Resources.Load expects. BGM_Deep sits under the SE folder but is passed to PlayBGM
    /// elsewhere.
    /// </summary>
    public const string BGM_S01 = "Music/BGM/bgm_scene01bedroom";
    public const string BGM_S02 = "Music/BGM/bgm_scene02core";
    public const string BGM_S03 = "Music/BGM/bgm_scene03expi";
    public const string BGM_S04 = "Music/BGM/bgm_scene04search";
    public const string BGM_DQSJ = "Music/BGM/GirlsongV03";
    public const string BGM_CORR = "Music/BGM/Bgm_corridor";
    public const string BGM_JOY = "Music/BGM/BGM_joy";
    public const string BGM_Daily = "Music/BGM/Bgm_Daily";
    public const string BGM_HeartJump = "Music/BGM/HeartBgm";
    public const string BGM_Memento = "Music/BGM/Memento";
    public const string Sound_noise = "Music/BGM/Sound_noise";
    public const string BGM_Deep = "Music/SE/BGM_Deep_01";
    public const string sound_Click = "Music/SE/sound_Click";
    public const string sound_combine = "Music/SE/sound_combine";
    public const string sound_draw = "Music/SE/sound_draw";
    public const string sound_drinkwater = "Music/SE/sound_drinkwater";
    public const string sound_electric = "Music/SE/sound_electric";
    public const string sound_firelose = "Music/SE/sound_firelose";
    public const string sound_glass = "Music/SE/sound_glass";
    public const string sound_opendoor = "Music/SE/sound_opendoor";
    public const string sound_pickup = "Music/SE/sound_pickup";
    public const string sound_putin = "Music/SE/sound_putin";
    public const string sound_stepcastle = "Music/SE/sound_stepcastle";
    public const string sound_Trans = "Music/SE/sound_Trans";
    public const string sound_TurningKey = "Music/SE/sound_TurningKey";
    public const string sound_unlock = "Music/SE/sound_unlock";
    public const string sound_use_item = "Music/SE/sound_use_item";
    public const string sound_keypress = "Music/SE/sound_keypress";
    public const string sound_puzzlepress = "Music/SE/sound_puzzlepress";
    public const string sound_gunfire = "Music/SE/sound_gunfire";
    public const string sound_dia = "Music/SE/sound_dia";
    public const string sound_sing = "Music/SE/sound_GirlSinging";
    public const string sound_laughhorri = "Music/SE/sound_laughhorri";
    public const string sound_though = "Music/SE/sound_though";
    public const string sound_uiitem = "Music/SE/sound_uiitem";
    public const string sound_Notopen = "Music/SE/sound_Notopen";
    public const string sound_winWind = "Music/SE/sound_winWind";
    public const string sound_Drop = "Music/SE/sound_Drop";
    public const string sound_Showlaugh = "Music/SE/sound_Showlaugh";
    public const string sound_KnockPush = "Music/SE/sound_KnockPush";
    public const string sound_Lightlamb = "Music/SE/sound_Lightlamb";
    public const string sound_slash = "Music/SE/sound_slash";
    public const string sound_Getkeyin = "Music/SE/sound_Getkeyin";
    public const string sound_Bone = "Music/SE/sound_Bone";
    public const string sound_Openbottle = "Music/SE/sound_Openbottle";
    public const string sound_PaperOpen = "Music/SE/sound_PaperOpen";
    public const string sound_FootSwampWater = "Music/SE/sound_FootSwampWater";
    public const string sound_floodWater = "Music/SE/sound_floodWater";
    public const string sound_afraid = "Music/SE/sound_afraid";
    public const string sound_Cuthair = "Music/SE/sound_Cuthair";
    public const string sound_WaterShow = "Music/SE/sound_WaterShow";
    public const string sound_cutflesh1 = "Music/SE/sound_cutflesh1";
    public const string sound_cutflesh2 = "Music/SE/sound_cutflesh2";
    public const string Sound_GhoatHaa = "Music/SE/Sound_GhoatHaa";
    public const string Sound_Paddle = "Music/SE/Sound_Paddle";
    public const string sound_button_radio = "Music/SE/sound_button_radio";
    public const string sound_kickattack = "Music/SE/sound_kickattack";
    public const string sound_ghostscream = "Music/SE/sound_ghostscream";
    public const string sound_Dropknife = "Music/SE/sound_Dropknife";
    public const string sound_lightfirelight = "Music/SE/sound_lightfirelight";
}

public class SoundManager : MonoBehaviour
{
    /// <summary>
    /// Set by whichever SoundManager runs Awake last; this class never clears it.
    /// </summary>
    public static SoundManager instance;
    /// <summary>
    /// Cache of clips keyed by their Resources path, filled on first request by GetAudio.
    /// </summary>
    [SerializeField] private Dictionary<string, AudioClip> dictAudio = new Dictionary<string, AudioClip>();
    AudioSource audioSource;

    private void Awake()
    {
        instance = this;
        // Requires an AudioSource on this GameObject; background music and one-shot sounds both
        // use this one source.
        audioSource = GetComponent<AudioSource>();
    }

    //加载音效
    public AudioClip LoadAudio(string path) 
    { 
        // Returns null when no AudioClip exists at the path.
        return Resources.Load<AudioClip>(path);
    }

    //获取音效
    AudioClip GetAudio(string path)
    {
        // A path is loaded only on its first request. A failed load stores null, so later calls
        // return null for that path without loading again.
        if (!dictAudio.ContainsKey(path))
        {
            dictAudio[path] = LoadAudio(path);
            Debug.Log(path);
        }
        return dictAudio[path];
    }

    //播放背景音乐
    public void PlayBGM(string name, float volume = 1f )
    { 
       // The current clip is cut off at once, with no fade.
       audioSource.Stop();
       var clip = GetAudio(name);
       // The source volume also scales later PlaySound calls, because PlayOneShot multiplies its
       // volume by it: after PlayBGM with 0.5, PlaySound with 1 plays at 0.5.
       audioSource.volume = volume;
       audioSource.clip = clip;
       audioSource.Play();
       Debug.Log("播放背景音乐");
    }
    //停止背景音乐
    public void StopBGM()
    {
        // Stops the shared source but leaves its clip and volume assigned.
        audioSource.Stop();
    }
    //播放音效 name是音效路径名
    public void PlaySound(string path, float volume = 1f)
    {
        // Loads through Resources on every call instead of using the dictAudio cache, and plays on
        // top of the current music without replacing audioSource.clip.
        var clip = LoadAudio(path) ;
        audioSource.PlayOneShot(clip, volume);
    }
}
