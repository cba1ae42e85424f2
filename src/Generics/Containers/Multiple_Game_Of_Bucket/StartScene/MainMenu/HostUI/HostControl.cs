/*
 * Drives the host screen of the main menu. It listens to the HostUI events and checks the entered
 * lobby name and password. It then asks the networking lobby instance to create the lobby and
 * loads the lobby scene if that succeeds. When the mode or player count changes, the choice is
 * checked against how many human players the chosen mode's configured games hold, and the
 * max-player dropdown is pulled back if the choice is higher. Listeners are added in OnEnable and
 * removed in OnDisable, both of which rely on hostUI having been set in Awake.
 */
using GamePrefs;
using System.Linq;
using TagLobby;
using Unity.Services.Lobbies.Models;
using UnityEngine;
using PlayerPrefs = GamePrefs.PlayerPrefs;

public class HostControl : MonoBehaviour
{
    /// <summary>
    /// Inspector-set table pairing each game mode with its mode data; lookups take the first entry
    /// for a mode, so later duplicates are ignored.
    /// </summary>
    [SerializeField] LobbyGameData[] lobbyGameData;
    HostUI hostUI;
    SceneHandler sceneHandler;

    void Awake()
    {
        hostUI = GetComponent<HostUI>();
    }
    private void Start()
    {
        sceneHandler = FindFirstObjectByType<SceneHandler>();
    }
    void OnEnable()
    {
        hostUI.StartLobbyEvent.AddListener(StartLobby);
        hostUI.ChangeMode.AddListener(AssignGameMode);
        hostUI.ChangeGamePlayerCount.AddListener(AssignPlayerCount);

    }
    void OnDisable()
    {
        hostUI.StartLobbyEvent.RemoveListener(StartLobby);
        hostUI.ChangeMode.RemoveListener(AssignGameMode);
        hostUI.ChangeGamePlayerCount.RemoveListener(AssignPlayerCount);
    }

    /// <summary>
    /// Declared async void so it can serve as a UI event listener. Buttons are re-enabled on each
    /// failure path so the user can retry, but stay disabled on success while the scene loads.
    /// </summary>
    private async void StartLobby(HostLobbyInfo hostLobbyInfo)
    {
        //Disable Start and Return button
        hostUI.DisableButtons();
        //Validate entered lobby information (4-20 characters)
        string displayMessage = ValidateLobbyInfo(hostLobbyInfo);
        //If invalid, display message on screen
        if (!string.IsNullOrEmpty(displayMessage))
        {
            hostUI.SetStatusLabelText(displayMessage);
            hostUI.EnableButtons();
            return;
        }
        //Else, wait until lobby is created
        string errorMessage = await NetworkingControl.LobbyInstance.CreateLobby(hostLobbyInfo.lobbyName, hostLobbyInfo.maxPlayers,
                                                        hostLobbyInfo.isPrivate, hostLobbyInfo.gameMode, hostLobbyInfo.password);
        //If succeed, display message and change to lobby UI
        if (string.IsNullOrEmpty(errorMessage))
        {
            hostUI.SetStatusLabelText("Lobby created successfully");
            sceneHandler.LoadSceneByName(sceneHandler.lobbySceneName);

        }
        //Else, display failure message
        else
        {
            hostUI.SetStatusLabelText(errorMessage);
            hostUI.EnableButtons();
        }

    }

    /// <summary>
    /// Collects every failing rule instead of stopping at the first, each message ending in a
    /// newline, and an empty result means valid. For example, the name "abc" with the password
    /// "12345" yields both messages.
    /// </summary>
    private string ValidateLobbyInfo(HostLobbyInfo lobbyInfo)
    {
        string displayMessage = "";
        const int min = 4, max = 20;
        //Validate string is between 4 and 20 characters long
        int lobbyLength = lobbyInfo.lobbyName.Length;

        if (lobbyLength < min || lobbyLength > max)
        {
            displayMessage += $"Lobby name must be between {min} and {max} " +
                $"characters long\n";
        }

        int passwordLength = lobbyInfo.password.Length;
        // An empty password passes; only a non-empty one is held to 8 to 64 characters.
        if (passwordLength != 0)
        {
            const int minPassword = 8, maxPassword = 64;
            if (passwordLength < minPassword || passwordLength > maxPassword)
            {
                displayMessage += $"Password must be between {minPassword} and {maxPassword} " +
                    $"characters long\n";
            }
        }

        return displayMessage;
    }

    /// <summary>
    /// Acts only for online play. If the chosen max players exceeds the mode's human slots, the
    /// dropdown is set with that count minus one; for example, a mode allowing 4 with 6 chosen
    /// passes 3.
    /// </summary>
    private void AssignPlayerCount(HostLobbyInfo lobbyInfo)
    {
        if (!NetworkingControl.LobbyInstance.playerType.Equals(GameType.Online))
        {
            return;
        }
        int playerCount = lobbyInfo.maxPlayers;
        int maxPlayerInMode = GetMaxModePlayerCount(lobbyInfo.gameMode);
        if (playerCount > maxPlayerInMode)
        {
            hostUI.SetMaxPlayerDropDown(maxPlayerInMode - 1);
        }
    }


    /// <summary>
    /// Applies the same clamp as AssignPlayerCount, but is triggered by a mode change instead of a
    /// count change.
    /// </summary>
    private void AssignGameMode(HostLobbyInfo lobbyInfo)
    {
        if (!NetworkingControl.LobbyInstance.playerType.Equals(GameType.Online))
        {
            return;
        }
        GameMode gameMode = lobbyInfo.gameMode;
        int maxPlayerInMode = GetMaxModePlayerCount(gameMode);
        if (lobbyInfo.maxPlayers > maxPlayerInMode)
        {
            hostUI.SetMaxPlayerDropDown(maxPlayerInMode - 1);
        }

    }

    private Mode GetModeData(GameMode mode)
    {
        // Returns the modeData of the first entry whose gameMode matches.
        return lobbyGameData.FirstOrDefault(data => data.gameMode == mode).modeData;
    }
    private int GetMaxModePlayerCount(GameMode gameMode)
    {
        Mode playerCountData = GetModeData(gameMode);

        // Counts only HUMAN players across the games in the first element of games; for example,
        // two games with two human players each give 4.
        int count = 0;
        //Going through all the games available,
        foreach (var game in playerCountData.games[0].games)
        {
            foreach (var player in game.playersGuide.players)
            {
                if (player.controlType.Equals(PlayerPrefs.PlayerControlType.HUMAN))
                {
                    count++;
                }
            }
        }

        return count;

    }

    /// <summary>
    /// Serializable so the mode pairs can be edited in the Unity inspector.
    /// </summary>
    [System.Serializable]
    private struct LobbyGameData
    {
        public GameMode gameMode;
        public Mode modeData;
    }

}
