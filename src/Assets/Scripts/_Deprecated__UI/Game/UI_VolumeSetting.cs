/*
 * Links three sliders to exposed AudioMixer parameters, turning each linear slider value into
 * decibels whenever it changes.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public class UI_VolumeSetting : MonoBehaviour
{
    public AudioMixer master;
    public Slider masterSlider;
    public Slider sfxSlider;
    public Slider musicSlider;

    private void Awake()
    {
        // 20·log10 maps linear gain to decibels: 1 gives 0 dB, 0.5 about −6 dB, 0.1 gives −20 dB,
        // and 0 gives negative infinity.
        masterSlider.onValueChanged.AddListener(delegate (float volume) { master.SetFloat("masterVolume", Mathf.Log10(volume) * 20); });
        sfxSlider.onValueChanged.AddListener(delegate (float volume) { master.SetFloat("sfxVolume", Mathf.Log10(volume) * 20); });
        musicSlider.onValueChanged.AddListener(delegate (float volume) { master.SetFloat("musicVolume", Mathf.Log10(volume) * 20); });
    }
}
