/*
 * Drives the join-lobby screen. OnEnable looks up the buttons, text fields, status label and lobby
 * list in the UI document and wires their handlers. Each refresh rebuilds the list with one
 * instantiated entry template per lobby. Clicking an entry toggles it as the single selected
 * lobby; this shared state gates the selected-lobby connect button and is read later by the
 * password prompt. The three connect paths (direct code entry, a selected lobby without a
 * password, and the password prompt) all go through ConnectToLobby, which clears the selection and
 * raises JoinLobbyEvent with the code and password.
 */
using System.Collections.Generic;
using System.Linq;
using NetcodeControl;
using Unity.Services.Lobbies.Models;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UIElements;

/// <summary>
/// Holds exactly the values AddLobbyToOpenLobbies needs, so a list of these can fill the lobby list
/// without service Lobby objects.
/// </summary>
public struct LobbyDataTest
{
    public string _lobbyCode;
    public string _lobbyName;
    public int _currentPlayers;
    public int _maxPlayers;
    public bool _hasPassword;

    public LobbyDataTest(string lobbyName, int currentPlayers, int maxPlayers, bool lobbyHasPassword, string lobbyCode)
    {
        _lobbyName = lobbyName;
        _currentPlayers = currentPlayers;
        _maxPlayers = maxPlayers;
        _hasPassword = lobbyHasPassword;
        _lobbyCode = lobbyCode;
    }
}
public class LobbyConnectionData
{
    public string lobbyCode;
    public string password;

    public LobbyConnectionData(string lobbyCode, string password)
    {
        this.lobbyCode = lobbyCode;
        this.password = password;
    }
}
public class JoinUI_Extended : MonoBehaviour
{
    [SerializeField]
    private UIDocument mainMenuUI;

    [SerializeField]
    private VisualTreeAsset lobbyListEntryUXML;

    private Button directConnectButton;
    private Button selectedLobbyConnectButton;
    private Button matchmakeButton;
    private Button returnButton;
    private Button refreshButton;

    private TextField directConnectLobbyCode;
    private TextField directConnectPassword;

    private Label displayMessageLabel;

    private ScrollView openLobbiesList;

    private SceneHandler sceneHandler;
    /// <summary>
    /// The entry currently highlighted in the lobby list, or null. It is set only by
    /// LobbyListEntryClicked and cleared by LobbyListEntryClicked and ClearOpenLobbySelection;
    /// PasswordPromptUI reads its LobbyCode label when it opens.
    /// </summary>
    public VisualElement selectedOpenLobby { get; private set; }


    /// <summary>
    /// Raised once per connect attempt by ConnectToLobby, carrying the lobby code and password to
    /// join.
    /// </summary>
    public UnityEvent<ClientLobbyInfo> JoinLobbyEvent;

    /// <summary>
    /// These two fixed entries are what the refresh button feeds through RefreshLobbiesTest.
    /// </summary>
    LobbyDataTest testLobby = new LobbyDataTest("Lobbyname", 8, 10, true, "AAAAAA");
    LobbyDataTest testLobby2 = new LobbyDataTest("Lobby2", 8, 10, false, "AAAAAB");

    private void Start()
    {
        // Looked up once here; ReturnToMainMenuButton and the password branch of
        // SelectedLobbyConnectButton both need it set.
        sceneHandler = GameObject.FindFirstObjectByType<SceneHandler>();
    }

    private void OnEnable()
    {
        // Elements are queried from the UIDocument on this object, not from mainMenuUI, which is
        // used only for its name when returning.
        VisualElement root = GetComponent<UIDocument>().rootVisualElement;

        //Get UI Document members
        directConnectButton = root.Q("DirectConnect_Btn") as Button;
        selectedLobbyConnectButton = root.Q("SelectedLobbyConnect_Btn") as Button;
        matchmakeButton = root.Q("Matchmake_Btn") as Button;
        refreshButton = root.Q("Refresh_Btn") as Button;
        returnButton = root.Q("Return_Btn") as Button;

        directConnectLobbyCode = root.Q("Lobbycode_TextField") as TextField;
        directConnectPassword = root.Q("Password_TextField") as TextField;

        openLobbiesList = root.Q("OpenLobbiesList") as ScrollView;
        displayMessageLabel = root.Q("Status_Label") as Label;

        //Register Button Events to Script
        selectedLobbyConnectButton.RegisterCallback<ClickEvent>(SelectedLobbyConnectButton);
        matchmakeButton.RegisterCallback<ClickEvent>(StartMatchmaking);
        directConnectButton.RegisterCallback<ClickEvent>(DirectConnectButton);
        directConnectLobbyCode.RegisterCallback<ChangeEvent<string>>(OnLobbyCodeFieldChanged);
        returnButton.RegisterCallback<ClickEvent>(ReturnToMainMenuButton);

        // Each click rebuilds the list from the same two entries, so repeated clicks replace the
        // rows instead of appending duplicates.
        refreshButton.RegisterCallback<ClickEvent>((ClickEvent clickEvent) =>
        {
            List<LobbyDataTest> lobbyDataList = new List<LobbyDataTest>();
            lobbyDataList.Add(testLobby);
            lobbyDataList.Add(testLobby2);

            RefreshLobbiesTest(lobbyDataList);
        });

        // Both connect buttons start disabled because nothing is selected yet, and direct connect
        // is enabled only by the code field's change handler once text is typed.
        SetMessageLabelText("");
        selectedLobbyConnectButton.SetEnabled(false);
        directConnectButton.SetEnabled(false);
    }

