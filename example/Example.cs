// The engine's part of one device: the menu and game scenes as the editor holds them, the frames,
// the animator controllers' events and the player's clicks, read one action a line from standard
// input (see README.md).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// Plays the engine's side for the game's scripts: Run turns each typed line into a reflected read,
/// write or call, and Frame steps the scene, sends queued animation events and swaps scenes when
/// the network starts or stops.
/// </summary>
public static class Example
{
    /// <summary>Frames take their real time, about 60 a second; the tests run them at once.</summary>
    public static bool realTime = true;
    public static bool inGame;
    /// <summary>The players by arrival: devices[0] is this device's own.</summary>
    public static readonly List<NetworkConnection> devices = new List<NetworkConnection>();

    /// <summary>
    /// The network state at the last Frame; Frame compares it with the manager's isNetworkActive so
    /// that each start or stop swaps the scene once.
    /// </summary>
    static bool networkActive;

    /// <summary>Frames run while the player types; each line runs when it comes.</summary>
    public static void Main()
    {
        Boot();
        Print();
        BlockingCollection<string> lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            string typed;
            while ((typed = Console.ReadLine()) != null)
                lines.Add(typed.Trim());
            // When input ends, completing the collection lets the loop below stop, but only after
            // the lines already queued have run.
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();
        while (!lines.IsCompleted)
        {
            // Blank lines and lines starting with # are dropped without running a frame.
            if (!lines.TryTake(out string line))
                Frame();
            else if (line.Length > 0 && !line.StartsWith("#"))
                Run(line);
        }
    }

    /// <summary>A new start of the program: an empty world and the menu scene.</summary>
    public static void Boot()
    {
        // Clearing the scene first stops the old network manager and any discovery and drops
        // NetworkManager.singleton; the other statics are reset here so the new menu's objects
        // start as in a fresh run.
        Scene.Clear();
        GameManager.instance = null;
        MenuManager.instance = null;
        MenuManager.firstOpen = true;
        CustomNetworkDiscovery.instance = null;
        CustomNetworkManager.roomKey = null;
        devices.Clear();
        // The new manager starts inactive, so matching it here keeps the first Frame from swapping
        // scenes.
        networkActive = false;
        MenuScene();
        Frame();
    }

    /// <summary>Runs one line, at least one frame, then prints the screen.</summary>
    public static void Run(string line)
    {
        // Only the first space splits, so the rest keeps its inner spaces: "wait 1.5" gives "wait"
        // and "1.5", and a one-word line gives rest "".
        string[] words = line.Split(' ', 2);
        string rest = words.Length > 1 ? words[1].Trim() : "";
        int frames = 1;
        try
        {
            // Actions are tested in this order: connect adds a device whose connection id is the
            // device count so far; leave N drops the Nth device by arrival, counting from 1; wait
            // S gives S times 60 frames, so "wait 0.5" runs 30; print P shows a path's value; a
            // line holding " = " sets a field; anything else is a method call.
            if (words[0] == "connect")
                Connect(devices.Count);
            else if (words[0] == "leave")
                NetworkManager.singleton.OnServerDisconnect(devices[int.Parse(rest) - 1]);
            else if (words[0] == "wait")
                frames = (int)(float.Parse(rest) * 60);
            else if (words[0] == "print")
                Console.WriteLine(rest + " = " + Show(Resolve(rest.Split('.'))));
            else if (line.Contains(" = "))
                Set(line.Substring(0, line.IndexOf(" = ")), line.Substring(line.IndexOf(" = ") + 3));
            else
                Call(words[0], rest);
        }
        catch (Exception e)
        {
            // A failing line is logged, not rethrown, so its frames and printout still run; a
            // reflected call's TargetInvocationException is unwrapped to show what the target
            // itself threw.
            Debug.LogError((e as TargetInvocationException)?.InnerException ?? e);
        }
        Animate();
        // At least one frame runs, so "wait 0" or a negative wait still gives one.
        for (int i = 0; i < Math.Max(frames, 1); i++)
            Frame();
        Print();
    }

    /// <summary>One frame, its animation events, and the scene change that the network asks for.</summary>
    public static void Frame()
    {
        Scene.Frame(1f / 60);
        Animate();
        // On a change, the old session's devices are forgotten, Scene.Load keeps only objects
        // marked by DontDestroyOnLoad, and the other scene is built and given one frame at once.
        if (NetworkManager.singleton.isNetworkActive != networkActive)
        {
            networkActive = !networkActive;
            devices.Clear();
            Scene.Load();
            if (networkActive)
            {
                GameScene();
                // Connection 0 is this device: AddPlayerForConnection marks its player local, and
                // it becomes devices[0].
                Connect(0);
            }
            else
            {
                MenuScene();
            }
            Scene.Frame(1f / 60);
            Animate();
        }
        if (realTime)
            Thread.Sleep(16);
    }

