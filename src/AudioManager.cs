/*
 * Plays music and sound effects from clips loaded out of Resources, keyed by asset name, over
 * caller-supplied pools of AudioSources used round-robin. Init stores the mixer and channels,
 * loads clips on first use, reapplies the music and sfx toggles, and sets initialized. Toggle and
 * music requests made earlier wait in coroutines until that flag is set. Starting a new track puts
 * it on the next music channel and runs a fade coroutine that silences the other channels and
 * raises the new one. Music on/off is done by setting exposed mixer volumes, and the on/off flags
 * gate playback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class AudioManager : Singleton<AudioManager> {
    // Mixers
    private AudioMixer masterMixer;

    // Sources
    private List<AudioSource> sfxChannels;
    private List<AudioSource> musicChannels;

    // Unique Sources
    private List<AudioSource> uniqueSFXchannels;

    // Containers
    private Dictionary<string, AudioClip> music = new Dictionary<string, AudioClip>();
    private Dictionary<string, AudioClip> sfx = new Dictionary<string, AudioClip>();

    // current playing sources
    AudioSource SFXSource;
    AudioSource MusicSource;

    // Current playing unique audiosource
    AudioSource UniqueSFXsource;

    private bool initialized;
    private int sfxsPlayed = 0;
    private int musicPlayed = 0;
    Coroutine fadeOutCoroutine;

    // Toggles
    public bool isMusicOn;
    public bool isSfxOn;

    bool isMusicWaitingToPlay;
    string lastClipTriedToPlay;
    float lastLevelTriedToPlay;

    /// <summary>
    /// Init can run again; clips load only while initialized is false, so only on the first call or
    /// after Reset. The toggle calls start coroutines that yield until initialized is set at the
    /// end of this method, so they take effect on a later frame.
    /// </summary>
    public void Init(AudioMixer masterMixer, List<AudioSource> sfxSources, List<AudioSource> musicSources, List<AudioSource> uniqueSources) {
        this.masterMixer = masterMixer;
        this.sfxChannels = sfxSources;
        this.uniqueSFXchannels = uniqueSources;
        this.musicChannels = musicSources;

        if (!initialized) {
            this.LoadAllMusic();
            this.LoadAllSFX();
        }

        ToggleMusic(this.isMusicOn);
        ToggleSfx(this.isSfxOn);

        StartTheParty();

        initialized = true;
    }

    public bool IsReady() {
        return initialized;
    }

    /// <summary>
    /// Stops every pending coroutine, including waiting toggles and queued music. It then clears
    /// the music channels, sfx channels and both clip tables, and clears initialized so the next
    /// Init reloads clips.
    /// </summary>
    public void Reset() {
        this.StopAllCoroutines();
        fadeOutCoroutine = null;
        sfxChannels.Clear();
        musicChannels.Clear();
        music.Clear();
        sfx.Clear();
        initialized = false;
    }


    void StartTheParty() {
        if (isMusicWaitingToPlay) {
            return;
        }
    }

    /// <summary>
    /// While music is off, the request is remembered so a later ToggleMusic(true) can replay it.
    /// Otherwise that memory is cleared and playback waits for initialization.
    /// </summary>
    public void PlayMusic(string clip, float level = 1.0f) {
        if (!isMusicOn) {
            lastClipTriedToPlay = clip;
            lastLevelTriedToPlay = level;
            return;
        }

        lastClipTriedToPlay = null;
        lastLevelTriedToPlay = 0;

        StartCoroutine(PlayMusicAfterInit(clip, level));
    }


    IEnumerator PlayMusicAfterInit(string clip, float level = 1.0f) {
        isMusicWaitingToPlay = true;
        while (!initialized) {
            yield return null;
        }

        isMusicWaitingToPlay = false;

        _PlayMusic(clip, level);
    }

    void _PlayMusic(string clip, float level = 1.0f) {
        // Channels are used in turn: with two music channels, the first track goes on channel 0,
        // the next on 1, then 0 again. Each new track lands on a different source from the one
        // being faded out.
        MusicSource = this.musicChannels[musicPlayed % musicChannels.Count];
        MusicSource.clip = music[clip];
        MusicSource.loop = true;
        MusicSource.Play();

        if (fadeOutCoroutine != null) {
            StopCoroutine(fadeOutCoroutine);
        }
        // Any earlier fade is stopped first so two coroutines never change the channel volumes at
        // once.
        fadeOutCoroutine = StartCoroutine("FadeOutMusicSources");

        musicPlayed++;
        EaseMusicPlayback(MusicSource, level);
    }

    /// <summary>
    /// With no source given, the current music source is used. The level maps linearly onto a
    /// low-pass cutoff: 1 gives 22000 Hz, 0.5 gives 11000 Hz, 0 is clamped up to 10 Hz. Sources
    /// without the filter component are left unchanged.
    /// </summary>
    public void EaseMusicPlayback(AudioSource currentMusicSource = null, float level = 1.0f) {
        level = Mathf.Clamp01(level);

        if (currentMusicSource == null) {
            currentMusicSource = MusicSource;
        }

        var filter = currentMusicSource.gameObject.GetComponent<AudioLowPassFilter>();
        if (filter != null) {
            var toCutOffFrequency = 22000f * level;
            filter.cutoffFrequency = Mathf.Clamp(toCutOffFrequency, 10f, 22000f);
        }
    }

    IEnumerator FadeOutMusicSources() {
        List<AudioSource> downs = new List<AudioSource>();
        float FadeTime = 0.3f;

        foreach (AudioSource channel in musicChannels) {
            if (channel != MusicSource) {
                downs.Add(channel);
            }
        }

        // Every faded channel is lowered by the same step, taken from the first one's starting
        // volume. The loop ends once that first channel reaches zero.
        float startVolume = downs.Count > 0 ? downs[0].volume : 0f;
        // Every other music channel fades linearly to zero over about 0.3 seconds, then stops; the
        // new source then rises by 0.1 per 0.3 seconds until it reaches full volume.
        while (downs.Count > 0 && downs[0].volume > 0) {
            foreach (AudioSource channel in downs) {
                channel.volume -= startVolume * Time.deltaTime / FadeTime;
            }
            yield return null;
        }
        foreach (AudioSource channel in downs) {
            channel.Stop();
        }

        // Starting from silence, the rise of 0.1 per 0.3 seconds takes about 3 seconds to reach 1.
        // If the source is already at 1 or above, the coroutine ends at once.
        while (MusicSource.volume < 1.0f) {
            MusicSource.volume += 0.1f * Time.deltaTime / FadeTime;
            yield return null;
        }
    }

    /// <summary>
    /// Returns the channel index that StopSfx accepts. Example: with 3 channels and 4 sounds
    /// played, the clip goes on channel 1 and whatever that channel held is stopped. It returns 0
    /// when sfx is off or the name is unknown, and the counter advances only when a clip actually
    /// plays.
    /// </summary>
    public int PlaySfx(string name, float pitch = 1f, bool loop = false) {
        if (!isSfxOn) {
            return 0;
        }

        var chan = 0;

        if (sfx.ContainsKey(name)) {
            SFXSource = sfxChannels[sfxsPlayed % sfxChannels.Count];
            chan = sfxsPlayed % sfxChannels.Count;
            if (SFXSource == null) {
                return chan;
            }

            SFXSource.Stop();
            SFXSource.clip = sfx[name];
            SFXSource.loop = loop;
            SFXSource.pitch = pitch;
            SFXSource.Play();
            sfxsPlayed++;
        }

        return chan;
    }

    public int PlayUniqueSfx(string name, float pitch = 1f, bool loop = false) {
        if (!isSfxOn) {
            return 0;
        }

        var chan = 0;

        if (sfx.ContainsKey(name)) {
            // Shares the sfxsPlayed counter with PlaySfx, so the unique channel picked depends on
            // every sound played so far. Example: with 2 unique channels and a counter of 5, it
            // picks channel 1.
            UniqueSFXsource = uniqueSFXchannels[sfxsPlayed % uniqueSFXchannels.Count];
            chan = sfxsPlayed % uniqueSFXchannels.Count;
            if (UniqueSFXsource == null) {
                return chan;
            }

            UniqueSFXsource.Stop();
            UniqueSFXsource.clip = sfx[name];
            UniqueSFXsource.loop = loop;
            UniqueSFXsource.pitch = pitch;
            UniqueSFXsource.Play();
            sfxsPlayed++;
        }

        return chan;
    }

    /// <summary>
    /// channel must be an index returned by PlaySfx. An index outside the list makes the List
    /// indexer throw ArgumentOutOfRangeException.
    /// </summary>
    public void StopSfx(int channel) {
        SFXSource = sfxChannels[channel];
        SFXSource.Stop();
    }

    public void StopUniqueSfx(int channel) {
        UniqueSFXsource = uniqueSFXchannels[channel];
        UniqueSFXsource.Stop();
    }

    public void ToggleSfx(bool vol) {
        StartCoroutine(ToggleSfxAfterInit(vol));
    }

    IEnumerator ToggleSfxAfterInit(bool vol) {
        while (!initialized) {
            yield return null;
        }
        _ToggleSfx(vol);
    }

    /// <summary>
    /// 0 dB leaves the mixer groups at their normal level, and -80 dB mutes them.
    /// </summary>
    void _ToggleSfx(bool vol) {
        if (vol) {
            masterMixer.SetFloat("SFXVolume", 0f);
            masterMixer.SetFloat("SFXVolume2", 0f);
            masterMixer.SetFloat("SFXVolume3", 0f);
            masterMixer.SetFloat("SFXVolume4", 0f);
        } else {
            masterMixer.SetFloat("SFXVolume", -80f);
            masterMixer.SetFloat("SFXVolume2", -80f);
            masterMixer.SetFloat("SFXVolume3", -80f);
            masterMixer.SetFloat("SFXVolume4", -80f);
        }

        isSfxOn = vol;
    }

    public void ToggleMusic(bool vol) {
        StartCoroutine(ToggleMusicAfterInit(vol));
    }

    /// <summary>
    /// After the mixer is unmuted it waits one more frame, then replays the clip that PlayMusic
    /// recorded while music was off.
    /// </summary>
    IEnumerator ToggleMusicAfterInit(bool vol) {
        while (!initialized) {
            yield return null;
        }
        _ToggleMusic(vol);

        yield return null;

        if (vol) {
            if (!string.IsNullOrEmpty(lastClipTriedToPlay)) {
                PlayMusic(lastClipTriedToPlay, lastLevelTriedToPlay);
            }
        }
    }

    void _ToggleMusic(bool vol) {
        if (vol) {
            masterMixer.SetFloat("MusicVolume", 0f);
            masterMixer.SetFloat("MusicVolume2", 0f);
            masterMixer.SetFloat("MusicVolume3", 0f);
        } else {
            masterMixer.SetFloat("MusicVolume", -80f);
            masterMixer.SetFloat("MusicVolume2", -80f);
            masterMixer.SetFloat("MusicVolume3", -80f);
        }

        isMusicOn = vol;
    }

    /// <summary>
    /// Clips are keyed by asset name. Dictionary.Add throws on a duplicate name, so two clips with
    /// the same name in the folder stop the load.
    /// </summary>
    void LoadAllMusic() {
        AudioClip[] loadedAudioClips = Resources.LoadAll<AudioClip>("Audio/Music");
        foreach (AudioClip clip in loadedAudioClips) {
            music.Add(clip.name, clip);
        }
    }

    void LoadAllSFX() {
        AudioClip[] loadedAudioClips = Resources.LoadAll<AudioClip>("Audio/SFX");
        foreach (AudioClip clip in loadedAudioClips) {
            sfx.Add(clip.name, clip);
        }
    }

    /// <summary>
    /// Only stops the current music source and the last used sfx source and clears the flags. Mixer
    /// levels are left as they are.
    /// </summary>
    public void MuteAll() {
        if (MusicSource != null) {
            MusicSource.Stop();
        }

        if (SFXSource != null) {
            SFXSource.Stop();
        }

        isMusicOn = false;
        isSfxOn = false;
    }

    public void UnmuteAll() {
        if (MusicSource != null) {
            MusicSource.Play();
        }

        if (SFXSource != null) {
            SFXSource.Play();
        }

        isMusicOn = true;
        isSfxOn = true;
    }
}