    private void OnDisable()
    {
        //Unregister Button Events
        selectedLobbyConnectButton.UnregisterCallback<ClickEvent>(SelectedLobbyConnectButton);
        matchmakeButton.UnregisterCallback<ClickEvent>(StartMatchmaking);
        directConnectButton.UnregisterCallback<ClickEvent>(DirectConnectButton);
        directConnectLobbyCode.UnregisterCallback<ChangeEvent<string>>(OnLobbyCodeFieldChanged);
        returnButton.UnregisterCallback<ClickEvent>(ReturnToMainMenuButton);

        refreshButton.UnregisterCallback<ClickEvent>((ClickEvent clickEvent) =>
        {
            List<LobbyDataTest> lobbyDataList = new List<LobbyDataTest>();
            lobbyDataList.Add(testLobby);
            lobbyDataList.Add(testLobby2);

            RefreshLobbiesTest(lobbyDataList);
        });
    }

    private void SelectedLobbyConnectButton(ClickEvent e)
    {
        if (selectedOpenLobby == null)
        {
            Debug.LogError("No lobby selected! You shouldn't even be able to click the button.");
            return;
        }

        // Relies on AddLobbyToOpenLobbies writing exactly "Yes" into the Password label for
        // lobbies with a password; any other text takes the no-password path. The selection is
        // left set here because the prompt reads it when it opens.
        if (selectedOpenLobby.Q<Label>("Password").text == "Yes")
        {
            sceneHandler.OverlayUI("PasswordPrompt");
        }
        else
        {
            ConnectToLobby(selectedOpenLobby.Q<Label>("LobbyCode").text, "");
        }
    }

    public void StartMatchmaking(ClickEvent e)
    {
        ClearOpenLobbySelection();
        // Clearing the selection first disables the selected-lobby button before the status
        // changes.
        SetMessageLabelText("Matchmaking...");
        Debug.Log("Matchmaking to be implemented.");
    }

    private void DirectConnectButton(ClickEvent e)
    {
        ConnectToLobby(directConnectLobbyCode.text, directConnectPassword.text);
    }

    /// <summary>
    /// Clears the list, then adds one entry per service lobby, using the size of its Players
    /// collection as the current player count.
    /// </summary>
    public void RefreshLobbies(List<Lobby> openLobbies)
    {
        openLobbiesList.contentContainer.Clear();
        foreach (var lobby in openLobbies)
        {
            AddLobbyToOpenLobbies(lobby.Name, lobby.Players.Count(), lobby.MaxPlayers, lobby.HasPassword, lobby.LobbyCode);
        }
    }

    public void RefreshLobbiesTest(List<LobbyDataTest> openLobbies)
    {
        // Unregister click events and clear container
        foreach (var lobby in openLobbiesList.contentContainer.Children())
        {
            lobby.UnregisterCallback<ClickEvent, VisualElement>(LobbyListEntryClicked);
        }
        openLobbiesList.contentContainer.Clear();

        foreach (var lobby in openLobbies)
        {
            AddLobbyToOpenLobbies(lobby._lobbyName, lobby._currentPlayers, lobby._maxPlayers, lobby._hasPassword, lobby._lobbyCode);
        }
    }

    private void ReturnToMainMenuButton(ClickEvent clickEvent)
    {
        sceneHandler.SwapUI(mainMenuUI.name);
    }

    public void DisableButtons()
    {
        directConnectButton.SetEnabled(false);
        selectedLobbyConnectButton.SetEnabled(false);
        returnButton.SetEnabled(false);
    }

    //Direct connect needs a lobby code, selected lobby connect a selected lobby
    public void EnableButtons()
    {
        // Recomputes each state instead of enabling outright. For example, an empty code field and
        // no selection leave both connect buttons off and only return on.
        directConnectButton.SetEnabled(directConnectLobbyCode.text.Length > 0);
        selectedLobbyConnectButton.SetEnabled(selectedOpenLobby != null);
        returnButton.SetEnabled(true);
    }