    /// <summary>
    /// A device connects: on a host through OnServerAddPlayer, on a client its own player only.
    /// </summary>
    static void Connect(int connectionId)
    {
        NetworkConnection conn = new NetworkConnection { connectionId = connectionId };
        NetworkManager manager = NetworkManager.singleton;
        // NetworkServer.active is set only by StartHost, so on a client this takes the else
        // branch.
        if (NetworkServer.active)
            manager.OnServerAddPlayer(conn, 0);
        else
            NetworkServer.AddPlayerForConnection(conn, UnityEngine.Object.Instantiate(manager.playerPrefab, Vector3.zero, Quaternion.identity), 0);
        devices.Add(conn);
    }

    /// <summary>The animator controllers' part: the events each animation sends when it ends.</summary>
    public static void Animate()
    {
        // The count is checked each time round, so animations that the events' handlers set are
        // played in this same call, in queue order.
        while (Animator.queue.Count > 0)
        {
            (Animator animator, string name) = Animator.queue[0];
            Animator.queue.RemoveAt(0);
            GameObject target = animator.gameObject;
            string[] events = Array.Empty<string>();
            // Only the front panel, the summary popup and, in the game, screens get events; other
            // animators and unlisted names are dropped. A "Left" on the panel sends PostClose,
            // then MoveNewScreenToFront, then PostOpen.
            if (target.GetComponent<FrontPanel>() != null)
            {
                events = name switch
                {
                    "Left" or "Right" or "Up" or "Down" or "Fade" => new[] { "PostClose", "MoveNewScreenToFront", "PostOpen" },
                    "StayRight" => new[] { "PostStay" },
                    "StartFade" => new[] { "PostStartFade" },
                    _ => events
                };
            }
            else if (target.GetComponent<SummaryController>() != null)
            {
                events = name switch
                {
                    "Close" => new[] { "PostClosePopup" },
                    "HideUp" or "HideDown" => new[] { "OnMissionChange" },
                    _ => events
                };
            }
            else if (inGame && name == "PostOpen" && target.GetComponent<UIScreen>() != null)
            {
                events = new[] { "ShowSummary", "OnAnimationComplete" };
            }
            foreach (string e in events)
                target.SendMessage(e);
        }
    }

    /// <summary>The current screen's name and each visible text on it.</summary>
    public static void Print()
    {
        UIScreen screen = inGame ? GameManager.instance.gui.currentScreen : MenuManager.instance.currentScreen;
        Console.WriteLine("[" + screen.gameObject.name + "]");
        // Only texts on or below the current screen that are active through every parent, enabled
        // and non-empty print, parents first; line breaks become spaces so each text stays on one
        // line.
        foreach (Transform t in screen.transform.Walk().Where(t => t.gameObject.activeInHierarchy))
        {
            TextMeshProUGUI text = t.GetComponent<TextMeshProUGUI>();
            if (text != null && text.enabled && text.text.Length > 0)
                Console.WriteLine("  " + t.gameObject.name + ": " + text.text.Replace("\n", " "));
        }
    }

    // The scenes, as the editor holds them.

    public static void MenuScene()
    {
        inGame = false;
        GameObject gmObject = new GameObject("GameManager");
        gmObject.AddComponent<GameManager>().missionResults = new bool[5];
        gmObject.AddComponent<AudioSource>();

        GameObject networkObject = new GameObject("NetworkManager");
        CustomNetworkManager network = networkObject.AddComponent<CustomNetworkManager>();
        networkObject.AddComponent<CustomNetworkDiscovery>();
        GameObject prefab = new GameObject("Player") { tag = "Player" };
        prefab.AddComponent<PlayerController>();
        // Destroy only takes the prefab out of the scene list, so it still serves as a template
        // while its own PlayerController never runs and tag searches miss it.
        UnityEngine.Object.Destroy(prefab);
        network.playerPrefab = prefab;

        MenuManager menu = new GameObject("Menu").AddComponent<MenuManager>();
        // Screens comes first because the lines below read the canvases it fills in.
        Screens(menu, menu.gameObject);
        menu.networkManager = network;
        menu.frontPanel = Panels(menu, menu.gameObject);
        menu.gameSettings = On<HostSettings>(menu.hostSettingsCanvas);
        menu.gameSettings.count = On<PlayerCountController>(menu.hostSettingsCanvas);
        menu.joinKeyGUI = On<JoinKeyGUI>(menu.joinKeyCanvas);
        menu.joinKeyGUI.menu = menu;
        menu.joinSearchGUI = On<JoinSearchGUI>(menu.joinSearchCanvas);
    }

