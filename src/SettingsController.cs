/*
 * Connects the settings sliders and a vsync toggle to PlayerPrefs and to the running game. Each
 * change saves all four values, then applies the volume, a black brightness overlay, the mouse
 * sensitivity on the player controller and the vsync count. Each time the panel is enabled, it
 * rewires the listeners, loads the saved values without firing change events and applies them, so
 * the order in OnEnable matters.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsController : MonoBehaviour
{
    [Header("Controls")]
    public Slider volumeSlider;
    public Slider brightnessSlider;
    public Slider sensitivitySlider;
    public Toggle vsyncToggle;

    [Header("Defaults")]
    public float defaultVolume = 1f;
    public float defaultBrightness = 1f;
    public float defaultSensitivity = 0.08f;
    public bool defaultVsync = true;

    [Header("Scene objects")]
    public FirstPersonController playerController;
    public Image brightnessOverlay;

    private void OnEnable()
    {
        WireListeners();
        LoadSavedValues();
        ApplySettings();
    }

    private void WireListeners()
    {
        if (volumeSlider != null)
        {
            // Clearing before adding keeps one listener per control, since OnEnable runs each time
            // the panel is shown; RemoveAllListeners leaves inspector-assigned listeners in place.
            volumeSlider.onValueChanged.RemoveAllListeners();
            volumeSlider.onValueChanged.AddListener(OnSettingChanged);
        }

        if (brightnessSlider != null)
        {
            brightnessSlider.onValueChanged.RemoveAllListeners();
            brightnessSlider.onValueChanged.AddListener(OnSettingChanged);
        }

        if (sensitivitySlider != null)
        {
            sensitivitySlider.onValueChanged.RemoveAllListeners();
            sensitivitySlider.onValueChanged.AddListener(OnSettingChanged);
        }

        if (vsyncToggle != null)
        {
            vsyncToggle.onValueChanged.RemoveAllListeners();
            vsyncToggle.onValueChanged.AddListener(OnVsyncChanged);
        }
    }

    private void OnSettingChanged(float value)
    {
        // The passed value is ignored because SaveAndApply rereads every control.
        SaveAndApply();
    }

    private void OnVsyncChanged(bool isOn)
    {
        SaveAndApply();
    }

    private void SaveAndApply()
    {
        if (volumeSlider != null)
        {
            PlayerPrefs.SetFloat("SettingsVolume", volumeSlider.value);
        }

        if (brightnessSlider != null)
        {
            PlayerPrefs.SetFloat("SettingsBrightness", brightnessSlider.value);
        }

        if (sensitivitySlider != null)
        {
            PlayerPrefs.SetFloat("SettingsSensitivity", sensitivitySlider.value);
        }

        if (vsyncToggle != null)
        {
            PlayerPrefs.SetInt("SettingsVsync", vsyncToggle.isOn ? 1 : 0);
        }

        // Writes to disk on every change, including each step of a slider drag.
        PlayerPrefs.Save();
        ApplySettings();
    }

    private void LoadSavedValues()
    {
        if (volumeSlider != null)
        {
            // SetValueWithoutNotify loads the value without calling SaveAndApply, so loading does
            // not rewrite the saved keys.
            volumeSlider.SetValueWithoutNotify(
                PlayerPrefs.GetFloat("SettingsVolume", defaultVolume)
            );
        }

        if (brightnessSlider != null)
        {
            brightnessSlider.SetValueWithoutNotify(
                PlayerPrefs.GetFloat("SettingsBrightness", defaultBrightness)
            );
        }

        if (sensitivitySlider != null)
        {
            sensitivitySlider.SetValueWithoutNotify(
                PlayerPrefs.GetFloat("SettingsSensitivity", defaultSensitivity)
            );
        }

        if (vsyncToggle != null)
        {
            vsyncToggle.SetIsOnWithoutNotify(
                PlayerPrefs.GetInt("SettingsVsync", defaultVsync ? 1 : 0) == 1
            );
        }
    }

    public void ApplySettings()
    {
        if (volumeSlider != null)
        {
            // Clamped to the 0 to 1 range that AudioListener.volume uses.
            AudioListener.volume = Mathf.Clamp01(volumeSlider.value);
        }

        // Normal brightness = 1 must produce zero black overlay;
        // lowering brightness fades it in.
        if (brightnessOverlay != null)
        {
            float brightness = brightnessSlider != null ? brightnessSlider.value : defaultBrightness;
            // Example: brightness 0.7 gives an overlay alpha of 0.3, and any brightness of 1 or
            // more gives 0.
            float overlayAlpha = Mathf.Clamp01(1f - brightness);
            Color color = Color.black;
            color.a = overlayAlpha;
            brightnessOverlay.color = color;
            // The overlay must not catch clicks meant for the UI beneath it.
            brightnessOverlay.raycastTarget = false;
        }

        if (sensitivitySlider != null && playerController != null)
        {
            playerController.mouseSensitivity = sensitivitySlider.value;
        }

        if (vsyncToggle != null)
        {
            // A count of 1 syncs to every vertical blank; 0 turns vsync off.
            QualitySettings.vSyncCount = vsyncToggle.isOn ? 1 : 0;
        }
    }

    /// <summary>
    /// Setting a value fires onValueChanged when it differs from the current one, so SaveAndApply
    /// may run once per control. The final call saves even when nothing changed.
    /// </summary>
    public void ResetToDefaults()
    {
        if (volumeSlider != null)
        {
            volumeSlider.value = defaultVolume;
        }

        if (brightnessSlider != null)
        {
            brightnessSlider.value = defaultBrightness;
        }

        if (sensitivitySlider != null)
        {
            sensitivitySlider.value = defaultSensitivity;
        }

        if (vsyncToggle != null)
        {
            vsyncToggle.isOn = defaultVsync;
        }

        SaveAndApply();
    }
}
