/*
 * Plays music and sound effects through one shared instance: a single music track with crossfades,
 * volume and low-pass control, plus effect channels. Initialize lazily creates a listener object
 * that survives scene loads, and every music and effect channel is parented under it; pooled
 * channels come from PoolManager, while named stop channels come from a direct Instantiate.
 * PlayMusic takes a clip from the preload cache, from Resources or from the MusicLoader, then
 * hands it to OnMusicLoaded, which sets up the channel. ResetForReboot tears all of this down, so
 * the next call builds it again.
 */
using System.Collections.Generic;
using AssemblyCSharp;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Music volume is the user's music switch times MUSIC_MASTER_VOLUME times the fade multiplier
/// times the control multiplier. Each factor is set through a property that applies the result
/// again.
/// </summary>
public class SoundManager
{
    /// <summary>
    /// Cutoff in Hz when MusicLowPass is 1; MusicLowPass scales it down linearly.
    /// </summary>
    public const int MAXIMUM_FREQUENCY = 5000;

    /// <summary>
    /// Checked by Initialize; ResetForReboot sets it back to false so the listener is created
    /// again.
    /// </summary>
    private bool _initialized;
    private GameObject _listener;
    private MusicLoader _musicLoader;
    private AudioSource _musicChannel;
    private AudioLowPassFilter _musicLowPassFilter;
    /// <summary>
    /// Set at the start of PlayMusic, before the clip has loaded, so a repeat request for the same
    /// track is ignored even while it is still loading.
    /// </summary>
    private string _currentPlayingMusic;

    /// <summary>
    /// Drives MusicFadeControl during a fade-in; it is killed before each new fade-in so two fades
    /// never fight over the value.
    /// </summary>
    private Tween _crossFadeTween;
    /// <summary>
    /// True from the start of PlayMusic until OnMusicLoaded finishes; any PlayMusic call in between
    /// is dropped, not queued.
    /// </summary>
    private bool _musicLoading;

    /// <summary>
    /// Extra music multiplier for temporary dips (FadeMusicVolumeControl); OnMusicLoaded sets it
    /// back to 1 for each new track.
    /// </summary>
    public float _musicVolumeControl = 1f;
    private Tweener _volumeControlTweener;

    /// <summary>
    /// Fraction of MAXIMUM_FREQUENCY, where 1 means unfiltered.
    /// </summary>
    private float _musicLowPass = 1f;
    private Tweener _musicLowPassTweener;

    /// <summary>
    /// Fade multiplier that ramps from 0 to the track's requested volume on fade-in, so the
    /// requested volume is applied through it.
    /// </summary>
    public float _musicFadeControl = 1f;

    /// <summary>
    /// Last Time.time at which each sound name passed the PlaySoundOnce throttle.
    /// </summary>
    private Dictionary<string, float> _soundTimingCache = new Dictionary<string, float>();

    /// <summary>
    /// One persistent channel per stop-channel name; playing on a channel cuts off whatever that
    /// channel was playing.
    /// </summary>
    private Dictionary<string, StopChannel> _stopChannels = new Dictionary<string, StopChannel>();

    private static SoundManager _instance = new SoundManager();

    public static float MUSIC_MASTER_VOLUME = .7f;
    public static float SFX_MASTER_VOLUME = 1.0f;

    // preloaded audio clips 
    private Dictionary<string, AudioClip> _preloadedMusic = new Dictionary<string, AudioClip>();

    public static SoundManager instance
    {
        get
        {
            return _instance;
        }
    }

    /// <summary>
    /// Releases the music channel, destroys the listener, the loader and the stop-channel objects,
    /// and clears every cache. After this, any play call runs Initialize again and rebuilds the
    /// listener.
    /// </summary>
    public void ResetForReboot()
    {
        ReleaseChannel(_musicChannel);

        // playing music
        _currentPlayingMusic = null;
        _musicLoading = false;
        _musicLowPass = 1;
        _musicFadeControl = 1;

        // destroy listeners and containers
        Object.Destroy(_listener);
        Object.Destroy(_musicLoader);

        // destroy stop channels
        foreach (StopChannel stopChannel in _stopChannels.Values)
            if (stopChannel.audioSource != null)
                Object.Destroy(stopChannel.audioSource.gameObject);

        _stopChannels.Clear();
        _preloadedMusic.Clear();
        _soundTimingCache.Clear();

        _listener = null;
        _musicLoader = null;
        _musicChannel = null;
        _musicLowPassFilter = null;

        _initialized = false;

    }

