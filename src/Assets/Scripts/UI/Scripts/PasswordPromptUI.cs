using UnityEngine;
using UnityEngine.UIElements;

public class PasswordPromptUI : MenuPopUp
{
    private TextField passwordField;
    private Button connectButton;
    private JoinUI_Extended joinUI;

    protected override void OnEnable()
    {
        base.OnEnable();
        VisualElement root = GetComponent<UIDocument>().rootVisualElement;

        passwordField = root.Q<TextField>("Password_TextField");
        connectButton = root.Q<Button>("Connect_Btn");

        joinUI = GameObject.FindFirstObjectByType<JoinUI_Extended>();
        connectButton.RegisterCallback<ClickEvent>(ConnectButtonClicked);
    }

    protected override void OnDisable()
    {
        connectButton.UnregisterCallback<ClickEvent>(ConnectButtonClicked);
    }

    //Reads the typed password at the moment the button is clicked
    private void ConnectButtonClicked(ClickEvent clickEvent)
    {
        joinUI.OnClick_ConnectToLobby(clickEvent, joinUI.GetClientLobbyInfo(joinUI.selectedOpenLobby.Q<Label>("LobbyCode").text, passwordField.text));
    }

    protected override void ReturnToMenu(ClickEvent clickEvent)
    {
        gameObject.SetActive(false);
    }
}
