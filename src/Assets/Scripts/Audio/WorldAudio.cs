/*
 * Gives a world object its own sounds whose volume fades with distance to the player. Start needs
 * GameAudio.Instance to exist. For each WorldSound it creates a Volume2D at the object's position,
 * parents it under a holder child and configures its AudioSource on the sfx group. Update passes
 * the 2D player distance to every Volume2D. Play and Stop look sounds up by clipName.
 */
using System;
using UnityEngine;

public class WorldAudio : MonoBehaviour
{
    public WorldSound[] worldSounds;
    public bool attenuate = true;

    private void Start() {
        // The holder child keeps the Volume2D instances together and makes them move with this
        // object.
        var holder = new GameObject("audioSourceHolder").transform;
        holder.parent = transform;
        foreach (WorldSound worldSound in worldSounds) {
            var volume2D = GameAudio.Instance.GetVolume2D(transform.position);
            volume2D.transform.SetParent(holder);
            worldSound.volume2D = volume2D;
            AudioSource source = volume2D.source;
            source.clip = worldSound.clip;
            source.volume = worldSound.volume;
            source.loop = worldSound.loop;
            // Sounds start only through Play or PlayRand, never on their own.
            source.playOnAwake = false;
            source.outputAudioMixerGroup = GameAudio.Instance.sfxGroup;
        }
    }

    private void Update() {
        // Without a player, or with attenuate off, each Volume2D keeps its last volume.
        if(!Engine.player)
            return;
        if(!attenuate)
            return;
        // Vector2.Distance ignores z, so only the x/y separation counts.
        float distance = Vector2.Distance(transform.position, Engine.player.transform.position);
        foreach (var worldSound in worldSounds) {
            worldSound.volume2D.UpdateVolume(distance);
        }
    }

    public void Play(string name, bool playOneShot = false)
    {
        var worldSound = Array.Find(worldSounds, (sound) => sound.clipName == name);
        if (worldSound == null) {
            return;
        }
        var source = worldSound.volume2D.source;
        if (playOneShot) {
            source.PlayOneShot(worldSound.clip);
        }
        else {
            source.Play();
        }
    }

    public void Stop(string name)
    {
        var worldSound = Array.Find(worldSounds, (sound) => sound.clipName == name);
        if (worldSound == null) {
            return;
        }
        worldSound.volume2D.source.Stop();
    }

    public void PlayRand(string name, int length, bool playOneShot = false) {
        // Random.Range with ints excludes the maximum: name "step" with length 3 plays "step0",
        // "step1" or "step2".
        Play($"{name}{UnityEngine.Random.Range(0, length)}", playOneShot);
    }
}