    #region Music Control

    public float MusicVolumeControl
    {
        get
        {
            return _musicVolumeControl;
        }
        set
        {
            _musicVolumeControl = value;
            UpdateMusicVolume();
        }
    }

    public float MusicFadeControl
    {
        get
        {
            return _musicFadeControl;
        }
        set
        {
            _musicFadeControl = value;
            UpdateMusicVolume();
        }
    }

    public float MusicLowPass
    {
        get
        {
            return _musicLowPass;
        }
        set
        {
            _musicLowPass = value;
            UpdateLowPassFilter();
        }
    }

    /// <summary>
    /// Example: MusicLowPass 0.5 gives a 2500 Hz cutoff with the filter on, and 1 gives 5000 Hz
    /// with the filter off. Values from 0.99 upward switch the filter off.
    /// </summary>
    private void UpdateLowPassFilter()
    {
        if (_musicLowPassFilter != null)
        {
            _musicLowPassFilter.cutoffFrequency = (int)(_musicLowPass * MAXIMUM_FREQUENCY);
            _musicLowPassFilter.enabled = _musicLowPass < 0.99f;
        }
    }

    /// <summary>
    /// Example: music on, fade 0.5, control 1 gives 0.7 × 0.5 × 1 = 0.35. With music off the result
    /// is 0 whatever the other factors are.
    /// </summary>
    public void UpdateMusicVolume()
    {
        if (_musicChannel != null)
            _musicChannel.volume = (UserSettings.Instance.CurrentSettings.MusicActive ? MUSIC_MASTER_VOLUME : 0f) * _musicFadeControl
                * _musicVolumeControl;
    }

    public void PreloadMusic(string musicPrefabName)
    {
        // A track not in Resources is not kept, so PlayMusic still goes through the music loader.
        if (!_preloadedMusic.ContainsKey(musicPrefabName))
        {
            AudioClip clip = Resources.Load<AudioClip>("Sound/Music/" + musicPrefabName);
            if (clip != null)
                _preloadedMusic[musicPrefabName] = clip;
        }
    }

    /// <summary>
    /// An empty or null name stops the current music without starting another track. With fadeOut
    /// above 0 the old channel fades and is released when its tween completes; otherwise it is
    /// released at once.
    /// </summary>
    public void PlayMusic(string musicPrefabName, bool loop, float volume, float fadeOut, float fadeIn, bool forceRestart = false)
    {
        if (_musicLoading)
            return;

        if (_currentPlayingMusic == musicPrefabName && !forceRestart)
            return;

        _musicLoading = true;
        _currentPlayingMusic = musicPrefabName;

        Initialize();

        if (_musicChannel != null)
        {
            if (fadeOut > 0)
            {
                // Captured because _musicChannel is cleared below, before the fade finishes.
                AudioSource oldChannel = _musicChannel;
                _musicChannel.DOFade(0f, fadeOut).OnComplete(
                    delegate ()
                    {
                        ReleaseMusic(oldChannel);
                    }
                );
            }
            else
            {
                ReleaseMusic(_musicChannel);
            }

            _musicChannel = null;
            _musicLowPassFilter = null;

            // Tweens that target the old track are killed so they don't act on the next track's
            // values.
            if (_volumeControlTweener != null)
            {
                _volumeControlTweener.Kill(false);
                _volumeControlTweener = null;
            }

            if (_musicLowPassTweener != null)
            {
                _musicLowPassTweener.Kill(false);
                _musicLowPassTweener = null;
            }
        }

        if (!string.IsNullOrEmpty(musicPrefabName))
        {
            MusicLoadingData musicLoadData = new MusicLoadingData();
            musicLoadData.musicPrefabName = musicPrefabName;
            musicLoadData.loop = loop;
            musicLoadData.volume = volume;
            musicLoadData.fadeOut = fadeOut;
            musicLoadData.fadeIn = fadeIn;
            musicLoadData.forceRestart = forceRestart;

            if (!_preloadedMusic.TryGetValue(musicPrefabName, out musicLoadData.audioClip))
            {
                musicLoadData.audioClip = Resources.Load<AudioClip>("Sound/Music/" + musicPrefabName);
                if (musicLoadData.audioClip == null)
                {
                    // The clip is neither cached nor in Resources, so the loader fetches it and
                    // calls OnMusicLoaded later; _musicLoading stays true until then.
                    _musicLoader.LoadMusic(musicLoadData, OnMusicLoaded);
                }
                else
                {
                    OnMusicLoaded(musicLoadData);
                }
            }
            else
            {
                musicLoadData.audioClip = _preloadedMusic[musicPrefabName];
                OnMusicLoaded(musicLoadData);
            }

        }
        else
        {
            _musicLoading = false;
        }
    }

