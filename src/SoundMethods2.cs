/*
 * Forwards fixed Globals paths to SoundManager.instance, either as PlaySound one-shots or as
 * PlayBGM tracks. It also plays its own Sound clip through Unity's PlayClipAtPoint.
 */
using UnityEngine;

public class SoundMethods2 : MonoBehaviour
{
    public SoundMethods2 instance;
    public AudioClip Sound;
    private void Awake()
    {
        instance = this;
    }

    public void playRunrunrun()
    {
        SoundManager.instance.PlaySound(Globals.sound_firelose, 1);
    }

    public void playBreakshow()
    {
        SoundManager.instance.PlaySound(Globals.sound_Showlaugh, 1);
    }
    public void playGhostKick()
    {
        SoundManager.instance.PlaySound(Globals.sound_kickattack, 1);
    }
    public void playDropknife()
    {
        SoundManager.instance.PlaySound(Globals.sound_Dropknife, 1);
    }

    public void playlightfirelight()
    {
        SoundManager.instance.PlaySound(Globals.sound_lightfirelight, 1);
    }

    //播放背景音乐
    public void playBGWind()
    {
        SoundManager.instance.PlayBGM(Globals.BGM_S01, 1);
    }
    public void playBGDeep()
    {
        // BGM_Deep is stored under the SE folder, yet here it is played as background music that
        // the next PlayBGM call replaces.
        SoundManager.instance.PlayBGM(Globals.BGM_Deep, 1);
    }

    public void playghostscream()
    {
        SoundManager.instance.PlaySound(Globals.sound_ghostscream, 1);
    }

    //停止说有音乐
    public void stopAllMusic()
    {
        SoundManager.instance.StopBGM();
    }
    public void playclip()
    {
        // Bypasses SoundManager: Unity creates a temporary AudioSource at the main camera's
        // position for this clip, so Camera.main must exist.
        AudioSource.PlayClipAtPoint(Sound,Camera.main.transform.position);
    }
}
