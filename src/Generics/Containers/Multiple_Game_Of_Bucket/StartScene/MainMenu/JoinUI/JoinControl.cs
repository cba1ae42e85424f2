/*
 * Handles a join request from the join form. It disables the form's buttons, awaits a join by
 * lobby code and password, then either loads the lobby scene or shows the returned message and
 * enables the buttons again.
 */
using UnityEngine;

public class JoinControl : MonoBehaviour
{
    JoinUI_Extended joinUI;
    SceneHandler sceneHandler;

    void Awake()
    {
        joinUI = GetComponent<JoinUI_Extended>();
    }

    void OnEnable()
    {
        sceneHandler = FindFirstObjectByType<SceneHandler>();
        joinUI.JoinLobbyEvent.AddListener(JoinLobby);
    }
    void OnDisable()
    {
        joinUI.JoinLobbyEvent.RemoveListener(JoinLobby);
    }

    private async void JoinLobby(ClientLobbyInfo clientLobbyInfo)
    {
        //Disable Connect and Return buttons
        joinUI.DisableButtons();
        // A null or empty message means the join worked; any other text is the error to show.
        string displayMessage = await NetworkingControl.LobbyInstance.JoinLobbyByCode(clientLobbyInfo.lobbyCode, clientLobbyInfo.password);

        if (string.IsNullOrEmpty(displayMessage))
        {
            //Display success messages
            joinUI.SetMessageLabelText("Lobby joined successfully");
            sceneHandler.LoadSceneByName(sceneHandler.lobbySceneName);
        }
        //Else, display failure messages
        else
        {
            joinUI.SetMessageLabelText(displayMessage);
            // The buttons are enabled again only on failure, because on success the scene load
            // takes over.
            joinUI.EnableButtons();
        }
    }
}
