/*
 * Crossfades looping engine clips by the rpm read from the EngineController on the Player-tagged
 * object. Start spaces each clip's mixpoint evenly up to 8000 rpm, gives it a band of ±35% and
 * adds its own looping AudioSource routed to the mixer's first "Master" group. Every Update
 * recomputes each clip's pitch and volume and copies them onto the sources by index. At zero or
 * negative rpm all sources are silenced and their pitch set to 0.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

public class EngineSound
{
    public float volume { get; set; }
    public float pitch { get; set; }
    public float lowValue { get; set; }
    public float highValue { get; set; }
    public float mixpoint { get; set; }
    public float startValue { get; set; }
}
public class EngineSoundController : MonoBehaviour
{
    public AudioClip[] engineSounds;
    public AudioMixer mixer;
    AudioSource[] audioSources;
    List<EngineSound> sounds = new List<EngineSound>();
    float rpmMax;
    float mixRatio = 0.35f;
    EngineController ec;
    float currentRpm;

    void Awake()
    {
        // Replaced in Start by the sources read back with GetComponents.
        audioSources = new AudioSource[engineSounds.Length];
    }

    void Start()
    {
        ec = GameObject.FindGameObjectWithTag("Player").GetComponent<EngineController>();

        rpmMax = 8000;

        for (int i = 0; i < engineSounds.Length; ++i)
        {
            EngineSound sound = new EngineSound();
            sound.volume = 0;
            sound.pitch = 0;

            // With four clips, the mixpoints are 2000, 4000, 6000 and 8000.
            sound.mixpoint =  rpmMax / engineSounds.Length * (i+1);

            // Each band after the first starts where the previous clip's high limit ends; with
            // four clips, clip 1 starts at 2000 × 1.35 = 2700.
            if (i == 0)
                sound.startValue = 0;
            else
            sound.startValue = sounds[i-1].highValue;

            //calculate lower and upper limits around the mixpoint for each engine sound. the last sound
            //should only have a high limit which is the same as its mixpoint because we don't want to
            //add full speed engine sound even after the final gear has reached its limit.
            if (i < engineSounds.Length - 1)
            {
                // For a mixpoint of 2000 this gives 1300 to 2700.
                sound.lowValue = sound.mixpoint * (1 - mixRatio);
                sound.highValue = sound.mixpoint * (1 + mixRatio);
            }
            else
            {
                sound.lowValue = sound.mixpoint;
                sound.highValue = sound.mixpoint;
            }

            AudioSource aSource = gameObject.AddComponent<AudioSource>();

            //setup our AudioSource
            aSource.clip = engineSounds[i];
            aSource.loop = true;
            aSource.volume = sound.volume;
            aSource.pitch = sound.pitch;
            aSource.priority = i + 10;
            aSource.outputAudioMixerGroup = mixer.FindMatchingGroups("Master")[0];
            aSource.Play();

            sounds.Add(sound);
        }

        // SoundFormula pairs these sources with the sounds list by index.
        audioSources = GetComponents<AudioSource>();
        sounds.TrimExcess();
    }

    void Update()
    {
        SoundFormula();
    }

    public void SoundFormula()
    {
        currentRpm = ec.rpm;
        if (currentRpm > 0)
        {
            for (int i = 0; i < engineSounds.Length; ++i)
            {
                if (i == 0)
                {
                    // The first clip's pitch scales linearly: 1500 rpm gives pitch 2.
                    sounds[i].pitch = currentRpm / 750;
                }
                else
                {
                    // With four clips at 3000 rpm, clip 1 gets 1 + (3000 − 1300) / (5400 − 1300) ≈
                    // 1.41.
                    sounds[i].pitch = 1 + (currentRpm - sounds[i-1].lowValue) / (sounds[i].highValue - sounds[i-1].lowValue);
                }

                // A clip plays at full volume from its start value up to its low limit.
                if (sounds[i].startValue <= currentRpm && currentRpm <= sounds[i].lowValue)
                    sounds[i].volume = 1;
                else if (sounds[i].lowValue < currentRpm && currentRpm < sounds[i].highValue && i < engineSounds.Length - 1)
                {
                    // Inside the band this curve gives 0.75 at the mixpoint and 0 at highValue,
                    // and the next clip receives the remainder.
                    float volume = (2 * sounds[i].mixpoint * (1 - mixRatio) * currentRpm + Mathf.Pow(sounds[i].mixpoint, 2) *
                    (3 * mixRatio - 1) * (mixRatio + 1) - Mathf.Pow(currentRpm, 2)) /
                    (4 * Mathf.Pow(currentRpm, 2) * (Mathf.Pow(mixRatio, 2)));
                    sounds[i].volume = volume;
                    sounds[i + 1].volume = 1 - volume;
                }
                else
                {
                    // Outside these ranges a later clip is zeroed only below the previous clip's
                    // low limit, and the first clip only above its high limit. Otherwise the last
                    // volume stays.
                    if (i > 0)
                    {
                        if (currentRpm < sounds[i - 1].lowValue)
                            sounds[i].volume = 0;
                    }
                    else if (currentRpm > sounds[i].highValue)
                        sounds[i].volume = 0;
                }
            }
            for (int i = 0; i < engineSounds.Length; ++i)
            {
                audioSources[i].volume = sounds[i].volume;
                audioSources[i].pitch = sounds[i].pitch;
            }
        }
        else
        {
            for (int i = 0; i < engineSounds.Length; ++i)
            {
                audioSources[i].volume = 0.0f;
                audioSources[i].pitch = 0.0f;
            }
        }
        
    }

}
