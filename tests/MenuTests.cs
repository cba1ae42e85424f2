/*
 * Drives the menu as a player would, through MenuScene commands, and checks the text Show prints:
 * sign-in failure and retry, screen swapping, host validation, saved options, and joining by code
 * or from the lobby list. The constructor points the prefs and lobby files at a fresh temp folder
 * and clears any sign-in error, so each test starts with no saved options or lobbies. Lobbies
 * hosted by another player go through the lobby service straight into the same file the scene
 * reads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Unity.Services.Authentication;
using Unity.Services.Core;
using Unity.Services.Lobbies;
using Unity.Services.Lobbies.Models;
using UnityEngine;
using Xunit;

// The engine's state is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test loads the scene the start loads and drives it as a player would, with its own
// PlayerPrefs and lobby files.
public class MenuTests
{
    /// <summary>
    /// This test's lobby file; it exists only once a lobby has been created.
    /// </summary>
    readonly string lobbiesFile;

    public MenuTests()
    {
        // xUnit builds a new instance for each test, so every test gets its own folder.
        string folder = Directory.CreateTempSubdirectory().FullName;
        lobbiesFile = Path.Combine(folder, "lobbies.json");
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Path.Combine(folder, "prefs"));
        Environment.SetEnvironmentVariable("LOBBIES_FILE", lobbiesFile);
        // The error is static, so without this a failure set by one test would carry into the
        // next.
        AuthenticationService.SignInError = null;
    }

    // The shown screens, the top one last.
    static string Screens(MenuScene scene) =>
        string.Join(" ", Regex.Matches(scene.Show(), @"^\[(\w+)\]", RegexOptions.Multiline).Select(match => match.Groups[1].Value));

    [Fact]
    public void SignInFailedThenRetried()
    {
        // Set before the scene is built, since the first Show already expects the failed state.
        AuthenticationService.SignInError = new RequestFailedException("Network error");
        MenuScene scene = new MenuScene();
        Assert.Contains("\"Failed to connect\"\n  Retry_Btn \"Retry\"\n", scene.Show());
        Assert.Contains("Host_Btn \"Host a lobby\" [disabled]", scene.Show());

        AuthenticationService.SignInError = null;
        scene.Do("click Retry_Btn");
        Assert.Contains("\"Connected\"\n  Retry_Btn \"Retry\" [hidden]", scene.Show());
        // The string ends in a line break, so no flag may follow: the button is enabled again.
        Assert.Contains("Host_Btn \"Host a lobby\"\n", scene.Show());
    }

    [Fact]
    public void MenuButtonsOpenTheirScreens()
    {
        MenuScene scene = new MenuScene();
        // "x" is no number, so the command is refused and the screens stay as they were.
        scene.Do("click Options_Btn x");
        Assert.Equal("ConnectionStatusUI MainMenuUI", Screens(scene));
        scene.Do("click Options_Btn");
        // Options is overlaid, so it is listed last, above the main menu that stays shown.
        Assert.Equal("ConnectionStatusUI MainMenuUI OptionsUI", Screens(scene));
        scene.Do("click Return_Btn");
        Assert.Equal("ConnectionStatusUI MainMenuUI", Screens(scene));
        scene.Do("click Quit_Btn");
        // quit is set, yet the scene still takes commands, so the test goes on in it.
        Assert.True(scene.quit);
        scene.Do("click Host_Btn");
        // Host swaps screens: the main menu is hidden and only the status screen stays beside it.
        Assert.Equal("ConnectionStatusUI HostUI", Screens(scene));
        scene.Do("click Return_Btn");
        scene.Do("click Join_Btn");
        Assert.Equal("ConnectionStatusUI JoinUI", Screens(scene));
        scene.Do("click Return_Btn");
        Assert.Equal("ConnectionStatusUI MainMenuUI", Screens(scene));
    }

    [Fact]
    public void HostCreatesTheLobbyOnlyWithValidValues()
    {
        MenuScene scene = new MenuScene();
        scene.Do("click Host_Btn");
        // Three characters, under the minimum the status message names, so no lobby file is
        // written.
        scene.Do("type GameName_TextField abc");
        scene.Do("click StartHost_Btn");
        Assert.Contains("Status_Label \"Lobby name must be between 4 and 20", scene.Show());
        Assert.DoesNotContain("StartHost_Btn \"Start\" [disabled]", scene.Show());
        Assert.False(File.Exists(lobbiesFile));

        scene.Do("type GameMode_Dropdown Duel");
        Assert.Contains("MaxPlayers_Dropdown = 2 of", scene.Show());
        scene.Do("type MaxPlayers_Dropdown 8");
        // The value stays 2 after 8 is typed.
        Assert.Contains("MaxPlayers_Dropdown = 2 of", scene.Show());
        // The space in "My lobby" survives because Do splits a command into at most three parts.
        scene.Do("type GameName_TextField My lobby");
        scene.Do("type Password_TextField secret12");
        scene.Do("type PrivateGame_Toggle true");
        scene.Do("click StartHost_Btn");
        Assert.StartsWith("Scene: LobbyScene", scene.Show());
        // The file is the stub's list of records, each a lobby followed by its password, so the
        // pattern goes name, then max players and privacy side by side, the game mode in Data, the
        // password last.
        Assert.Matches("\"Name\":\"My lobby\".*\"MaxPlayers\":2,\"IsPrivate\":true.*\"Value\":\"Duel\".*\"Password\":\"secret12\"", File.ReadAllText(lobbiesFile));
    }

    [Fact]
    public void OptionsAppliedRestoredAndReset()
    {
        MenuScene scene = new MenuScene();
        scene.Do("click Options_Btn");
        scene.Do("type Resolution 1280x720");
        scene.Do("type IsFullscreen true");
        scene.Do("click ApplyChanges_Btn");
        Assert.StartsWith("Scene: StartScene, screen: 1280x720 fullscreen", scene.Show());

        // A second scene in the same test reads the same prefs file, so the applied options come
        // back.
        scene = new MenuScene();
        scene.Do("click Options_Btn");
        Assert.Contains("Resolution = 1280x720 of", scene.Show());
        Assert.Contains("IsFullscreen = True", scene.Show());
        scene.Do("click ResetToDefaults_Btn");
        Assert.StartsWith("Scene: StartScene, screen: 1920x1080 windowed", scene.Show());
        Assert.Contains("IsFullscreen = False", scene.Show());
    }

    // A lobby hosted by another player, through the lobby service.
    static Lobby Hosted() => LobbyService.Instance.CreateLobbyAsync("Other lobby", 4, new CreateLobbyOptions { Password = "secret12" }).Result;

    [Fact]
    public void JoinByCodeNeedsTheLobbysPassword()
    {
        // Hosted before the scene is built, so the lobby is already in the file.
        string code = Hosted().LobbyCode;
        MenuScene scene = new MenuScene();
        scene.Do("click Join_Btn");
        Assert.Contains("DirectConnect_Btn \"Connect\" [disabled]", scene.Show());
        scene.Do("type Lobbycode_TextField " + code);
        scene.Do("type Password_TextField wrong password");
        scene.Do("click DirectConnect_Btn");
        Assert.Contains("Status_Label \"Incorrect password\"", scene.Show());
        // After the refusal the Connect button is enabled again.
        Assert.Contains("DirectConnect_Btn \"Connect\"\n", scene.Show());

        scene.Do("type Password_TextField secret12");
        scene.Do("click DirectConnect_Btn");
        Assert.StartsWith("Scene: LobbyScene", scene.Show());
    }

    [Fact]
    public void LobbyListJoinsThroughThePasswordPrompt()
    {
        Lobby lobby = Hosted();
        MenuScene scene = new MenuScene();
        scene.Do("click Join_Btn");
        scene.Do("click Refresh_Btn");
        // Selects the second LobbyName element shown; Lobby2 is not in this test's lobby file, so
        // joining it is refused.
        scene.Do("click LobbyName 2");
        // The entry has no name and prints as "-"; its LobbyName child sits one level deeper.
        Assert.Contains("- [highlighted]\n      LobbyName \"Lobby2\"", scene.Show());
        scene.Do("click SelectedLobbyConnect_Btn");
        Assert.Contains("Status_Label \"Lobby not found\"", scene.Show());
        Assert.Contains("SelectedLobbyConnect_Btn \"Connect to selected\" [disabled]", scene.Show());
        scene.Do("click LobbyName 2");
        Assert.Contains("- [highlighted]\n      LobbyName \"Lobby2\"", scene.Show());
        scene.Do("click Matchmake_Btn");
        Assert.Contains("Status_Label \"Matchmaking...\"", scene.Show());
        Assert.Contains("SelectedLobbyConnect_Btn \"Connect to selected\" [disabled]", scene.Show());

        // Fills the list with the lobby hosted through the service, so its entry has a code the
        // service can join.
        GameObject.FindFirstObjectByType<JoinUI_Extended>().RefreshLobbies(new List<Lobby> { lobby });
        Assert.DoesNotContain("Lobby2", scene.Show());
        scene.Do("click LobbyName");
        scene.Do("click PlayerCount");
        Assert.DoesNotContain("[highlighted]", scene.Show());
        scene.Do("click LobbyCode");
        scene.Do("click SelectedLobbyConnect_Btn");
        scene.Do("click Return_Btn");
        // Return closes the prompt and leaves the join screen under it.
        Assert.Equal("ConnectionStatusUI JoinUI", Screens(scene));
        scene.Do("click SelectedLobbyConnect_Btn");
        // The prompt is overlaid on the join screen rather than swapped in.
        Assert.Equal("ConnectionStatusUI JoinUI PasswordPrompt", Screens(scene));
        scene.Do("type Password_TextField wrong password");
        scene.Do("click Connect_Btn");
        // The wrong password is refused by the service, which keeps the lobby's password in its
        // file.
        Assert.Contains("Status_Label \"Incorrect password\"", scene.Show());
        scene.Do("type Password_TextField secret12");
        scene.Do("click Connect_Btn");
        Assert.StartsWith("Scene: LobbyScene", scene.Show());
    }
}
