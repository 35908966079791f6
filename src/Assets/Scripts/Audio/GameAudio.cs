/*
 * Plays the game's non-positional sounds and music and sets the mixer volumes. Awake registers the
 * first instance as the shared Instance and adds one AudioSource per UISound under a child object,
 * each routed to the music or sfx mixer group. Start pushes the saved volume settings into the
 * mixer. Play and Stop find a sound by its clipName, and SceneBGM maps a scene to its background
 * track. World emitters also ask it for Volume2D instances through GetVolume2D.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;

[System.Serializable]
public class WorldSound
{
    /// <summary>
    /// Key that WorldAudio.Play and Stop search for; with duplicate names, Array.Find returns the
    /// first entry.
    /// </summary>
    public string clipName;
    public AudioClip clip;
    /// <summary>
    /// Filled in by WorldAudio.Start at runtime, so any value set in the inspector is replaced.
    /// </summary>
    public Volume2D volume2D;

    public bool loop;

    [Range(0, 1)]
    public float volume = 0.5f;
}

[System.Serializable]
public class UISound
{
    public string clipName;
    public AudioClip clip;
    /// <summary>
    /// Assigned in Awake, so an AudioSource set in the inspector is overwritten.
    /// </summary>
    public AudioSource source;

    /// <summary>
    /// Chooses the mixer group: true routes to musicGroup, false to sfxGroup.
    /// </summary>
    public bool isMusic;
    public bool loop;

    [Range(0, 1)] public float volume = 0.5f;
}

public class GameAudio : MonoBehaviour
{
    public static GameAudio Instance { get; private set; }
    [SerializeField]
    private Saves saves;
    private Transform sourceHolder;
    public UISound[] uiSounds;

    public AudioMixer masterMixer;
    public AudioMixerGroup sfxGroup;
    public AudioMixerGroup musicGroup;

    public Volume2D volume2DPrefab;

    public Volume2D GetVolume2D(Vector3 position) {
        return Instantiate(volume2DPrefab, position, Quaternion.identity);
    }

    private void Awake() {
        // The first GameAudio to wake becomes Instance; any later one destroys its own GameObject.
        if (Instance == null) Instance = this;
        else {
            Destroy(gameObject);
        }
        // Every UISound gets its own AudioSource component, all on this one child object, so each
        // keeps its own clip, volume and loop.
        sourceHolder = new GameObject("sourceHolder").transform;
        sourceHolder.parent = transform;
        foreach (UISound uiSound in uiSounds) {
            uiSound.source                    = sourceHolder.gameObject.AddComponent<AudioSource>();
            uiSound.source.clip               = uiSound.clip;
            uiSound.source.volume             = uiSound.volume;
            uiSound.source.loop               = uiSound.loop;
            uiSound.source.outputAudioMixerGroup = uiSound.isMusic ? musicGroup : sfxGroup;
        }
    }

    private void Start()
    {
        LoadSetting(saves.gameSetting);
    }

    public void LoadSetting(GameSetting gameSetting) {
        SetVolume(gameSetting.masterVolume, gameSetting.sfxVolume, gameSetting.musicVolume);
    }

    /// <summary>
    /// Inputs are linear 0..1; -1 leaves that mixer channel unchanged, so callers can change one
    /// channel alone.
    /// </summary>
    public void SetVolume(float master = -1, float sfx = -1, float music = -1)
    {
        float LinearToDecibels(float value) {
            // Converts linear gain to decibels: 1 gives 0 dB and 0.5 gives about -6 dB. The 0.0001
            // floor turns 0 into -80 dB rather than the negative infinity of Log10(0).
            return (Mathf.Log10(Mathf.Max(value, 0.0001f)) * 20);
        }
        if(master != -1)
            masterMixer.SetFloat("masterVolume", LinearToDecibels(master));
        // SfxVolume [0, 1]
        if (sfx != -1)
            masterMixer.SetFloat("sfxVolume", LinearToDecibels(sfx));
        // MusicVolume [0, 1]
        if (music != -1) 
            masterMixer.SetFloat("musicVolume", LinearToDecibels(music));
    }
    
    public void Play(string clipName, bool playOneShot = false) {
        // Unknown names return silently; the first match by clipName wins.
        UISound sound = Array.Find(uiSounds, (sound) => sound.clipName == clipName);
        if (sound == null) {
            return;
        }
        if (playOneShot) {
            // PlayOneShot layers the clip over whatever the source is playing, whereas Play
            // restarts the source's own clip.
            sound.source.PlayOneShot(sound.clip);
        }
        else {
            sound.source.Play();
        }
    }

    public void Stop(string clipName) {
        UISound sound = Array.Find(uiSounds, (sound) => sound.clipName == clipName);
        if (sound == null) {
            return;
        }
        sound.source.Stop();
    }

    /// <summary>
    /// load true starts the scene's track and false stops it; scenes with no case do nothing.
    /// </summary>
    public void SceneBGM(SceneIndex sceneIndex, bool load) {
        void SetBGM(string clipName) {
            if(load)
                Play(clipName);
            else
                Stop(clipName);
        }
        switch (sceneIndex) {
            case SceneIndex.MainMenu:
                SetBGM("mainMenuBGM");
                break;
            case SceneIndex.OriginalLab:
                SetBGM("originalLabBGM");
                break;
        }
    }
    
                
}
