/*
 * Wraps the Unity Lobby service's create and join calls behind one LobbyControl, which is built on
 * first use of NetworkingControl and shared by every caller of LobbyInstance. Both calls send an
 * empty password as null, so no password is set or checked. Both report a failure by returning the
 * LobbyServiceException's message instead of throwing. Any other exception type is not caught and
 * faults the returned task.
 */
using NetcodeControl;

public enum GameType
{
    Online
}

public static class NetworkingControl
{
    public static LobbyControl LobbyInstance { get; } = new LobbyControl();
}

namespace NetcodeControl
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using TagLobby;
    using Unity.Services.Lobbies;
    using Unity.Services.Lobbies.Models;
    using UnityEngine;

    //The online side's lobbies: each call returns an empty string on success, the reason otherwise
    public class LobbyControl
    {
        public GameType playerType = GameType.Online;

        public async Task<string> CreateLobby(string lobbyName, int maxPlayers, bool isPrivate, GameMode gameMode, string password)
        {
            // The mode is stored as the enum's name in public lobby data, for example
            // GameMode.Duel becomes "Duel".
            CreateLobbyOptions options = new CreateLobbyOptions
            {
                IsPrivate = isPrivate,
                Password = string.IsNullOrEmpty(password) ? null : password,
                Data = new Dictionary<string, DataObject>
                {
                    { "GameMode", new DataObject(DataObject.VisibilityOptions.Public, gameMode.ToString()) }
                }
            };
            try
            {
                Lobby lobby = await LobbyService.Instance.CreateLobbyAsync(lobbyName, maxPlayers, options);
                // The lobby code is only logged and never returned, so a caller learns just that
                // creation succeeded.
                Debug.Log($"Lobby created. Lobby Code: {lobby.LobbyCode}");
                return "";
            }
            catch (LobbyServiceException e)
            {
                return e.Message;
            }
        }

        public async Task<string> JoinLobbyByCode(string lobbyCode, string password)
        {
            JoinLobbyByCodeOptions options = new JoinLobbyByCodeOptions
            {
                Password = string.IsNullOrEmpty(password) ? null : password
            };
            try
            {
                // The lobby the service returns is discarded, so only success or the error message
                // reaches the caller.
                await LobbyService.Instance.JoinLobbyByCodeAsync(lobbyCode, options);
                return "";
            }
            catch (LobbyServiceException e)
            {
                return e.Message;
            }
        }
    }
}
