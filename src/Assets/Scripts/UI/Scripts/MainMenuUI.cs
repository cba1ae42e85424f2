/*
 * Drives the main menu. On enable it finds the join, host, options and quit buttons and the status
 * label by name in the attached UIDocument and wires their clicks. Join and host replace the
 * current UI through the scene's SceneHandler, options opens on top of it, and quit ends the
 * application. Other code can turn the join and host buttons on or off and set the status text.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class MainMenuUI : MonoBehaviour
{
    private Button joinButton;
    private Button hostButton;
    private Button optionsButton;
    private Button quitButton;
    private SceneHandler sceneHandler;
    private Label statusLabel;

    private void OnEnable()
    {
        VisualElement root = GetComponent<UIDocument>().rootVisualElement;
        sceneHandler = GameObject.FindFirstObjectByType<SceneHandler>();

        joinButton = root.Q("Join_Btn") as Button;
        joinButton.RegisterCallback<ClickEvent>(ShowJoinUI);

        hostButton = root.Q("Host_Btn") as Button;
        hostButton.RegisterCallback<ClickEvent>(ShowHostUI);

        optionsButton = root.Q("Options_Btn") as Button;
        optionsButton.RegisterCallback<ClickEvent>(ShowOptionsUI);

        quitButton = root.Q("Quit_Btn") as Button;
        quitButton.RegisterCallback<ClickEvent>(QuitGame);

        statusLabel = root.Q("Status_Label") as Label;
        // Clears any status text left over from an earlier enable.
        SetStatusLabelText("");
    }

    private void OnDisable()
    {
        joinButton.UnregisterCallback<ClickEvent>(ShowJoinUI);
        hostButton.UnregisterCallback<ClickEvent>(ShowHostUI);
        quitButton.UnregisterCallback<ClickEvent>(QuitGame);
    }

    public void DisableButtons()
    {
        // Re-runs OnEnable so the button references are looked up before they are used, which also
        // empties the status label.
        OnEnable();
        joinButton.SetEnabled(false);
        hostButton.SetEnabled(false);
    }

    public void EnableButtons()
    {
        joinButton.SetEnabled(true);
        hostButton.SetEnabled(true);
    }

    private void ShowJoinUI(ClickEvent clickEvent)
    {
        // SwapUI replaces this menu, while OverlayUI below keeps it underneath the options screen.
        sceneHandler.SwapUI("JoinUI");
    }

    private void ShowHostUI(ClickEvent clickEvent)
    {
        sceneHandler.SwapUI("HostUI");
    }

    private void ShowOptionsUI(ClickEvent clickEvent)
    {
        sceneHandler.OverlayUI("OptionsUI");
    }

    private void QuitGame(ClickEvent clickEvent)
    {
        Application.Quit();
    }

    public void SetStatusLabelText(string text)
    {
        statusLabel.text = text;
    }
}
