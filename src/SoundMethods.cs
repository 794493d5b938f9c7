/*
 * Wraps single SoundManager calls as public, parameterless methods, each fixed to one Resources
 * path and a volume of 1. The playBG methods hand their path to PlayBGM, which replaces the music
 * on the shared source; the rest hand theirs to PlaySound, which layers a one-shot over it. Every
 * method reads SoundManager.instance at call time, so it must only run after that manager's Awake.
 */
using UnityEngine;

public class SoundMethods : MonoBehaviour
{
    /// <summary>
    /// An instance field, not static: each SoundMethods points only at itself, so other scripts
    /// cannot reach it through the type.
    /// </summary>
    public SoundMethods instance;
    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Passes the same string as Globals.sound_winWind, written out instead of using the constant;
    /// each literal path in this class matches one Globals constant.
    /// </summary>
    public void playwinWind()
    { 
        SoundManager.instance.PlaySound("Music/SE/sound_winWind", 1);
    }

    /// <summary>
    /// Plays the bedroom-scene track path, the same string as Globals.BGM_S01.
    /// </summary>
    public void playBGWind()
    {
        SoundManager.instance.PlayBGM("Music/BGM/bgm_scene01bedroom", 1);
    }

    public void playBGCorr()
    {
        SoundManager.instance.PlayBGM("Music/BGM/Bgm_corridor", 1);
    }
    public void playBGBridge()
    {
        SoundManager.instance.PlayBGM("Music/BGM/bgm_scene04search", 1);
    }

    public void playBGSurgey()
    {
        SoundManager.instance.PlayBGM("Music/BGM/bgm_scene02core", 1);
    }

    public void playBGlake()
    {
        SoundManager.instance.PlayBGM("Music/BGM/bgm_scene03expi", 1);
    }

    public void playBGJoye()
    {
        SoundManager.instance.PlayBGM("Music/BGM/BGM_joy", 1);
    }

    public void playBGDaily()
    {
        SoundManager.instance.PlayBGM("Music/BGM/Bgm_Daily", 1);
    }

    public void playBGHeart()
    {
        SoundManager.instance.PlayBGM("Music/BGM/HeartBgm", 1);
    }

    public void playBGMemento()
    {
        SoundManager.instance.PlayBGM("Music/BGM/Memento", 1);
    }

    //播放音效
    public void playsoundDrop()
    {
        // Every method from here down goes through PlaySound, so these sounds can overlap each
        // other and the current music.
        SoundManager.instance.PlaySound("Music/SE/sound_Drop", 1);
    }

    public void playsound_Showlaugh()
    {
        SoundManager.instance.PlaySound("Music/SE/sound_Showlaugh", 1);
    }

    public void playsoundGlass()
    {
        SoundManager.instance.PlaySound("Music/SE/sound_glass", 1);
    }
    public void playsound_KnockPush()
    {
        SoundManager.instance.PlaySound("Music/SE/sound_KnockPush", 1);
    }
    public void sound_Lightlamb()
    {
        SoundManager.instance.PlaySound("Music/SE/sound_Lightlamb", 1);
    }
    public void playsound_slash()
    {
        SoundManager.instance.PlaySound("Music/SE/sound_slash", 1);
    }
    /// <summary>
    /// 播放人声歌曲
    /// </summary>
    public void playsoundsing()
    {
        // The singing clip is played as a one-shot effect, not through PlayBGM, so the background
        // music keeps playing under it.
        SoundManager.instance.PlaySound("Music/SE/sound_GirlSinging", 1);
    }

    public void playsoundlaughhorri()
    {
        SoundManager.instance.PlaySound("Music/SE/sound_laughhorri", 1);
    }

    public void playsound_sound_stepcastle()
    {
        SoundManager.instance.PlaySound("Music/SE/sound_stepcastle", 1);
    }
    public void playsound_Getkeyin()
    {
        SoundManager.instance.PlaySound("Music/SE/sound_Getkeyin", 1);
    }
    public void playsound_Bone()
    {
        SoundManager.instance.PlaySound("Music/SE/sound_Bone", 1);
    }
    public void sound_Openbottle()
    {
        SoundManager.instance.PlaySound("Music/SE/sound_Openbottle", 1);
    }
    public void sound_PaperOpen()
    {
        SoundManager.instance.PlaySound("Music/SE/sound_PaperOpen", 1);
    }
    public void sound_FootSwampWatern()
    {
        SoundManager.instance.PlaySound("Music/SE/sound_FootSwampWater", 1);
    }
    public void sound_floodWater()
    {
        SoundManager.instance.PlaySound("Music/SE/sound_floodWater", 1);
    }
    public void sound_combine()
    {
        SoundManager.instance.PlaySound("Music/SE/sound_combine", 1);
    }
    public void sound_afraid()
    {
        SoundManager.instance.PlaySound("Music/SE/sound_afraid", 1);
    }
    public void sound_Click()
    {
        SoundManager.instance.PlaySound("Music/SE/sound_Click", 1);
    }
    /// <summary>
    /// Plays the path held by Globals.sound_use_item.
    /// </summary>
    public void sound_Uesitem()
    {
        SoundManager.instance.PlaySound("Music/SE/sound_use_item", 1);
    }

    public void sound_Cuthair()
    {
        SoundManager.instance.PlaySound("Music/SE/sound_Cuthair", 1);
    }

    public void sound_draw()
    {
        SoundManager.instance.PlaySound("Music/SE/sound_draw", 1);
    }

    public void sound_WaterShow()
    {
        SoundManager.instance.PlaySound("Music/SE/sound_WaterShow", 1);
    }

    /// <summary>
    /// Plays the sound_firelose clip, the same path as Globals.sound_firelose.
    /// </summary>
    public void sound_Question()
    {
        SoundManager.instance.PlaySound("Music/SE/sound_firelose", 1);
    }
    public void sound_though()
    {
        SoundManager.instance.PlaySound("Music/SE/sound_though", 1);
    }
    public void sound_cutflesh1()
    {
        SoundManager.instance.PlaySound("Music/SE/sound_cutflesh1", 1);
    }
    public void sound_cutflesh2()
    {
        SoundManager.instance.PlaySound("Music/SE/sound_cutflesh2", 1);
    }
    public void Sound_GhoatHaa()
    {
        SoundManager.instance.PlaySound("Music/SE/Sound_GhoatHaa", 1);
    }

    public void sound_button_radio()
    {
        SoundManager.instance.PlaySound("Music/SE/sound_button_radio", 1);
    }
    /// <summary>
    /// 播放划水音效
    /// </summary>
    public void Sound_Paddle()
    {
        SoundManager.instance.PlaySound("Music/SE/Sound_Paddle", 1);
    }
    /// <summary>
    /// 停止所有音效
    /// </summary>
    public void stopAllMusic()
    {
        // Only calls StopBGM, which stops the one AudioSource that SoundManager plays through.
        SoundManager.instance.StopBGM();
    }
}