    public void SetMessageLabelText(string text)
    {
        displayMessageLabel.text = text;
    }

    public ClientLobbyInfo GetClientLobbyInfo(string myLobbyCode, string myPassword)
    {
        return new ClientLobbyInfo { lobbyCode = myLobbyCode, password = myPassword };
    }

    // Add this lobby to OpenLobbies Hierarchy
    private void AddLobbyToOpenLobbies(string lobbyName, int currentPlayers, int maxPlayers, bool lobbyHasPassword, string lobbyCode)
    {
        // The new entry is appended at the end, so Last() right after Add returns it for filling
        // in.
        openLobbiesList.contentContainer.Add(lobbyListEntryUXML.Instantiate());
        VisualElement lobbyelement = openLobbiesList.Children().Last();
        lobbyelement.Q<Label>("LobbyName").text = lobbyName;
        // Shown as current/max, so 8 and 10 become "8/10".
        lobbyelement.Q<Label>("PlayerCount").text = $"{currentPlayers}/{maxPlayers}";
        lobbyelement.Q<Label>("Gamemode").text = "N/A";
        lobbyelement.Q<Label>("Password").text = lobbyHasPassword ? "Yes" : "No";
        lobbyelement.Q<Label>("LobbyCode").text = lobbyCode;
        
        // The entry itself is passed as callback data, so one shared handler can tell which row
        // was clicked.
        lobbyelement.RegisterCallback<ClickEvent, VisualElement>(LobbyListEntryClicked, lobbyelement);
    }

    private void RemoveLobbyListEntry(string lobbyCode)
    {
        // Matches on the LobbyCode label text and removes only the first match. It returns right
        // after removing, so the loop stops before continuing over a changed child list.
        foreach (var entry in openLobbiesList.Children())
        {
            if (entry.Q<Label>("LobbyCode").text == lobbyCode)
            {
                openLobbiesList.contentContainer.Remove(entry);
                return;
            }
        }
    }

    /// <summary>
    /// Toggles a single selection. With A selected, clicking B clears A's colour, highlights B and
    /// keeps the button on. Clicking A again clears its colour, sets the selection to null and
    /// disables the button.
    /// </summary>
    private void LobbyListEntryClicked(ClickEvent e, VisualElement visualElement)
    {
        //Handles clicking new lobby with lobby already selected
        if (selectedOpenLobby != null)
        {
            // The old highlight is cleared in both cases that follow: switching to another entry
            // and clicking the same entry again.
            selectedOpenLobby.style.backgroundColor = Color.clear;
        }

        //Handles clicking selected lobby
        if (selectedOpenLobby == visualElement)
        {
            selectedOpenLobby.style.backgroundColor = Color.clear;
            selectedOpenLobby = null;
            selectedLobbyConnectButton.SetEnabled(false);
            return;
        }

        //Handles clicking new lobby with no other lobbies selected
        visualElement.style.backgroundColor = Color.blue;

        //Saves the selected open lobby data
        selectedOpenLobby = visualElement;
        selectedLobbyConnectButton.SetEnabled(true);
    }

    private void ConnectToLobby(string lobbyCode, string password)
    {
        Debug.Log($"Connecting to lobby... Lobby Code: {lobbyCode}");
        SetMessageLabelText("Connecting...");
        // The selection is cleared before the event is raised, so the selected-lobby button is
        // disabled while the join is under way.
        ClearOpenLobbySelection();

        JoinLobbyEvent.Invoke(GetClientLobbyInfo(lobbyCode, password));
    }

    public void OnClick_ConnectToLobby(ClickEvent e, ClientLobbyInfo lobbyConnectionData)
    {
        // Lets PasswordPromptUI start a join with its own code and typed password through the same
        // path as the other connect buttons.
        ConnectToLobby(lobbyConnectionData.lobbyCode, lobbyConnectionData.password);
    }

    public void ClearOpenLobbySelection()
    {
        if (selectedOpenLobby != null)
        {
            selectedOpenLobby.style.backgroundColor = Color.clear;
            selectedOpenLobby = null;
        }
        selectedLobbyConnectButton.SetEnabled(false);
    }
 
    //Updates the connect active state when text is typed to the lobbycode field
    private void OnLobbyCodeFieldChanged(ChangeEvent<string> e)
    {
        // Reads the field's current text, so the button is enabled only while at least one
        // character is present.
        if (directConnectLobbyCode.text.Length > 0)
        {
            directConnectButton.SetEnabled(true);
        }
        else
        {
            directConnectButton.SetEnabled(false);
        }
    }
}
