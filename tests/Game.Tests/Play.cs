using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;

/// <summary>Plays the lines a user would type, through the example's scenes and loop.</summary>
public static class Play
{
    public static GameManager gm => GameManager.instance;
    public static GameInterfaceController gui => gm.gui;

    public static string Screen => (Example.inGame ? gui.currentScreen : MenuManager.instance.currentScreen).gameObject.name;

    public static void Lines(params string[] lines)
    {
        foreach (string line in lines)
            Example.Run(line);
    }

    /// <summary>The same message from each player but the host.</summary>
    public static void Others(string message)
    {
        for (int n = 2; n <= Example.devices.Count; n++)
            Lines("Player" + n + "." + message);
    }

    /// <summary>A new start of the device, its frames run at once.</summary>
    public static void Boot()
    {
        Example.realTime = false;
        Example.Boot();
    }

    /// <summary>Another device's discovery broadcast reaches this one.</summary>
    public static void Broadcast(string data)
    {
        using UdpClient sender = new UdpClient();
        byte[] bytes = Encoding.UTF8.GetBytes(data);
        sender.Send(bytes, bytes.Length, new IPEndPoint(IPAddress.Loopback, 47777));
        Lines("wait 0.1");
    }

    /// <summary>A new device hosts a room, and count - 1 other devices connect.</summary>
    public static void Host(int count)
    {
        Boot();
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

    /// <summary>The host sets the seats and starts; every other player is ready once ids are set.</summary>
    public static void Start()
    {
        Lines("gui.ServerStartGame");
        Others("CmdPlayerReady");
    }

    /// <summary>
    /// A room of five, named Ann (the host), Bob, Cat, Dan and Eve in seats 0 to 4, at its first
    /// task's screen led by the given seat. Dan and Eve are the spies.
    /// </summary>
    public static void FirstRound(int leader)
    {
        Host(5);
        NameAll("Ann", "Bob", "Cat", "Dan", "Eve");
        Random.InitState(0);
        Start();
        Lines("gui.RoleRevealReveal");
        Ready("gui.RoleRevealReady");
        Lines("gm.currentLeader = " + leader, "gm.firstLeader = " + leader);
    }

    /// <summary>The host's click that says it is ready, then every other player's ready.</summary>
    public static void Ready(string hostLine)
    {
        Lines(hostLine);
        Others("CmdPlayerReady");
    }

    /// <summary>The device number of the player in seat i.</summary>
    public static int Device(int seat)
    {
        return Example.devices.FindIndex(c => c.player?.GetComponent<PlayerController>() == gm.players[seat]) + 1;
    }

    /// <summary>The current leader picks the team, by seats.</summary>
    public static void Nominate(params int[] team)
    {
        int leader = Device(gm.currentLeader);
        if (leader != 1)
        {
            Lines("Player" + leader + ".CmdTeamSelect " + string.Join(",", team));
            return;
        }
        foreach (int seat in team)
            Lines("teamSelect.toggles[" + seat + "].isOn = true");
        Lines("teamSelect.Submit");
    }

    /// <summary>Each device votes on the team, the host first.</summary>
    public static void Vote(params bool[] votes)
    {
        Lines("gui.SubmitTeamVote " + votes[0]);
        for (int n = 2; n <= votes.Length; n++)
            Lines("Player" + n + ".CmdTeamVote " + votes[n - 1]);
    }

    /// <summary>The team votes on the task, the first members other than the host sabotaging.</summary>
    public static void Task(int sabotages)
    {
        for (int seat = 0; seat < gm.players.Count; seat++)
        {
            int n = Device(seat);
            if (!gm.team.Contains(seat))
            {
                if (n != 1)
                    Lines("Player" + n + ".CmdPlayerReady");
            }
            else if (n == 1)
            {
                Lines("gui.SubmitMissionVote true");
            }
            else
            {
                Lines("Player" + n + ".CmdMissionVote " + (sabotages-- <= 0));
            }
        }
    }

    /// <summary>From the task's screen, the team is nominated and approved by all.</summary>
    public static void Approve(params int[] team)
    {
        Lines("gui.PostRoundScreen");
        Nominate(team);
        Vote(true, true, true, true, true);
        Ready("gui.TeamVoteResultsReady");
    }

    /// <summary>A team approved by all plays the task; the results show.</summary>
    public static void Mission(int sabotages, params int[] team)
    {
        Approve(team);
        Task(sabotages);
    }
}
