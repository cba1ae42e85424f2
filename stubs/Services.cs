// Stand-ins for Unity's sign-in (Authentication) and lobby (Lobbies) services, which can't be had here.
// Sign-in is anonymous and always succeeds, unless a test's own call sets SignInError. Lobbies are kept
// in the JSON file that LOBBIES_FILE names (by default in the temp folder), so two runs share them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Unity.Services.Authentication;
using Unity.Services.Lobbies.Models;

namespace Unity.Services.Core
{
    /// <summary>
    /// Takes only a message, unlike Unity's RequestFailedException, whose constructor also takes an
    /// error code.
    /// </summary>
    public class RequestFailedException(string message) : Exception(message);
}

namespace Unity.Services.Authentication
{
    public class AuthenticationService
    {
        public static AuthenticationService Instance { get; } = new();
        public static Exception SignInError;
        public string PlayerId { get; private set; }

        /// <summary>
        /// Returns an already completed task, so an await on it goes on at once without passing
        /// through the synchronization context, unlike Unity's, which waits on the network.
        /// </summary>
        public Task SignInAnonymouslyAsync()
        {
            if (SignInError != null) return Task.FromException(SignInError);
            PlayerId ??= Guid.NewGuid().ToString("N");
            return Task.CompletedTask;
        }
    }
}

namespace Unity.Services.Lobbies.Models
{
    public class Player
    {
        public string Id { get; set; }
    }

    public class DataObject(DataObject.VisibilityOptions visibility, string value)
    {
        public enum VisibilityOptions { Public }
        public VisibilityOptions Visibility { get; } = visibility;
        public string Value { get; } = value;
    }

    public class Lobby
    {
        public string Name { get; set; }
        public string LobbyCode { get; set; }
        public int MaxPlayers { get; set; }
        public bool IsPrivate { get; set; }
        public bool HasPassword { get; set; }
        public List<Player> Players { get; set; } = new();
        public Dictionary<string, DataObject> Data { get; set; }
    }
}

namespace Unity.Services.Lobbies
{
    /// <summary>
    /// Carries only a message, unlike Unity's LobbyServiceException, which also gives a Reason.
    /// </summary>
    public class LobbyServiceException(string message) : Exception(message);

    public class CreateLobbyOptions
    {
        public bool IsPrivate { get; set; }
        public string Password { get; set; }
        public Dictionary<string, DataObject> Data { get; set; }
    }

    public class JoinLobbyByCodeOptions
    {
        public string Password { get; set; }
    }

    public class LobbyService
    {
        public static LobbyService Instance { get; } = new();

        record Stored(Lobby Lobby, string Password);

        static string FilePath => Environment.GetEnvironmentVariable("LOBBIES_FILE") ?? Path.Combine(Path.GetTempPath(), "MainMenu.lobbies.json");
        static List<Stored> Load() => File.Exists(FilePath) ? JsonSerializer.Deserialize<List<Stored>>(File.ReadAllText(FilePath)) : new();
        static void Save(List<Stored> lobbies) => File.WriteAllText(FilePath, JsonSerializer.Serialize(lobbies));
        static Player Me => new() { Id = AuthenticationService.Instance.PlayerId };

        public Task<Lobby> CreateLobbyAsync(string lobbyName, int maxPlayers, CreateLobbyOptions options)
        {
            var lobbies = Load();
            string code;
            do code = new string(Enumerable.Range(0, 6).Select(_ => "ABCDEFGHJKLMNPQRSTUVWXYZ23456789"[Random.Shared.Next(32)]).ToArray());
            while (lobbies.Any(s => s.Lobby.LobbyCode == code));
            var lobby = new Lobby
            {
                Name = lobbyName, LobbyCode = code, MaxPlayers = maxPlayers, IsPrivate = options.IsPrivate,
                HasPassword = options.Password != null, Players = { Me }, Data = options.Data,
            };
            lobbies.Add(new Stored(lobby, options.Password));
            Save(lobbies);
            return Task.FromResult(lobby);
        }

        public Task<Lobby> JoinLobbyByCodeAsync(string lobbyCode, JoinLobbyByCodeOptions options)
        {
            var lobbies = Load();
            Stored stored = lobbies.FirstOrDefault(s => s.Lobby.LobbyCode == lobbyCode);
            string refusal = stored == null ? "Lobby not found"
                : stored.Password != null && stored.Password != options.Password ? "Incorrect password"
                : stored.Lobby.Players.Count >= stored.Lobby.MaxPlayers ? "Lobby is full" : null;
            if (refusal != null) return Task.FromException<Lobby>(new LobbyServiceException(refusal));
            stored.Lobby.Players.Add(Me);
            Save(lobbies);
            return Task.FromResult(stored.Lobby);
        }
    }
}
