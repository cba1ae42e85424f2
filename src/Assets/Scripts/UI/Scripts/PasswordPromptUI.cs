/*
 * A password popup shown over the join screen. When enabled, it takes the lobby code from the join
 * UI's selected entry. Its connect button then sends that code with the typed password through
 * OnClick_ConnectToLobby.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class PasswordPromptUI : MenuPopUp
{
    private TextField passwordField;
    private Button connectButton;
    private JoinUI_Extended joinUI;
    private string lobbyCode;

    protected override void OnEnable()
    {
        base.OnEnable();
        VisualElement root = GetComponent<UIDocument>().rootVisualElement;

        passwordField = root.Q<TextField>("Password_TextField");
        connectButton = root.Q<Button>("Connect_Btn");

        joinUI = GameObject.FindFirstObjectByType<JoinUI_Extended>();
        // Read once on enable, so a lobby must already be selected when the popup opens;
        // SelectedLobbyConnectButton opens it only in that case.
        lobbyCode = joinUI.selectedOpenLobby.Q<Label>("LobbyCode").text;
        connectButton.RegisterCallback<ClickEvent>(ConnectButtonClicked);
    }

    protected override void OnDisable()
    {
        connectButton.UnregisterCallback<ClickEvent>(ConnectButtonClicked);
    }

    //Reads the typed password at the moment the button is clicked
    private void ConnectButtonClicked(ClickEvent clickEvent)
    {
        joinUI.OnClick_ConnectToLobby(clickEvent, joinUI.GetClientLobbyInfo(lobbyCode, passwordField.text));
    }

    protected override void ReturnToMenu(ClickEvent clickEvent)
    {
        // Deactivating runs OnDisable, which drops the connect callback; reopening re-reads the
        // selected lobby's code.
        gameObject.SetActive(false);
    }
}