    public static void GameScene()
    {
        inGame = true;
        GameInterfaceController gui = new GameObject("Interface").AddComponent<GameInterfaceController>();
        Screens(gui, gui.gameObject);
        gui.currentScreen = gui.nameInputCanvas;
        gui.frontPanel = Panels(gui, gui.gameObject);
        // With the name screen as parent, the interface's own filled fields sit under that screen,
        // so Print shows them while it is current.
        Fill(gui, gui.nameInputCanvas.gameObject);
        // The host's end controls sit on the end screen.
        gui.serverEndCanvas.transform.parent = gui.gameEndCanvas.transform;
        gui.waiting = On<WaitingController>(gui.waitingCanvas);
        gui.playerOrder = On<PlayerOrderController>(gui.serverStartCanvas);
        gui.roleReveal = On<RoleRevealController>(gui.roleRevealCanvas);
        gui.roundScreen = On<RoundScreenController>(gui.roundScreenCanvas);
        On<TeamSelectController>(gui.teamSelectCanvas);
        gui.teamVote = On<TeamVoteController>(gui.teamVoteCanvas);
        gui.teamVoteResults = On<TeamVoteResultsController>(gui.teamVoteResultsCanvas);
        gui.missionVote = On<MissionVoteController>(gui.missionVoteCanvas);
        gui.missionResults = On<MissionResultsController>(gui.missionResultsCanvas);
        gui.gameEnd = On<GameEndController>(gui.gameEndCanvas);
        gui.gameEnd.spyWin = "{0} got away with it";
        gui.gameEnd.spyLose = "The police caught {0}";
        gui.keyCanvas = Fill(Child("keyCanvas", gui.gameObject).AddComponent<KeyController>(), null);
        GameObject summary = Child("summary", gui.gameObject);
        // The summary needs an Animator, since Animate sends popup events only to an animator's
        // object holding a SummaryController.
        summary.AddComponent<Animator>();
        summary.AddComponent<CanvasGroup>();
        gui.summary = Fill(summary.AddComponent<SummaryController>(), null);
    }

    static GameObject Child(string name, GameObject parent)
    {
        GameObject child = new GameObject(name);
        child.transform.parent = parent.transform;
        return child;
    }

    /// <summary>Each UIScreen field named ...Canvas gets its screen, with its animator and colour.</summary>
    static void Screens(MonoBehaviour owner, GameObject parent)
    {
        // Each screen object takes its field's name, which Print shows in brackets, and its red
        // channel is its index over the count: the fourth of ten canvases gets r = 0.3.
        FieldInfo[] fields = owner.GetType().GetFields().Where(f => f.FieldType == typeof(UIScreen) && f.Name.EndsWith("Canvas")).ToArray();
        for (int i = 0; i < fields.Length; i++)
        {
            GameObject screen = Child(fields[i].Name, parent);
            screen.AddComponent<Animator>();
            screen.AddComponent<CanvasGroup>();
            UIScreen ui = screen.AddComponent<UIScreen>();
            ui.color = new Color(i / (float)fields.Length, 0.3f, 0.6f);
            fields[i].SetValue(owner, ui);
        }
    }

    static FrontPanel Panels(MonoBehaviour owner, GameObject parent)
    {
        GameObject back = Child("backPanel", parent);
        back.AddComponent<Image>();
        // The owner needs a public field named backPanel, else GetField gives null and SetValue
        // throws.
        owner.GetType().GetField("backPanel").SetValue(owner, back);
        GameObject front = Child("frontPanel", parent);
        front.AddComponent<Image>();
        front.AddComponent<Animator>();
        return front.AddComponent<FrontPanel>();
    }

    static T On<T>(UIScreen screen) where T : MonoBehaviour, new()
    {
        return Fill(screen.gameObject.AddComponent<T>(), null);
    }