    /// <summary>
    /// A null result only clears the loading flag, so the music stays silent and
    /// _currentPlayingMusic still names the requested track. Otherwise it takes a pooled channel
    /// under the listener and starts the clip, fading in when fadeIn is above 0.
    /// </summary>
    private void OnMusicLoaded(object musicLoadData)
    {
        if (musicLoadData == null)
        {
            _musicLoading = false;
            return;
        }

        MusicLoadingData data = musicLoadData as MusicLoadingData;

        GameObject soundChannelPrefab = PoolManager.Instance.Instantiate("Sound/SoundChannel");
        soundChannelPrefab.transform.SetParent(_listener.transform, false);
        _musicChannel = soundChannelPrefab.GetComponent<AudioSource>();
        _musicLowPassFilter = soundChannelPrefab.GetComponent<AudioLowPassFilter>();


        _musicChannel.clip = data.audioClip;

        if (_crossFadeTween != null)
        {
            _crossFadeTween.Kill(false);
            _crossFadeTween = null;
        }

        if (data.fadeIn > 0)
        {
            // Starts from silence; the tween then raises the fade multiplier to data.volume over
            // data.fadeIn seconds.
            MusicFadeControl = 0;

            _crossFadeTween = DOTween.To(
                    () => MusicFadeControl,
                    val => { MusicFadeControl = val; },
                    data.volume,
                    data.fadeIn
            );
        }
        else
        {
            MusicFadeControl = data.volume;
        }


        _musicChannel.panStereo = 0;
        _musicChannel.pitch = 1;
        _musicChannel.loop = data.loop;

        // Each new track starts unfiltered and at full control volume, whatever the previous track
        // had.
        MusicLowPass = 1;
        MusicVolumeControl = 1;

        _musicChannel.Play();

        _musicLoading = false;
    }

    private void ReleaseMusic(AudioSource audioS)
    {
        ReleaseChannel(audioS);
    }

    #endregion

    #region Control

    /// <summary>
    /// Wraps ReleaseChannel so a failure during release is logged instead of breaking delayed
    /// callbacks or loops.
    /// </summary>
    private void ReleaseAudioSource(AudioSource audioS)
    {
        try
        {
            ReleaseChannel(audioS);
        }
        catch (System.Exception ex)
        {
            Debug.LogException(ex);
        }
    }

    /// <summary>
    /// Returns the channel to the pool without a clip and with its low-pass filter off, so the next
    /// user of the pooled object starts clean.
    /// </summary>
    private void ReleaseChannel(AudioSource channel)
    {
        if (channel == null)
            return;

        channel.Stop();
        channel.clip = null;
        
        PoolManager.Instance.Release(channel.gameObject);
        AudioLowPassFilter lowPassFilter = channel.GetComponent<AudioLowPassFilter>();
        lowPassFilter.enabled = false;
        
    }

    /// <summary>
    /// Hides a stop channel without giving up ownership; PlaySoundStop turns it back on for its
    /// next sound.
    /// </summary>
    private void DisableAudioSource(AudioSource channel)
    {
        try
        {
            channel.enabled = false;

            channel.gameObject.SetActive(false);
        }
        catch (System.Exception ex)
        {
            Debug.LogException(ex);
        }
    }

    private void Initialize()
    {
        if (!_initialized)
        {
            _initialized = true;

            _listener = Object.Instantiate(Resources.Load("Sound/SoundListener")) as GameObject;
            _musicLoader = _listener.AddComponent<MusicLoader>();

            Object.DontDestroyOnLoad(_listener);
        }
    }

