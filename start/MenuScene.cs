// The engine's part for the main menu: loads the start scene as Unity would (objects, views, serialized
// fields), runs its frames on one thread, and turns a player's commands into clicks and typing.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UIElements;

public class MenuScene
{
    /// <summary>
    /// Reads the lobby data asset: IncludeFields fills public fields, which the serialized types
    /// use, and the converter lets enums be written by name.
    /// </summary>
    static readonly JsonSerializerOptions assetReader = new JsonSerializerOptions { IncludeFields = true, Converters = { new JsonStringEnumConverter() } };
    /// <summary>
    /// Set by the Application.quitting handler; the start's command loop stops once it is true.
    /// </summary>
    public bool quit;
    /// <summary>
    /// Holds the continuations that awaited code posts, until the next frame pumps them.
    /// </summary>
    readonly FrameContext context = new FrameContext();

    public MenuScene()
    {
        // Installed before any component exists, so awaits begun on this thread during the first
        // frames resume through this context rather than on a pool thread.
        SynchronizationContext.SetSynchronizationContext(context);
        Application.quitting += () => quit = true;
        SceneManager.LoadScene("StartScene");

        // The handler exists first so its lobbySceneName is set before any click; its menuScreens
        // field is filled only once every screen exists.
        GameObject handlerObject = new GameObject("SceneHandler");
        SceneHandler sceneHandler = handlerObject.AddComponent<SceneHandler>();
        sceneHandler.lobbySceneName = "LobbyScene";

        GameObject status = AddScreen("ConnectionStatusUI");
        status.AddComponent<ConnectionStatusUI>();
        status.AddComponent<ConnectionStatusControl>();

        GameObject mainMenu = AddScreen("MainMenuUI");
        mainMenu.AddComponent<MainMenuUI>();
        mainMenu.AddComponent<MainMenuControl>();

        GameObject host = AddScreen("HostUI");
        // HostUI's private mainMenuUI field gets the main menu's document, as a reference set in
        // the editor would.
        Serialize(host.AddComponent<HostUI>(), "mainMenuUI", mainMenu.GetComponent<UIDocument>());
        HostControl hostControl = host.AddComponent<HostControl>();
        // The JSON is deserialized to whatever type the field declares, so the asset's shape has
        // to match that type.
        FieldInfo lobbyGameData = SerializedField(hostControl, "lobbyGameData");
        lobbyGameData.SetValue(hostControl, JsonSerializer.Deserialize(File.ReadAllText(Asset("LobbyGameData.json")), lobbyGameData.FieldType, assetReader));

        GameObject join = AddScreen("JoinUI");
        JoinUI_Extended joinUI = join.AddComponent<JoinUI_Extended>();
        Serialize(joinUI, "mainMenuUI", mainMenu.GetComponent<UIDocument>());
        // The join screen also gets the template read from LobbyListEntry.uxml.
        Serialize(joinUI, "lobbyListEntryUXML", new VisualTreeAsset(Asset("LobbyListEntry.uxml")));
        join.AddComponent<JoinControl>();

        GameObject passwordPrompt = AddScreen("PasswordPrompt");
        passwordPrompt.AddComponent<PasswordPromptUI>();

        GameObject options = AddScreen("OptionsUI");
        options.AddComponent<OptionsUI>();

        // ConnectionStatusUI is left out of this list, so SwapUI never hides it: after Host_Btn
        // the shown screens are ConnectionStatusUI and HostUI.
        Serialize(sceneHandler, "menuScreens", new[] { mainMenu, join, host, options, passwordPrompt });
        // Only these three objects are activated here; the other screens wait for SwapUI or
        // OverlayUI.
        handlerObject.SetActive(true);
        status.SetActive(true);
        mainMenu.SetActive(true);
        // The first frames run before the constructor returns, so the first Show already sees what
        // start-up code did.
        Frames();
    }

    /// <summary>
    /// Searches every folder under the program's folder; Single throws if the file is missing or
    /// found more than once.
    /// </summary>
    static string Asset(string file) => Directory.GetFiles(AppContext.BaseDirectory, file, SearchOption.AllDirectories).Single();

    static GameObject AddScreen(string name)
    {
        GameObject screen = new GameObject(name);
        screen.AddComponent<UIDocument>().visualTreeAsset = new VisualTreeAsset(Asset(name + ".uxml"));
        return screen;
    }

