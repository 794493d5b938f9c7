using System.Linq;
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

public class SoundMethodsTests : SceneTest
{
    static System.Collections.Generic.IEnumerable<System.Reflection.MethodInfo> Calls<T>() =>
        typeof(T).GetMethods(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.DeclaredOnly)
            .Where(m => m.GetParameters().Length == 0 && m.Name != "stopAllMusic" && m.Name != "playclip");

    [Fact]
    public void EveryMethodPlaysItsClipThroughTheSoundManager()
    {
        var source = SoundManagerObject();
        var methods = Add<SoundMethods>(Ui("Sounds"));
        var methods2 = Add<SoundMethods2>(Ui("Sounds2"));
        Load();

        foreach (var (target, m) in Calls<SoundMethods>().Select(m => ((object)methods, m)).Concat(Calls<SoundMethods2>().Select(m => ((object)methods2, m))))
        {
            log.Clear();
            m.Invoke(target, null);
            NoErrors();
            if (m.Name.StartsWith("playBG")) Assert.True(source.isPlaying && Logged("AudioSource.Play: "), m.Name);
            else Assert.True(Logged("PlayOneShot: "), m.Name);
        }

        methods.playBGCorr();
        Assert.Equal("Bgm_corridor", source.clip.name);
        methods2.playBGDeep();
        Assert.Equal("BGM_Deep_01", source.clip.name);
        methods.stopAllMusic();
        Assert.False(source.isPlaying);
    }

    [Fact]
    public void PlayclipPlaysAtTheMainCameraOnATemporarySource()
    {
        MainCamera().transform.position = new Vector3(5, 6, -10);
        var methods2 = Add<SoundMethods2>(Ui("Sounds2"), ("Sound", Clip()));
        Load();

        methods2.playclip();
        var temp = Object.FindObjectOfType<AudioSource>();
        Assert.True(temp.isPlaying);
        Assert.Equal(new Vector3(5, 6, -10), temp.transform.position);
        Host.Run(1.1f);
        Assert.True(temp == null);
    }
}

public class SoundExtensionsTests : SceneTest
{
    [Fact]
    public void FadesRunOnUnscaledTimeAndFadeOutKeepsPlaying()
    {
        var source = Add<AudioSource>(Ui("Source"));
        Load();
        Time.timeScale = 0;

        source.PlayWithFadeIn(Clip(), 0.8f, 1f);
        Assert.True(source.isPlaying);
        Assert.Equal(0f, source.volume);
        Host.Run(0.5f);
        Assert.InRange(source.volume, 0.1f, 0.79f);
        Host.Run(0.6f);
        Assert.Equal(0.8f, source.volume, 3);

        source.loop = true;
        source.StopWithFadeOut(0.2f, 1f);
        Host.Run(1.1f);
        Assert.Equal(0.2f, source.volume, 3);
        Assert.True(source.isPlaying);
    }
}

public class AudioScenePlayManagerTests : SceneTest
{
    [Fact]
    public void ChannelsPlayAtTheirVolumesAndTheEffectPoolDropsWhenFull()
    {
        MainCamera();
        var manager = Add<AudioScenePlayManager>(Ui("Audio"), ("defaultMusic", Clip(Globals.BGM_S01)), ("defaultAmbience", Clip(Globals.Sound_noise)),
            ("globalVolume", 0.8f), ("musicVolume", 0.5f));
        Load();
        var (music, ambience) = (Get<AudioSource>(manager, "musicSource"), Get<AudioSource>(manager, "ambienceSource"));
        var sources = new[] { music, ambience }.Concat(Get<System.Collections.Generic.List<AudioSource>>(manager, "sfxSources")).ToArray();
        Assert.Equal(7, sources.Distinct().Count());
        int musicPlays = 0, ambiencePlays = 0, musicStops = 0;
        var played = new System.Collections.Generic.List<AudioClip>();
        manager.onMusicPlay.AddListener(() => musicPlays++);
        manager.onMusicStop.AddListener(() => musicStops++);
        manager.onAmbiencePlay.AddListener(() => ambiencePlays++);
        manager.onSFXPlay.AddListener(played.Add);

        manager.PlayMusic();
        manager.PlayAmbience();
        Assert.Equal((1, 1), (musicPlays, ambiencePlays));
        Assert.True(music.isPlaying && ambience.isPlaying);
        Assert.Equal(0.4f, music.volume, 3);
        Assert.Equal(0.8f, ambience.volume, 3);

        manager.PauseAllAudio();
        Assert.False(music.isPlaying || ambience.isPlaying);
        manager.ResumeAllAudio();
        Assert.True(music.isPlaying && ambience.isPlaying);

        manager.SetMusicVolume(2f);
        Assert.Equal(1f, manager.musicVolume);
        manager.SetAmbienceVolume(-1f);
        Assert.Equal(0f, manager.ambienceVolume);
        manager.SetGlobalVolume(0.5f);
        Assert.Equal(0.5f, music.volume, 3);
        Assert.Equal(0f, ambience.volume, 3);

        for (int i = 0; i < 6; i++) manager.PlaySFX(Clip(), 0.5f);
        Assert.Equal(5, played.Count);
        Assert.All(sources.Skip(2), s => Assert.True(s.isPlaying));
        Assert.Equal(0.25f, sources[6].volume, 3);

        manager.StopAllAudio();
        Assert.Equal(1, musicStops);
        Assert.All(sources, s => Assert.False(s.isPlaying));
        manager.PlaySFX(Clip());
        Assert.True(sources[2].isPlaying);
    }
}
