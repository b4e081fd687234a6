/*
 * Restores the saved volume (default 1) into the slider. Whenever the slider value and
 * AudioListener.volume differ, it copies the value to AudioListener.volume and PlayerPrefs. It
 * plays the test sound when the pointer is released.
 */
using UnityEngine;

using UnityEngine.UI;
using UnityEngine.EventSystems;

public class VolumeSlider : MonoBehaviour, IPointerUpHandler {
    private string volumeSaveID = "Options_Volume";

    public Slider slider;

    [Header("Audio Clip (Manual)")]
    public AudioSource testAudio;

    private void Awake() {
        slider = GetComponent<Slider>();

        float savedVolume = PlayerPrefs.GetFloat(volumeSaveID, 1.0f);
        slider.value = savedVolume;
    }
    private void Update() {
        if (AudioListener.volume != slider.value) {
            AudioListener.volume = slider.value;
            PlayerPrefs.SetFloat(volumeSaveID, slider.value);
        }
    }

    public void OnPointerUp(PointerEventData data) {
        testAudio.Play();
    }
}
