/*
 * Holds clip lists set up in the inspector, turns them into lookup tables once at startup, then
 * plays one-shot effects, background music and looping effects. InitAudioManager must run first:
 * its coroutine can stream clips from StreamingAssets, builds the dictionaries, and only then
 * calls the given callback. The play methods index those dictionaries, so they throw if called
 * before the callback has fired. The music and sound on/off flags are stored in PlayerPrefs, and
 * DOTween tweens change pitch and volume on unscaled time.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class AudioManager : MonoSingleton<AudioManager> {
    /// <summary>
    /// These lists pair up by index: entry i of a type list is keyed to clip i of the matching clip
    /// list. They are set to null once loading ends.
    /// </summary>
    [HideInInspector] public List<SFX>        m_sfxTypeList;
    [HideInInspector] public List<AudioClip>  m_sfxList;
    [HideInInspector] public List<BGM>        m_bgmTypeList;
    [HideInInspector] public List<AudioClip>  m_bgmList;
    [HideInInspector] public List<SFX_LOOP>   m_loopTypeList;
    [HideInInspector] public List<AudioClip>  m_loopList;

    public AudioSource  m_sfxSource;
    public AudioSource  m_bgmSource;
    /// <summary>
    /// Each looping effect gets its own AudioSource added to this object during loading.
    /// </summary>
    public GameObject   m_loopObject;
    public bool         m_isStreamingAudio;
    public AudioMapper  m_mapper;

    /// <summary>
    /// A sound effect cannot be played again until this many real seconds have passed since it last
    /// started.
    /// </summary>
    public float m_betweenSFXDelay = 0.01f; // in second

    Dictionary<SFX, AudioClip>      m_sfxDict;
    Dictionary<BGM, AudioClip>      m_bgmDict;
    Dictionary<SFX_LOOP, AudioSource> m_loopDict;

    /// <summary>
    /// Sound effects started within the last m_betweenSFXDelay seconds, so the same effect is not
    /// stacked in one moment.
    /// </summary>
    Dictionary<SFX, AudioClip>      m_playedSFXDict;

    System.Action   m_dataEventCallback;

    bool m_isMusicOn;
    bool m_isSFXOn;
    /// <summary>
    /// Remembers that music was requested, even while music is muted, so SetMusicOn(true) can start
    /// it again.
    /// </summary>
    bool m_isPlayBGM;

    protected override void Awake() {
        base.Awake();

        // Reads the saved settings early, before any toggle or play call can use the flags.
        m_isMusicOn = GetMusicOn();
        m_isSFXOn = GetSFXOn();

        m_playedSFXDict = new Dictionary<SFX, AudioClip>();
    }

    /// <summary>
    /// The callback runs once, after the dictionaries are built, and is then cleared.
    /// </summary>
    public void InitAudioManager(System.Action callback) {
        m_dataEventCallback = callback;
        StartCoroutine(LoadAudioDataCoroutine());
    }

    #region toggle and setter functions
    /// <summary>
    /// Flips each flag separately, so if music and sound differ they stay different. Only the new
    /// sound state is returned.
    /// </summary>
    public bool ToggleAudioOn() {
        ToggleMusicOn();
        return ToggleSFXOn();
    }

    public bool ToggleMusicOn() {
        m_isMusicOn = !m_isMusicOn;
        SetMusicOn(m_isMusicOn);

        Debug.Log("Music: " + m_isMusicOn);
        return m_isMusicOn;
    }

    public bool ToggleSFXOn() {
        m_isSFXOn = !m_isSFXOn;
        SetSFXOn(m_isSFXOn);

        Debug.Log("SFX: " + m_isSFXOn);
        return m_isSFXOn;
    }

    public void SetMusicOn(bool value) {
        m_isMusicOn = value;
        var i = 0;

        if (value) {
            i = 1;

            // play bgm if set to play previously
            if (m_isPlayBGM) {
                // Resumes BGM.GAMEPLAY whatever track was requested before, at full volume.
                PlayBGM(BGM.GAMEPLAY, 1f);
            }
        } else {
            m_bgmSource.Stop();
        }

        // Saved as 1 or 0. GetMusicOn treats a missing key as 1, so music defaults to on.
        PlayerPrefs.SetInt("___music___", i);
    }

    public void SetSFXOn(bool value) {
        m_isSFXOn = value;
        var i = 0;

        if (value) {
            i = 1;
        }

        PlayerPrefs.SetInt("___sound___", i);
    }

    public bool GetMusicOn() {
        // The default of 1 means a fresh install starts with music on.
        var value = PlayerPrefs.GetInt("___music___", 1);
        if (value == 1) {
            return true;
        }
        return false;
    }

    public bool GetSFXOn() {
        var value = PlayerPrefs.GetInt("___sound___", 1);
        if (value == 1) {
            return true;
        }
        return false;
    }
    #endregion

    #region play audio functions
    public void PlaySFX(SFX sfx, int variation = 1, float vol = 1f) {
        if (!m_isSFXOn) return;
        // Drops the call if this same effect started less than m_betweenSFXDelay ago.
        if (m_playedSFXDict.ContainsKey(sfx)) return;

        // The coroutine adds the key before its first yield, so the key is already present for any
        // further call in this frame. It records the base effect, before the variation is chosen.
        StartCoroutine(UpdatePlayedSFXDict(sfx));

        // variation picks at random among consecutive enum values starting at sfx. For example,
        // sfx with value 10 and variation 3 gives Random.Range(10, 13), so 10, 11 or 12, because
        // the int upper bound is exclusive.
        if (variation > 1) {
            var startIndex = (int)sfx;
            var endIndex = startIndex + variation;
            var randIndex = Random.Range(startIndex, endIndex);

            sfx = (SFX)randIndex;
        }

        m_sfxSource.PlayOneShot(m_sfxDict[sfx], vol);
    }

    public void PlayBGM(BGM bgm, float vol = 1f) {
        // Set before the mute check, so a request made while muted is remembered.
        m_isPlayBGM = true;
        if (!m_isMusicOn) return;

        m_bgmSource.clip = m_bgmDict[bgm];
        m_bgmSource.volume = vol;
        m_bgmSource.Play();
    }

    public void PlaySFXLoop(SFX_LOOP loop, float vol = 1f) {
        if (!m_isSFXOn) return;

        // Throws if the loop type was not in m_loopTypeList when loading ran.
        var source = m_loopDict[loop];
        source.volume = vol;
        source.Play();
    }
    #endregion

    #region stop audio functions
    public void StopSFXLoop(SFX_LOOP loop) {
        var source = m_loopDict[loop];
        if (source.isPlaying) {
            source.Stop();
        }
    }

    public void StopBGM(BGM bgm) {
        // Clears the request flag so that turning music back on does not restart it. The bgm
        // argument is not used.
        m_isPlayBGM = false;
        if (m_bgmSource.isPlaying) {
            m_bgmSource.Stop();
        }
    }
    #endregion

    #region tune AV props
    public void FadeOutBGMVolume(float duration = 0.50f) {
        StartCoroutine(FadeOutBGMCoroutine(duration));
    }

    public void FadeInBGMVolume(float duration = 0.50f) {
        // Resets volume to 0 and pitch to 1, then tweens volume up. It does not start playback
        // itself.
        m_bgmSource.volume = 0f;
        m_bgmSource.pitch = 1f;

        TuneBGMVolume(1f, duration);
    }

    public void TuneAudioPitch(float val, float duration = 0.5f) {
        foreach (var key in m_loopDict.Keys) {
            var source = m_loopDict[key];
            DOTween.To(()  => { return source.pitch; },
                       (x) => { source.pitch = x; },
                                val, duration)
                   .SetEase(Ease.Linear)
                   .SetUpdate(true);
        }

        DOTween.To(()  => { return m_sfxSource.pitch; },
                   (x) => { m_sfxSource.pitch = x; },
                            val, duration)
               .SetEase(Ease.Linear)
               .SetUpdate(true);

        DOTween.To(()  => { return m_bgmSource.pitch; },
                   (x) => { m_bgmSource.pitch = x; },
                            val, duration)
               .SetEase(Ease.Linear)
               .SetUpdate(true);
    }

    public void TuneBGMVolume(float val, float duration = 0.5f) {
        DOTween.To(()  => { return m_bgmSource.volume; },
                   (x) => { m_bgmSource.volume = x; },
                            val, duration)
               .SetEase(Ease.Linear)
               .SetUpdate(true);
    }
    #endregion

    IEnumerator FadeOutBGMCoroutine(float duration) {
        TuneBGMVolume(0f, duration);
        // Waits real seconds, matching the unscaled tween, so a paused time scale does not hold up
        // the stop.
        yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(duration));

        // Going through StopBGM also clears m_isPlayBGM, so the faded track is not resumed by
        // SetMusicOn.
        StopBGM(BGM.GAMEPLAY);
    }

    IEnumerator UpdatePlayedSFXDict(SFX sfx) {
        // Add throws on a duplicate key. PlaySFX prevents that by checking ContainsKey first.
        m_playedSFXDict.Add(sfx, m_sfxDict[sfx]);

        yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(m_betweenSFXDelay));
        m_playedSFXDict.Remove(sfx);
    }

    IEnumerator LoadAudioDataCoroutine() {
        // load streaming assets if enabled
        if (m_isStreamingAudio) {
            // Streamed clips overwrite the list entries by index, so each clip list must already
            // have at least as many entries as its path list.
            if (m_mapper != null) {
                for (var i = 0; i < m_mapper.m_bgmPathList.Count; i++) {
                    var www = new WWW(AudioMapper.GetStreamingAssetPath(m_mapper.m_bgmPathList[i]));
                    // Yielding the WWW pauses this coroutine until the download finishes. Files
                    // load one at a time.
                    yield return www;

                    m_bgmList[i] = www.GetAudioClip(false);
                }

                for (var i = 0; i < m_mapper.m_sfxPathList.Count; i++) {
                    var www = new WWW(AudioMapper.GetStreamingAssetPath(m_mapper.m_sfxPathList[i]));
                    yield return www;

                    m_sfxList[i] = www.GetAudioClip(false);
                }

                for (var i = 0; i < m_mapper.m_loopPathList.Count; i++) {
                    var www = new WWW(AudioMapper.GetStreamingAssetPath(m_mapper.m_loopPathList[i]));
                    yield return www;

                    m_loopList[i] = www.GetAudioClip(false);
                }

                Debug.Log("Successfully loaded streaming assets");
            } else {
                Debug.LogWarning("AudioMapper not found!");
            }
        }

        m_sfxDict = new Dictionary<SFX, AudioClip>(m_sfxTypeList.Count);
        m_bgmDict = new Dictionary<BGM, AudioClip>(m_bgmTypeList.Count);
        m_loopDict = new Dictionary<SFX_LOOP, AudioSource>(m_loopTypeList.Count);

        // Dictionary.Add throws if a type appears twice in a type list, and a clip list shorter
        // than its type list throws on indexing.
        for (var i = 0; i < m_sfxTypeList.Count; i++) {
            m_sfxDict.Add(m_sfxTypeList[i], m_sfxList[i]);
        }

        for (var i = 0; i < m_bgmTypeList.Count; i++) {
            m_bgmDict.Add(m_bgmTypeList[i], m_bgmList[i]);
        }

        for (var i = 0; i < m_loopTypeList.Count; i++) {
            // One looping AudioSource per type, so several loops can play and be stopped
            // independently.
            var source = m_loopObject.AddComponent<AudioSource>();
            source.clip = m_loopList[i];
            source.playOnAwake = false;
            source.loop = true;

            m_loopDict.Add(m_loopTypeList[i], source);
        }

        // reset lists
        m_sfxTypeList = null;
        // The source lists are dropped after use, so this load can run only once per instance.
        m_sfxList = null;
        m_bgmTypeList = null;
        m_bgmList = null;
        m_loopTypeList = null;
        m_loopList = null;

        // trigger finished loaded data callback
        if (m_dataEventCallback != null) {
            // Cleared after invoking so the callback fires once.
            m_dataEventCallback();
            m_dataEventCallback = null;
        }

        yield return null;
    }
}
