/*
 * Checks the menu's screen changes, the host's player-count settings, the port and key that
 * hosting broadcasts, how a joiner matches broadcasts against a room key, and how a full lobby
 * stops advertising. The assembly attribute turns off parallel test runs, because these tests
 * share static singletons such as MenuManager.instance and NetworkManager.singleton and bind real
 * loopback UDP ports.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The menu, hosting, joining and the lobby.</summary>
public class MenuTests
{
    static MenuManager menu => MenuManager.instance;

    [Fact]
    public void ScreenChangesSlideTheFrontPanel()
    {
        Play.Boot();
        Assert.Equal("welcomeCanvas", Play.Screen);
        Play.Lines("menu.BackToMenu");
        Assert.Equal("hostJoinCanvas", Play.Screen);
        Play.Lines("menu.About");
        Assert.Equal("aboutCanvas", Play.Screen);
        // The about screen hides the front panel and tints the back panel with the about canvas's
        // colour.
        Assert.False(menu.frontPanel.gameObject.activeSelf);
        Assert.Equal(menu.aboutCanvas.color, menu.backPanel.GetComponent<Image>().color);
        Play.Lines("menu.ExitAbout");
        Assert.Equal("hostJoinCanvas", Play.Screen);
        Assert.False(menu.aboutCanvas.gameObject.activeSelf);
    }

    [Fact]
    public void PlayerCountGivesSpiesAndTeamSizes()
    {
        // Six players give 2 spies and task sizes of 2, 3, 4, 3 and 4.
        Play.Host(6);
        Assert.Equal(6, Play.gm.numPlayers);
        Assert.Equal(2, Play.gm.numSpy);
        Assert.Equal(new[] { 2, 3, 4, 3, 4 }, Play.gm.missionCounts);

        Play.Boot();
        // Lowering the count below the default of five is refused, so it stays at 5.
        Play.Lines("menu.BackToMenu", "menu.HostGameSettings", "menu.gameSettings.count.ChangeCount -1");
        Assert.Equal(5, menu.gameSettings.count.playersCount);
        // A count of 11 set straight on the field still opens a room of five, with task sizes of
        // 2, 3, 2, 3 and 3.
        Play.Lines("menu.gameSettings.count.playersCount = 11", "menu.StartHostGame");
        Assert.Equal(5, Play.gm.numPlayers);
        Assert.Equal(new[] { 2, 3, 2, 3, 3 }, Play.gm.missionCounts);
    }

    [Fact]
    public void HostingBroadcastsKeyAndFirstFreePort()
    {
        Play.Boot();
        // Holding port 7777 on loopback while hosting makes the host take 7778; the socket is
        // released once hosting is done.
        using (UdpClient taken = new UdpClient(new IPEndPoint(IPAddress.Loopback, 7777)))
        {
            Play.Host(1);
        }
        // The key is three digits, and it is the last colon-separated field of the broadcast,
        // after the port and version.
        string key = CustomNetworkManager.roomKey;
        Assert.Matches("^[0-9]{3}$", key);
        Assert.Equal(7778, NetworkManager.singleton.networkPort);
        Assert.True(CustomNetworkDiscovery.instance.running);
        Assert.Equal("NetworkManager:localhost:7778:1.0:" + key, CustomNetworkDiscovery.instance.broadcastData);
        Assert.Equal(key, Play.gui.keyCanvas.keyText.text);
    }

    [Fact]
    public void WithEveryPortTakenNothingIsBroadcast()
    {
        Play.Boot();
        // All 21 ports from 7777 to 7797 are held, so hosting finds none free: the network stays
        // inactive and nothing is broadcast. The sockets are closed afterwards so that later tests
        // can bind them.
        List<UdpClient> taken = Enumerable.Range(7777, 21).Select(p => new UdpClient(new IPEndPoint(IPAddress.Loopback, p))).ToList();
        Play.Host(1);
        taken.ForEach(s => s.Close());
        Assert.False(NetworkManager.singleton.isNetworkActive);
        Assert.False(CustomNetworkDiscovery.instance.running);
    }

    [Fact]
    public void TypedKeyJoinsTheHostThatBroadcastsIt()
    {
        Play.Boot();
        Play.Lines("menu.BackToMenu", "menu.ShowJoinKey", "menu.joinKeyGUI.SetDigit 4", "menu.joinKeyGUI.SetDigit 0", "menu.joinKeyGUI.SetDigit 7");
        Assert.Equal("joinSearchCanvas", Play.Screen);
        Assert.Equal(new[] { "4", "0", "7" }, menu.joinSearchGUI.digits.Select(d => d.text));
        Play.Broadcast("NetworkManager:localhost:7790:1.0:407");
        Assert.True(NetworkManager.singleton.isNetworkActive);
        Assert.Equal("127.0.0.1:7790", NetworkManager.singleton.networkAddress + ":" + NetworkManager.singleton.networkPort);
        Assert.Equal("nameInputCanvas", Play.Screen);
    }

    [Fact]
    public void OtherRoomsAreIgnoredAndTheCheatJoinsRoom000()
    {
        Play.Boot();
        Play.Lines("menu.BackToMenu", "menu.StartClientCheat");
        // A wrong key, version 2.0 and an extra sixth field are each ignored. Only the exact
        // five-field match for 000 connects, on its own port of 7791.
        Play.Broadcast("NetworkManager:localhost:7790:1.0:001");
        Play.Broadcast("NetworkManager:localhost:7790:2.0:000");
        Play.Broadcast("NetworkManager:localhost:7790:1.0:000:extra");
        Assert.False(NetworkManager.singleton.isNetworkActive);
        Play.Broadcast("NetworkManager:localhost:7791:1.0:000");
        Assert.True(NetworkManager.singleton.isNetworkActive);
        Assert.Equal(7791, NetworkManager.singleton.networkPort);
    }

    [Fact]
    public void FullLobbyStopsBroadcastAndALeaverReopensIt()
    {
        // Five connections fill the room and stop discovery; one player leaving reopens it with a
        // five-field broadcast.
        Play.Host(5);
        Assert.Equal(5, NetworkManager.singleton.numPlayers);
        Assert.False(CustomNetworkDiscovery.instance.running);
        Play.Lines("leave 3");
        Assert.Equal(4, NetworkManager.singleton.numPlayers);
        Assert.True(CustomNetworkDiscovery.instance.running);
        Assert.Equal(5, CustomNetworkDiscovery.instance.broadcastData.Split(':').Length);
    }
}
