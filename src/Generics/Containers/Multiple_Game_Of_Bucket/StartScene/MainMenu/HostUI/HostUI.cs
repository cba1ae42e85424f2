/*
 * Runs the host-game form: it reads the form's fields and raises UnityEvents that carry a
 * HostLobbyInfo built from them. Elements are looked up by name on enable. Start, mode changes and
 * player-count changes each raise their own event, and every event is passed a fresh snapshot from
 * GetHostLobbyInfo. Listeners can lock or unlock the buttons, set the status text or pick a player
 * count. The Return button asks SceneHandler to swap back to the main-menu UIDocument.
 */
using TagLobby;
using UnityEngine;
using UnityEngine.UIElements;
using UnityEngine.Events;

public class HostUI : MonoBehaviour
{
    private Button startHostButton;
    private Button returnButton;
    private TextField gameNameTextField;
    private TextField passcodeTextField;
    private Toggle isPrivateGame;
    private DropdownField maxPlayersDropdown;
    private DropdownField gameModeDropDown;
    private Label connectionStatusLabel;

    [SerializeField] UIDocument mainMenuUI;
    SceneHandler sceneHandler;

    public UnityEvent<HostLobbyInfo> StartLobbyEvent;
    public UnityEvent<HostLobbyInfo> ChangeMode;
    public UnityEvent<HostLobbyInfo> ChangeGamePlayerCount;

    private void Start()
    {
        sceneHandler = FindFirstObjectByType<SceneHandler>();
    }

    void OnEnable()
    {
        //Get Elements
        VisualElement root = GetComponent<UIDocument>().rootVisualElement;
        // Each lookup uses the element name in the UXML; a missing name or a different element
        // type gives null through the as cast.
        startHostButton = root.Q("StartHost_Btn") as Button;
        returnButton = root.Q("Return_Btn") as Button;
        gameNameTextField = root.Q("GameName_TextField") as TextField;
        isPrivateGame = root.Q("PrivateGame_Toggle") as Toggle;
        maxPlayersDropdown = root.Q("MaxPlayers_Dropdown") as DropdownField;
        gameModeDropDown = root.Q("GameMode_Dropdown") as DropdownField;
        passcodeTextField = root.Q("Password_TextField") as TextField;
        connectionStatusLabel = root.Q("Status_Label") as Label;

        //Register Callbacks
        startHostButton.RegisterCallback<ClickEvent>(StartHostButton);
        returnButton.RegisterCallback<ClickEvent>(ReturnToMainMenuButton);
        // The two dropdown callbacks turn each value change into a full snapshot event, so
        // listeners never read the fields themselves.
        gameModeDropDown.RegisterValueChangedCallback(ChangeGameMode);
        maxPlayersDropdown.RegisterValueChangedCallback(ChangePlayerCount);

        // The status label is cleared on every enable, so text from an earlier visit does not
        // stay.
        SetStatusLabelText("");
    }
    void OnDisable()
    {
        startHostButton.UnregisterCallback<ClickEvent>(StartHostButton);
        returnButton.UnregisterCallback<ClickEvent>(ReturnToMainMenuButton);
    }
    private void ChangeGameMode(ChangeEvent<string> changeEvent)
    {

        ChangeMode.Invoke(GetHostLobbyInfo());

    }
    private void ChangePlayerCount(ChangeEvent<string> changeEvent)
    {
        ChangeGamePlayerCount.Invoke(GetHostLobbyInfo());
    }
    private void StartHostButton(ClickEvent clickEvent)
    {
        StartLobbyEvent.Invoke(GetHostLobbyInfo());
    }
    public void DisableButtons()
    {
        startHostButton.SetEnabled(false);
        returnButton.SetEnabled(false);
    }
    public void EnableButtons()
    {
        startHostButton.SetEnabled(true);
        returnButton.SetEnabled(true);
    }
    private void ReturnToMainMenuButton(ClickEvent clickEvent)
    {
        // The swap target is found by the name of the serialized main-menu UIDocument's
        // GameObject.
        sceneHandler.SwapUI(mainMenuUI.name);
    }

    public void SetStatusLabelText(string text)
    {
        connectionStatusLabel.text = text;
    }

    public void SetMaxPlayerDropDown(int index)
    {
        // Only indices below the choice count are used; with three choices, index 3 leaves the
        // current value unchanged.
        if (index < maxPlayersDropdown.choices.Count)
        {
            // Setting value fires a ChangeEvent when the value differs, so ChangePlayerCount runs
            // and raises ChangeGamePlayerCount.
            maxPlayersDropdown.value = maxPlayersDropdown.choices[index];
        }
    }
    public HostLobbyInfo GetHostLobbyInfo()
    {
        // The game mode is the position of the selected text in the choices list, so choices must
        // be ordered like the GameMode values; for example, with choices A, B, C and B selected,
        // index is 1 and gameMode becomes (GameMode)1.
        int index = gameModeDropDown.choices.IndexOf(gameModeDropDown.value);
        HostLobbyInfo lobbyInfo = new HostLobbyInfo()
        {
            lobbyName = gameNameTextField.text,
            maxPlayers = int.Parse(maxPlayersDropdown.value),
            isPrivate = isPrivateGame.value,
            password = passcodeTextField.text,
            gameMode = (GameMode)index
        };
        return lobbyInfo;
    }
}