    #endregion

    #region SoundFX

    /// <summary>
    /// Throttles one sound name: the first call always plays, and later calls play only if more
    /// than delay seconds have passed and the listener has fewer than limit children. Example: with
    /// the default delay of 0.1, a play at 2.00 blocks a call at 2.05 but not one at 2.15.
    /// </summary>
    public void PlaySoundOnce(string soundPrefabName, float volume = 1.0f, float pitch = 1.0f, float pan = 0, float delay = 0.1f, int limit = 20)
    {
        // The limit reads the listener, which PlaySound makes only while sound effects are on.
        Initialize();
        float time = Time.time;
        float lastTime;
        bool play;
        if (_soundTimingCache.TryGetValue(soundPrefabName, out lastTime))
        {
            play = time - lastTime > delay && _listener.transform.childCount < limit;
        }
        else
        {
            play = true;
        }

        if (play)
        {
            // The time is recorded only when the sound passes the throttle, so calls that were
            // blocked don't push the window forward.
            _soundTimingCache[soundPrefabName] = time;
            PlaySound(soundPrefabName, volume, pitch, pan);
        }
    }

    /// <summary>
    /// Plays on the named persistent channel and hides it once the clip ends. Returns at once when
    /// sound effects are off.
    /// </summary>
    public void PlaySoundStop(string soundPrefabName, string stopChannel, float volume = 1.0f, float pitch = 1.0f, float pan = 0)
    {
        if (!UserSettings.Instance.CurrentSettings.SfxActive)
            return;

        Initialize();

        StopChannel channel;
        if (!_stopChannels.TryGetValue(stopChannel, out channel))
        {
            GameObject soundChannelPrefab = Object.Instantiate(Resources.Load("Sound/SoundChannel")) as GameObject;
            soundChannelPrefab.name = "Channel_" + stopChannel;
            Object.DontDestroyOnLoad(soundChannelPrefab);

            soundChannelPrefab.transform.SetParent(_listener.transform, false);
            channel = new StopChannel();
            channel.audioSource = soundChannelPrefab.GetComponent<AudioSource>();
            _stopChannels[stopChannel] = channel;
        }

        // Kills the previous sound's pending hide, which would otherwise switch off this new sound
        // partway through.
        if (channel.disableTween != null)
        {
            channel.disableTween.Kill(false);
            channel.disableTween = null;
        }

        channel.audioSource.Stop();
        channel.audioSource.time = 0.0f;
        channel.audioSource.enabled = true;
        channel.audioSource.gameObject.SetActive(true);

        // False keeps the channel out of the pool; the delayed call below only disables it.
        float length = PlaySoundOnChannel(soundPrefabName, volume, pitch, pan, channel.audioSource, false);
        if (length > 0)
        {
            AudioSource tmp = channel.audioSource;
            channel.disableTween = DOVirtual.DelayedCall(length, delegate ()
            {
                DisableAudioSource(tmp);
            });
        }
        else
        {
            channel.audioSource.enabled = false;
            channel.audioSource.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Each call takes its own pooled channel, so overlapping sounds don't cut each other off; the
    /// channel returns to the pool after the clip ends.
    /// </summary>
    public void PlaySound(string soundPrefabName, float volume = 1.0f, float pitch = 1.0f, float pan = 0)
    {
        if (!UserSettings.Instance.CurrentSettings.SfxActive)
            return;

        Initialize();

        GameObject soundChannelPrefab = PoolManager.Instance.Instantiate("Sound/SoundChannel");
        if (soundChannelPrefab != null)
        {
            soundChannelPrefab.transform.SetParent(_listener.transform, false);
            AudioSource channel = soundChannelPrefab.GetComponent<AudioSource>();

            PlaySoundOnChannel(soundPrefabName, volume, pitch, pan, channel, true);
        }
    }

    /// <summary>
    /// Loads the clip by its full Resources path, unlike music, which adds a prefix. Returns the
    /// time to keep the channel alive, or 0 if there is no channel or no clip.
    /// </summary>
    private float PlaySoundOnChannel(string soundPrefabName, float volume, float pitch, float pan, AudioSource soundChannel, bool releaseAtEnd)
    {
        if (soundChannel == null)
            return 0.0f;

        AudioClip clip = Resources.Load<AudioClip>(soundPrefabName);
        if (clip == null)
        {
            Debug.LogWarning("SoundFX missing : " + soundPrefabName);
            // A stop channel stays its owner's; PlaySoundStop hides it when nothing played.
            if (releaseAtEnd)
                ReleaseAudioSource(soundChannel);
            return 0.0f;
        }

        soundChannel.Stop();
        soundChannel.time = 0.0f;
        soundChannel.enabled = true;
        soundChannel.gameObject.SetActive(true);

        soundChannel.clip = clip;
        soundChannel.volume = SFX_MASTER_VOLUME * volume;
        soundChannel.panStereo = pan;
        soundChannel.pitch = pitch;
        soundChannel.loop = false;

        soundChannel.Play();

        // Playback length scaled by pitch plus a 0.25 s margin. Example: a 2 s clip at pitch 2
        // gives 1.25 s. Only a negative pitch makes it zero or less.
        float length = clip.length / pitch + 0.25f;

        if (releaseAtEnd)
        {
            if (length <= 0)
            {
                ReleaseAudioSource(soundChannel);
            }
            else
            {
                if (soundChannel != null)
                {
                    DOVirtual.DelayedCall(length, delegate ()
                    {
                        // SetTarget ties this delayed release to the channel, so StopSound's
                        // DOTween.Kill(channel) cancels it before releasing early.
                        ReleaseAudioSource(soundChannel);
                    }).SetTarget(soundChannel);
                }
            }
        }

        return length;
    }
    /// <summary>
    /// Releases every active channel under the listener whose clip is the named one, killing its
    /// scheduled release first so it isn't released twice.
    /// </summary>
    public void StopSound(string soundPrefabName)
    {
        Initialize();
        AudioClip clip = Resources.Load<AudioClip>(soundPrefabName);
        foreach (AudioSource channel in _listener.GetComponentsInChildren<AudioSource>())
        {
            if (channel.clip == clip)
            {
                DOTween.Kill(channel);
                ReleaseAudioSource(channel);
            }
        }
    }

    /// <summary>
    /// Replaces any fade in progress with one that starts from the current control value.
    /// </summary>
    public void FadeMusicVolumeControl(float volume, float fadeTime)
    {
        if (_volumeControlTweener != null)
        {
            _volumeControlTweener.Kill(false);
            _volumeControlTweener = null;
        }

        _volumeControlTweener = DOTween.To(
                    () => MusicVolumeControl,
                    val => { MusicVolumeControl = val; },
                    volume,
                    fadeTime
        );
    }

    /// <summary>
    /// Silences the music while an ad plays; FadeOnMasterVolume brings it back.
    /// </summary>
    public void FadeOffMasterVolume()
    {
        FadeMusicVolumeControl(0f, 0.3f);
    }

    public void FadeOnMasterVolume()
    {
        FadeMusicVolumeControl(1f, 0.3f);
    }

    public void PlayClicSound()
    {
        PlaySound("Sound/SoundFX/button_click");
    }

    /// <summary>
    /// Tweens MusicLowPass toward limit, where 1 means no filtering; a fade already running is
    /// killed first.
    /// </summary>
    public void FadeMusicLowPass(float limit, float fadeTime)
    {
        if (_musicLowPassTweener != null)
        {
            _musicLowPassTweener.Kill(false);
            _musicLowPassTweener = null;
        }

        _musicLowPassTweener = DOTween.To(
                    () => MusicLowPass,
                    val => { MusicLowPass = val; },
                    limit,
                    fadeTime
        );
    }

    #endregion
}

/// <summary>
/// Carries one PlayMusic request through the loader and back to OnMusicLoaded.
/// </summary>
public class MusicLoadingData
{
    public string musicPrefabName;
    public bool loop;
    public float volume;
    public float fadeOut;
    public float fadeIn;
    public bool forceRestart;
    public AudioClip audioClip;
}

/// <summary>
/// A persistent named channel and the delayed call that will hide it.
/// </summary>
public class StopChannel
{
    public AudioSource audioSource;
    public Tween disableTween;
}
