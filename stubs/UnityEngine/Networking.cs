// Stand-in for the Unity engine's networking: the manager, the server's connections and players,
// and a discovery that broadcasts over UDP on this machine only, with only the members that the
// game, the example and the tests call. Commands and ClientRpcs run in place when called.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace UnityEngine.Networking
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SyncVarAttribute : Attribute
    {
        public string hook;
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class CommandAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ClientRpcAttribute : Attribute
    {
    }

    public enum NetworkError
    {
        Ok
    }

    public static class LogFilter
    {
        public static bool logError = true;
    }

    public class NetworkConnection
    {
        public int connectionId;
        public NetworkError lastError;
        /// <summary>The player added for this connection, if any.</summary>
        public GameObject player;
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        public bool isServer { get; internal set; }
        public bool isLocalPlayer { get; internal set; }
    }

    public static class NetworkServer
    {
        public static bool active;
        public static readonly List<NetworkConnection> connections = new List<NetworkConnection>();

        public static bool AddPlayerForConnection(NetworkConnection conn, GameObject player, short playerControllerId)
        {
            conn.player = player;
            connections.Add(conn);
            foreach (NetworkBehaviour b in player.components.OfType<NetworkBehaviour>())
            {
                b.isServer = active;
                b.isLocalPlayer = conn.connectionId == 0;
            }
            return true;
        }

        public static void DestroyPlayersForConnection(NetworkConnection conn)
        {
            Object.Destroy(conn.player);
            conn.player = null;
            connections.Remove(conn);
        }

        internal static void Clear()
        {
            NetworkManager.singleton?.StopHost();
            NetworkManager.singleton = null;
            foreach (GameObject o in Scene.objects)
                o.GetComponent<NetworkDiscovery>()?.StopBroadcast();
        }
    }

    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager singleton;

        public string networkAddress = "localhost";
        public int networkPort = 7777;
        public GameObject playerPrefab;
        public bool isNetworkActive { get; private set; }

        UdpClient socket;

        /// <summary>The players added on the server's connections.</summary>
        public int numPlayers => NetworkServer.connections.Count(c => c.player != null);

        void Awake()
        {
            if (singleton == null)
            {
                singleton = this;
                DontDestroyOnLoad(gameObject);
            }
            else
            {
                Destroy(gameObject);
            }
        }

        /// <summary>Binds networkPort on this machine; a port that is taken leaves the network inactive.</summary>
        public void StartHost()
        {
            // Unlike Unity's StartHost, which returns the local client, this returns nothing and
            // opens only this one loopback socket.
            try
            {
                socket = new UdpClient(new IPEndPoint(IPAddress.Loopback, networkPort));
            }
            catch (SocketException e)
            {
                Debug.LogError("StartHost on port " + networkPort + ": " + e.Message);
                return;
            }
            NetworkServer.active = true;
            isNetworkActive = true;
        }

        /// <summary>
        /// Unlike Unity, which connects to networkAddress and networkPort, this only marks the
        /// network active and logs; no connection is made.
        /// </summary>
        public void StartClient()
        {
            isNetworkActive = true;
            Debug.Log("Client connecting to " + networkAddress + ":" + networkPort);
        }

        public void StopHost()
        {
            socket?.Close();
            socket = null;
            NetworkServer.active = false;
            StopClient();
        }

        public void StopClient()
        {
            isNetworkActive = false;
            NetworkServer.connections.Clear();
        }

        /// <summary>
        /// An empty body here; Unity's default instantiates playerPrefab and adds it with
        /// AddPlayerForConnection.
        /// </summary>
        public virtual void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
        {
        }

        /// <summary>
        /// An empty body here; Unity's default destroys the connection's players with
        /// DestroyPlayersForConnection.
        /// </summary>
        public virtual void OnServerDisconnect(NetworkConnection conn)
        {
        }
    }

    /// <summary>
    /// Broadcasts as a server once a second, and listens as a client, on 127.0.0.1:47777: nothing is
    /// sent off this machine.
    /// </summary>
    public class NetworkDiscovery : MonoBehaviour
    {
        const int broadcastPort = 47777;

        public string broadcastData = "";
        public bool running { get; private set; }

        UdpClient sender, listener;
        float nextSend;

        public bool Initialize()
        {
            NetworkManager manager = NetworkManager.singleton;
            broadcastData = "NetworkManager:" + manager.networkAddress + ":" + manager.networkPort;
            return true;
        }

        public bool StartAsServer()
        {
            sender = new UdpClient();
            nextSend = 0;
            running = true;
            return true;
        }

        public bool StartAsClient()
        {
            try
            {
                listener = new UdpClient(new IPEndPoint(IPAddress.Loopback, broadcastPort));
            }
            catch (SocketException e)
            {
                Debug.LogError("StartAsClient: " + e.Message);
                return false;
            }
            running = true;
            return true;
        }

        public void StopBroadcast()
        {
            sender?.Close();
            listener?.Close();
            sender = listener = null;
            running = false;
        }

        void Update()
        {
            if (sender != null && (nextSend -= Time.deltaTime) <= 0)
            {
                byte[] data = Encoding.UTF8.GetBytes(broadcastData);
                sender.Send(data, data.Length, new IPEndPoint(IPAddress.Loopback, broadcastPort));
                nextSend = 1f;
            }
            while (listener != null && listener.Available > 0)
            {
                IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
                byte[] data = listener.Receive(ref from);
                OnReceivedBroadcast(from.Address.ToString(), Encoding.UTF8.GetString(data));
            }
        }

        public virtual void OnReceivedBroadcast(string fromAddress, string data)
        {
        }
    }
}
