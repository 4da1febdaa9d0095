/*
 * Hosts a game on the first port in a fixed range that starts, and advertises it over discovery
 * with the version and a three-digit room key. The broadcast stops once the lobby reaches
 * GameManager's player count. It restarts when a disconnect frees a seat, unless quitting on
 * disconnect is switched on. In that case the host either stops itself or asks every player to
 * quit.
 */
using UnityEngine;
using UnityEngine.Networking;

public class CustomNetworkManager : NetworkManager
{
    public static string version = "1.0";
    public static string roomKey;
    public int minPort = 7777;
    public int maxPort = 7797;

    public void Start()
    {
        // Sets the shared discovery reference that every other method here and in GameManager goes
        // through, so it needs that component on the same object.
        CustomNetworkDiscovery.instance = GetComponent<CustomNetworkDiscovery>();
    }

    public override void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
    {
        GameObject player = Instantiate(playerPrefab, Vector3.zero, Quaternion.identity);
        NetworkServer.AddPlayerForConnection(conn, player, playerControllerId);

        Debug.Log("Player Added | num = " + numPlayers);
        // Advertising stops once the lobby is full, so no further client can match the broadcast.
        if (numPlayers == GameManager.instance.numPlayers)
        {
            CustomNetworkDiscovery.instance.StopBroadcast();
            Debug.Log("Max players reached, broadcast stopped");
        }
    }

    public override void OnServerDisconnect(NetworkConnection conn)
    {
        NetworkServer.DestroyPlayersForConnection(conn);
        if (conn.lastError != NetworkError.Ok)
        {
            if (LogFilter.logError) { Debug.LogError("ServerDisconnected due to error: " + conn.lastError); }
        }
        Debug.Log("Player Removed | num = " + numPlayers);

        GameManager.instance.ServerHideStart();

        // QuitOnDisconnect becomes true once ServerShowStart has run, so any leave after that ends
        // the game. If only the host is left, the host is stopped directly.
        if (GameManager.instance.QuitOnDisconnect)
        {
            if (numPlayers == 1)
            {
                GameManager.instance.disconnected = true;
                singleton.StopHost();
            }
            else
            {
                GameManager.instance.ServerQuit();
            }
        }
        else if (!CustomNetworkDiscovery.instance.running && numPlayers < GameManager.instance.numPlayers)
        {
            Debug.Log("Reopening discovery");
            CustomNetworkDiscovery.instance.Initialize();
            // The version and key are appended after Initialize, in the same form StartHostGame
            // uses, so receivers can still match both.
            CustomNetworkDiscovery.instance.broadcastData += ":" + version + ":" + roomKey;
            CustomNetworkDiscovery.instance.StartAsServer();
        }
    }

    public void StartHostGame()
    {
        // Gives a value from 0 to 999, padded so the key always has three characters: 7 becomes
        // "007".
        roomKey = Random.Range(0, 1000).ToString().PadLeft(3, '0');
        Debug.Log(roomKey);
        singleton.networkPort = minPort;
        // Tries each port from minPort to maxPort (21 ports by default) and keeps the first one
        // where the host becomes active. If none does, the port ends one past maxPort and no
        // broadcast is started.
        while (singleton.networkPort <= maxPort)
        {
            singleton.StartHost();

            if (singleton.isNetworkActive)
            {
                Debug.Log("port: " + singleton.networkPort);
                break;
            }
            else
            {
                singleton.networkPort += 1;
            }
        }

        if (singleton.isNetworkActive)
        {
            CustomNetworkDiscovery.instance.Initialize();
            CustomNetworkDiscovery.instance.broadcastData += ":" + version + ":" + roomKey;
            CustomNetworkDiscovery.instance.StartAsServer();
        }
    }

    public void StartDiscovery()
    {

        CustomNetworkDiscovery.instance.Initialize();
        CustomNetworkDiscovery.instance.StartAsClient();
    }
}