    /// <summary>
    /// Gives each empty text, input, button, toggle, image and object field an object of its own
    /// under the owner (or under parent); lists get ten, the key's digits three.
    /// </summary>
    static T Fill<T>(T owner, GameObject parent) where T : MonoBehaviour
    {
        foreach (FieldInfo f in typeof(T).GetFields())
        {
            Type type = f.FieldType.IsGenericType ? f.FieldType.GetGenericArguments()[0] : f.FieldType;
            // Only GameObject fields and components from Image's assembly are filled; a generic
            // field is judged by its first type argument, so a List<Toggle> counts as Toggle.
            if (!(type == typeof(GameObject) || typeof(MonoBehaviour).IsAssignableFrom(type) && type.Assembly == typeof(Image).Assembly))
                continue;
            if (f.FieldType.IsGenericType)
            {
                IList list = (IList)f.GetValue(owner);
                // The list is non-null because AddComponent gives public lists an empty value; it
                // is topped up, so an empty list named digits gets digits[0] to digits[2] and any
                // other empty list [0] to [9].
                for (int i = list.Count; i < (f.Name == "digits" ? 3 : 10); i++)
                    list.Add(Element(type, f.Name + "[" + i + "]", parent ?? owner.gameObject));
            }
            else if (f.GetValue(owner) == null)
            {
                f.SetValue(owner, Element(type, f.Name, parent ?? owner.gameObject));
            }
        }
        return owner;
    }

    static object Element(Type type, string name, GameObject parent)
    {
        GameObject element = Child(name, parent);
        if (type == typeof(GameObject))
            return element;
        if (type == typeof(Button))
            element.AddComponent<CanvasGroup>();
        // AddComponent is generic, so a type known only at run time goes through
        // MakeGenericMethod.
        MethodInfo add = typeof(GameObject).GetMethod("AddComponent").MakeGenericMethod(type);
        return add.Invoke(element, null);
    }

    // The typed lines.

    /// <summary>OBJECT is gm, network, discovery, menu, gui, teamSelect or PlayerN.</summary>
    static object Root(string name)
    {
        // Any other name is read as PlayerN: "Player2" gives Player(2), and a name that isn't
        // "Player" plus a number throws.
        switch (name)
        {
            case "gm": return GameManager.instance;
            case "network": return NetworkManager.singleton;
            case "discovery": return CustomNetworkDiscovery.instance;
            case "menu": return MenuManager.instance;
            case "gui": return GameManager.instance.gui;
            case "teamSelect": return GameManager.instance.gui.teamSelectCanvas.GetComponent<TeamSelectController>();
        }
        return Player(int.Parse(name.Substring("Player".Length)));
    }

    public static PlayerController Player(int n)
    {
        // Player1 is devices[0], this device; a connection with no player gives null rather than
        // throwing.
        return devices[n - 1].player?.GetComponent<PlayerController>();
    }

    /// <summary>Follows public fields, properties and [i] indexes from the root.</summary>
    static object Resolve(string[] path)
    {
        // Each later part is a public field or, failing that, a public property, with at most one
        // [i] index: "gm.players[0].playerName" reads players, takes item 0, then its name.
        object value = Root(path[0]);
        foreach (string part in path.Skip(1))
        {
            string member = part.Split('[')[0];
            Type type = value.GetType();
            FieldInfo field = type.GetField(member);
            value = field != null ? field.GetValue(value) : type.GetProperty(member).GetValue(value);
            if (part.Contains('['))
                value = ((IList)value)[int.Parse(part.Split('[', ']')[1])];
        }
        return value;
    }

    static void Set(string path, string text)
    {
        string[] parts = path.Trim().Split('.');
        // The last part must be a public field: "menu.gameSettings.count.playersCount = 7" reaches
        // the PlayerCountController and sets playersCount to 7.
        object target = Resolve(parts.Take(parts.Length - 1).ToArray());
        FieldInfo field = target.GetType().GetField(parts.Last());
        field.SetValue(target, Parse(text.Trim(), field.FieldType));
    }

    static void Call(string path, string args)
    {
        string[] parts = path.Split('.');
        object target = Resolve(parts.Take(parts.Length - 1).ToArray());
        MethodInfo method = target.GetType().GetMethods().First(m => m.Name == parts.Last());
        ParameterInfo[] parameters = method.GetParameters();
        // The first public method with the name is used; with one parameter it gets the whole
        // rest, spaces included, otherwise one space-separated word a parameter, and too few words
        // throw.
        string[] words = parameters.Length == 1 ? new[] { args } : args.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        method.Invoke(target, parameters.Select((p, i) => Parse(words[i], p.ParameterType)).ToArray());
    }

    static object Parse(string text, Type type)
    {
        // An int[] is written comma-separated, so "0,2,3" gives {0, 2, 3}; enums take a member
        // name; other types go through Convert.ChangeType.
        if (type == typeof(int[]))
            return text.Split(',').Select(int.Parse).ToArray();
        if (type.IsEnum)
            return Enum.Parse(type, text);
        return Convert.ChangeType(text, type);
    }

    static string Show(object value)
    {
        // Collections print comma-joined, such as "False,True,False"; strings print whole though
        // enumerable, and null prints "null".
        if (value is IEnumerable list && !(value is string))
            return string.Join(",", list.Cast<object>());
        return value?.ToString() ?? "null";
    }
}
