/*
 * Runs the join-game form. Elements are looked up by name when it is enabled, and the click
 * callbacks are registered then and removed on disable. Connect raises JoinLobbyEvent with the
 * current lobby code and password. Return swaps back to the main-menu UI through SceneHandler.
 * DisableButtons, EnableButtons and SetStatusLabelText let a listener lock the form and report the
 * result while a join is in progress.
 */
using TagLobby;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UIElements;

public class JoinUI : MonoBehaviour
{
    private Button connectButton;
    private Button returnButton;
    private TextField lobbycodeTextField;
    private TextField passcodeTextField;
    private Label connectionStatusLabel;

    [SerializeField] UIDocument mainMenuUI;

    SceneHandler sceneHandler;

    public UnityEvent<ClientLobbyInfo> JoinLobbyEvent;

    private void Start()
    {
        sceneHandler = FindFirstObjectByType<SceneHandler>();
    }
    void OnEnable()
    {
        //Get Elements
        VisualElement root = GetComponent<UIDocument>().rootVisualElement;
        // Each lookup uses the UXML element name; a missing or mismatched element gives null, and
        // the callback registration below then throws.
        connectButton = root.Q("Connect_Btn") as Button;
        returnButton = root.Q("Return_Btn") as Button;
        lobbycodeTextField = root.Q("Lobbycode_TextField") as TextField;
        passcodeTextField = root.Q("Password_TextField") as TextField;
        connectionStatusLabel = root.Q("Status_Label") as Label;

        //Register Callbacks
        connectButton.RegisterCallback<ClickEvent>(ConnectButton);
        returnButton.RegisterCallback<ClickEvent>(ReturnToMainMenuButton);

        // The status label is cleared on each enable, so a message from an earlier attempt is not
        // shown again.
        SetStatusLabelText("");
    }


    void OnDisable()
    {
        connectButton.UnregisterCallback<ClickEvent>(ConnectButton);
        returnButton.UnregisterCallback<ClickEvent>(ReturnToMainMenuButton);
    }

    private void ConnectButton(ClickEvent clickEvent)
    {

        // The form only gathers the input and raises the event; listeners do the network join.
        JoinLobbyEvent.Invoke(GetClientLobbyInfo());
    }
    public void DisableButtons()
    {
        connectButton.SetEnabled(false);
        returnButton.SetEnabled(false);
    }
    public void EnableButtons()
    {
        connectButton.SetEnabled(true);
        returnButton.SetEnabled(true);
    }
    private void ReturnToMainMenuButton(ClickEvent clickEvent)
    {
        sceneHandler.SwapUI(mainMenuUI.name);
    }

    public void SetStatusLabelText(string text)
    {
        connectionStatusLabel.text = text;
    }

    public ClientLobbyInfo GetClientLobbyInfo()
    {
        // Both values are passed through as typed, with no trimming or validation.
        ClientLobbyInfo clientLobbyInfo = new ClientLobbyInfo()
        {
            lobbyCode = lobbycodeTextField.text,
            password = passcodeTextField.text
        };
        return clientLobbyInfo;
    }
}
