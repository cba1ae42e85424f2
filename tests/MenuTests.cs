using System;
using System.IO;
using Unity.Services.Authentication;
using Xunit;

// The engine's state is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test loads the scene the start loads and drives it as a player would, with its own
// PlayerPrefs and lobby files.
public class MenuTests
{
    public MenuTests()
    {
        string folder = Directory.CreateTempSubdirectory().FullName;
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Path.Combine(folder, "prefs"));
        Environment.SetEnvironmentVariable("LOBBIES_FILE", Path.Combine(folder, "lobbies.json"));
        AuthenticationService.RefuseSignIn = false;
    }

    [Fact]
    public void SignInRefusedThenRetried()
    {
        AuthenticationService.RefuseSignIn = true;
        MenuScene scene = new MenuScene();
        Assert.Contains("\"Failed to connect\"\n  Retry_Btn \"Retry\"\n", scene.Show());
        Assert.Contains("Host_Btn \"Host a lobby\" [disabled]", scene.Show());

        AuthenticationService.RefuseSignIn = false;
        scene.Do("click Retry_Btn");
        Assert.Contains("\"Connected\"\n  Retry_Btn \"Retry\" [hidden]", scene.Show());
        Assert.Contains("Host_Btn \"Host a lobby\"\n", scene.Show());
    }

    [Fact]
    public void MenuButtonsOpenTheirScreens()
    {
        MenuScene scene = new MenuScene();
        scene.Do("click Options_Btn");
        Assert.Matches(@"\[MainMenuUI\][^\[]*\[OptionsUI\]", scene.Show());
        scene.Do("click Return_Btn");
        Assert.DoesNotContain("[OptionsUI]", scene.Show());
        scene.Do("click Quit_Btn");
        Assert.True(scene.quit);
        scene.Do("click Host_Btn");
        Assert.DoesNotContain("[MainMenuUI]", scene.Show());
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

        scene = new MenuScene();
        scene.Do("click Options_Btn");
        Assert.Contains("Resolution = 1280x720 of", scene.Show());
        Assert.Contains("IsFullscreen = True", scene.Show());
        scene.Do("click ResetToDefaults_Btn");
        Assert.StartsWith("Scene: StartScene, screen: 1920x1080 windowed", scene.Show());
        Assert.Contains("IsFullscreen = False", scene.Show());
    }
}
