using UnityEngine;

/// <summary>Plays the lines a user would type, through the example's scenes and loop.</summary>
public static class Play
{
    public static GameManager gm => GameManager.instance;

    public static string Screen => (Example.inGame ? gm.gui.currentScreen : MenuManager.instance.currentScreen).gameObject.name;

    public static void Lines(params string[] lines)
    {
        foreach (string line in lines)
            Example.Run(line);
    }

    /// <summary>A new device hosts a room, and count - 1 other devices connect.</summary>
    public static void Host(int count)
    {
        Example.realTime = false;
        Example.Boot();
        Lines("menu.BackToMenu", "menu.HostGameSettings");
        for (int i = 5; i < count; i++)
            Lines("menu.gameSettings.count.ChangeCount 1");
        Lines("menu.StartHostGame");
        for (int i = 1; i < count; i++)
            Lines("connect");
    }

    /// <summary>The host names itself with the first name, the other players with the rest.</summary>
    public static void NameAll(params string[] names)
    {
        Lines("gui.nameField.text = " + names[0], "gui.SubmitName");
        for (int i = 1; i < names.Length; i++)
            Lines("Player" + (i + 1) + ".CmdInitialized " + names[i]);
    }

    /// <summary>The host keeps the seats and starts; every other player is ready.</summary>
    public static void Start()
    {
        Lines("gui.ServerStartGame");
        for (int i = 2; i <= gm.numPlayers; i++)
            Lines("Player" + i + ".CmdPlayerReady");
    }
}
