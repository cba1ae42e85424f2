/*
 * Runs the options menu for screen resolution and fullscreen. On enable it finds its controls in
 * the UIDocument, wires the apply, return and reset buttons, fills the resolution dropdown,
 * restores saved values from PlayerPrefs and applies them to the screen at once. Applying parses
 * the dropdown's WIDTHxHEIGHT text, calls Screen.SetResolution and writes width, height and
 * fullscreen back to PlayerPrefs, so the next enable restores them. Return deactivates this
 * GameObject.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UIElements;

public class OptionsUI : MonoBehaviour
{
    private DropdownField resolution;
    private Toggle isFullscreen;

    private string defaultResolution = "1920x1080";
    /// <summary>
    /// Never assigned, so it stays false and fullscreen is off when nothing is saved.
    /// </summary>
    private bool defaultIsFullscreen;

    /// <summary>
    /// Each entry must be WIDTHxHEIGHT with whole-number parts, because ApplyScreenSizeSettings
    /// splits on 'x' and parses both halves.
    /// </summary>
    [SerializeField] private List<string> resolutions = new List<string>
    {
        "800x600",
        "1024x768",
        "1280x720",
        "1280x800",
        "1366x768",
        "1440x900",
        "1680x1050",
        "1920x1080",
        "1920x1200",
        "2560x1440",
        "3840x2160"
    };

    protected Button applyChangesButton;
    protected Button returnButton;
    protected Button resetToDefaultsButton;
    protected SceneHandler sceneHandler;

    //Registers all buttons and reads the visual element document
    protected virtual void OnEnable()
    {
        VisualElement root = GetComponent<UIDocument>().rootVisualElement;
        sceneHandler = GameObject.FindFirstObjectByType<SceneHandler>();

        //Get UI objects from Visual element document
        resolution = root.Q("Resolution") as DropdownField;
        isFullscreen = root.Q("IsFullscreen") as Toggle;
        applyChangesButton = root.Q("ApplyChanges_Btn") as Button;
        returnButton = root.Q("Return_Btn") as Button;
        resetToDefaultsButton = root.Q("ResetToDefaults_Btn") as Button;

        applyChangesButton.RegisterCallback<ClickEvent>(ApplyChanges);
        // Passes false as the extra argument, so clicking Return hides this menu through
        // OnClick_SetCanvasEnabled.
        returnButton.RegisterCallback<ClickEvent, bool>(OnClick_SetCanvasEnabled, false);
        resetToDefaultsButton.RegisterCallback<ClickEvent>(ResetToDefaults);

        //Setup the option menu with the appropriate options and initialized values;
        SetUpMenuOptions();
    }

    protected virtual void OnDisable()
    {
        applyChangesButton.UnregisterCallback<ClickEvent>(ApplyChanges);
        returnButton.UnregisterCallback<ClickEvent, bool>(OnClick_SetCanvasEnabled);
        resetToDefaultsButton.UnregisterCallback<ClickEvent>(ResetToDefaults);
    }

    //Populate the option menu and initialize values from saved settings
    private void SetUpMenuOptions()
    {
        resolution.choices = resolutions;
        SetUpPlayerPrefs();
    }

    //Applies the selected settings, then saves them
    protected void ApplyChanges(ClickEvent clickevent)
    {
        ApplyScreenSizeSettings(resolution.value);
    }

    //Applies screen size settings
    private void ApplyScreenSizeSettings(string resolutionString)
    {
        // For example "1280x720" splits into "1280" and "720", which gives width 1280 and height
        // 720.
        string[] words = resolutionString.Split('x');
        int screenWidth = int.Parse(words[0]);
        int screenHeight = int.Parse(words[1]);
        Screen.SetResolution(screenWidth, screenHeight, isFullscreen.value);
        PlayerPrefs.SetInt("ResolutionWidth", screenWidth);
        PlayerPrefs.SetInt("ResolutionHeight", screenHeight);
        PlayerPrefs.SetInt("IsFullscreen", isFullscreen.value ? 1 : 0);
    }

    //Used to enable or disable this menu
    private void OnClick_SetCanvasEnabled(ClickEvent e, bool isEnabled)
    {
        gameObject.SetActive(isEnabled);
    }

    //Used to initialize UI elements with previous choices
    private void SetUpPlayerPrefs()
    {
        // Both keys must be present; if only one was saved, the default resolution is used.
        if (PlayerPrefs.HasKey("ResolutionWidth") && PlayerPrefs.HasKey("ResolutionHeight"))
        {
            int width = PlayerPrefs.GetInt("ResolutionWidth");
            int height = PlayerPrefs.GetInt("ResolutionHeight");
            // Rebuilds the text in the same form as the list entries, so 1366 and 768 become
            // "1366x768".
            resolution.value = width.ToString() + "x" + height.ToString();
        }
        else
        {
            resolution.value = defaultResolution;
        }

        if (PlayerPrefs.HasKey("IsFullscreen"))
        {
            isFullscreen.value = PlayerPrefs.GetInt("IsFullscreen") == 1 ? true : false;
        }
        else
        {
            isFullscreen.value = defaultIsFullscreen;
        }
        // Applies the restored values right away, which also writes them back to PlayerPrefs; on a
        // first run this saves the defaults.
        ApplyScreenSizeSettings(resolution.value);
    }

    private void ResetToDefaults(ClickEvent clickEvent)
    {
        // Deletes every PlayerPrefs key, not only the ones this menu uses, so the reload below
        // falls back to the defaults and saves them again.
        PlayerPrefs.DeleteAll();
        SetUpPlayerPrefs();
    }
}