    /// <summary>
    /// Finds only a non-public instance field declared on the component's exact type; a public
    /// field or a base class's private one gives null, and Serialize then throws.
    /// </summary>
    static FieldInfo SerializedField(object component, string field) => component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic);

    static void Serialize(object component, string field, object value) => SerializedField(component, field).SetValue(component, value);

    public void Frames()
    {
        // Each frame is preceded by a pump, so work posted in the first frame runs before the
        // second, while work posted in the last frame waits for the next call.
        for (int frame = 0; frame < 3; frame++)
        {
            context.Pump();
            PlayerLoop.RunFrame();
        }
    }

    // The N-th element of that name on the shown screens, the top one first.
    VisualElement Find(string name, int n = 1) =>
        UIDocument.shown.AsEnumerable().Reverse().SelectMany(document => Tree(document.rootVisualElement))
            .Where(element => element.name == name).Skip(n - 1).FirstOrDefault();

    /// <summary>
    /// Depth first, each element before its own children.
    /// </summary>
    static IEnumerable<VisualElement> Tree(VisualElement element) => element.Children().SelectMany(child => Tree(child).Prepend(child));

    public void Do(string command)
    {
        // At most three parts, so TEXT keeps its spaces: "type Password_TextField wrong password"
        // gives "type", "Password_TextField" and "wrong password".
        string[] words = command.Split(' ', 3);
        int n = 1;
        // A click with a third word needs it to be a number; "click Options_Btn x" leaves the
        // element null and is refused. An N of 0 or less gives the first match, as Skip with a
        // negative count skips nothing.
        VisualElement element = words.Length > 1 && (words[0] != "click" || words.Length < 3 || int.TryParse(words[2], out n)) ? Find(words[1], n) : null;
        string text = words.Length > 2 ? words[2] : "";
        switch (words[0], element)
        {
            // Checked first, so a one-word command or a name not shown is refused before the
            // command word is looked at.
            case (_, null):
                Console.WriteLine("No such element shown. Commands: click NAME [N], type NAME TEXT");
                break;
            case ("click", _):
                if (!element.Click()) Console.WriteLine(words[1] + " takes no click");
                break;
            case ("type", TextField field):
                field.value = text;
                break;
            case ("type", Toggle toggle):
                // Only the exact text "true" checks the toggle; anything else, "True" included,
                // unchecks it.
                toggle.value = text == "true";
                break;
            // Text that is not one of the choices falls to the default case and leaves the value
            // as it was.
            case ("type", DropdownField dropdown) when dropdown.choices.Contains(text):
                dropdown.value = text;
                break;
            default:
                Console.WriteLine("Can't " + command);
                break;
        }
        // Frames run after every command, refused ones too.
        Frames();
    }

    // What a player sees: the scene, the screen mode, and each shown screen, the top one last.
    public string Show()
    {
        StringBuilder text = new StringBuilder();
        text.AppendLine($"Scene: {SceneManager.activeSceneName}, screen: {Screen.width}x{Screen.height} {(Screen.fullScreen ? "fullscreen" : "windowed")}");
        foreach (UIDocument document in UIDocument.shown)
        {
            text.AppendLine($"[{document.name}]");
            Show(text, document.rootVisualElement, 1);
        }
        return text.ToString();
    }

    static void Show(StringBuilder text, VisualElement element, int depth)
    {
        foreach (VisualElement child in element.Children())
        {
            // One line per element, indented two spaces per depth, with its name or "-" when it
            // has none, then its text or value.
            text.Append(' ', depth * 2).Append(child.name ?? "-").Append(child switch
            {
                TextElement textElement => $" \"{textElement.text}\"",
                TextField field => $" = \"{field.value}\"",
                Toggle toggle => $" = {toggle.value}",
                DropdownField dropdown => $" = {dropdown.value} of {string.Join("|", dropdown.choices)}",
                _ => "",
            });
            if (!child.enabledSelf) text.Append(" [disabled]");
            if (!child.visible) text.Append(" [hidden]");
            // Any background other than clear is printed as highlighted.
            if (child.style.backgroundColor != Color.clear) text.Append(" [highlighted]");
            text.AppendLine();
            Show(text, child, depth + 1);
        }
    }

    // Runs what awaited code posts back, once a frame, on the frame's thread; what it throws is logged.
    class FrameContext : SynchronizationContext
    {
        /// <summary>
        /// Concurrent because Post may be called from threads other than the frame's.
        /// </summary>
        readonly ConcurrentQueue<(SendOrPostCallback callback, object state)> posted = new();

        /// <summary>
        /// Post only queues. Send is not overridden, so it keeps the base behaviour of running the
        /// callback at once on the caller's thread.
        /// </summary>
        public override void Post(SendOrPostCallback callback, object state) => posted.Enqueue((callback, state));

        public void Pump()
        {
            // Drains until empty, so work a callback posts during the pump runs in the same pump
            // rather than next frame; one callback throwing does not stop the rest.
            while (posted.TryDequeue(out var work))
            {
                try { work.callback(work.state); }
                catch (Exception e) { Debug.LogError(e); }
            }
        }
    }
}
