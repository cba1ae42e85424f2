using UnityEngine;

public class JoinControl : MonoBehaviour
{
    JoinUI joinUI;
    SceneHandler sceneHandler;

    void Awake()
    {
        joinUI = GetComponent<JoinUI>();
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
        string displayMessage = await NetworkingControl.LobbyInstance.JoinLobbyByCode(clientLobbyInfo.lobbyCode, clientLobbyInfo.password);

        if (string.IsNullOrEmpty(displayMessage))
        {
            //Display success messages
            joinUI.SetStatusLabelText("Lobby joined successfully");
            sceneHandler.LoadSceneByName(sceneHandler.lobbySceneName);
        }
        //Else, display failure messages
        else
        {
            joinUI.SetStatusLabelText(displayMessage);
            joinUI.EnableButtons();
        }
    }
}
