using UnityEngine;
using Xunit;

public class SoundManagerTests : SceneTest
{
    [Fact]
    public void PlaysMusicAndEffectsFromResourcesAndSurvivesAMissingPath()
    {
        var source = SoundManagerObject();
        Load();
        var manager = SoundManager.instance;

        manager.PlayBGM(Globals.BGM_S01);
        Assert.True(source.isPlaying);
        Assert.Equal("bgm_scene01bedroom", source.clip.name);
        manager.PlayBGM(Globals.BGM_S01);
        Assert.Equal(1, LogCount("Music/BGM/bgm_scene01bedroom"));   // loaded once, cached

        manager.PlaySound(Globals.sound_Click, 0.5f);
        Assert.True(Logged("PlayOneShot: sound_Click volume 0.5"));

        manager.StopBGM();
        Assert.False(source.isPlaying);

        manager.PlaySound("Music/SE/no_such_sound");
        Assert.True(Logged("null AudioClip", LogType.Error));
        manager.PlayBGM("Music/BGM/no_such_music");
        Assert.False(source.isPlaying);
    }
}
