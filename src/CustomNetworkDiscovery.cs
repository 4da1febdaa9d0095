/*
 * Listens for discovery broadcasts. When one carries this build's version and the local room key,
 * it points the network manager at the sender and tells the menu a game was found. Connect then
 * starts the client against that address and port.
 */
using UnityEngine;
using UnityEngine.Networking;

public class CustomNetworkDiscovery : NetworkDiscovery
{
    public static CustomNetworkDiscovery instance;
    public override void OnReceivedBroadcast(string fromAddress, string data)
    {
        Debug.Log("fromAdress: " + fromAddress);
        Debug.Log("Data: " + data);
        string[] split = data.Split(':');

        // Only accepts five colon-separated fields: a "NetworkManager" tag, the port in the third,
        // the version in the fourth and the room key in the fifth.
        if (split.Length == 5)
        {
            if (split[0] == "NetworkManager")
            {
                // Only the first three characters are compared, matching the three-digit key made
                // by StartHostGame.
                string key = split[4].Substring(0, 3);

                string version = split[3];
                if (CustomNetworkManager.version == version)
                {
                    if (CustomNetworkManager.roomKey == key)
                    {
                        NetworkManager.singleton.networkAddress = fromAddress;
                        NetworkManager.singleton.networkPort = int.Parse(split[2]);
                        StopBroadcast();
                        MenuManager.instance.FoundGame();
                    }
                }
            }
        }
    }

    public void Connect()
    {
        NetworkManager.singleton.StartClient();
    }

}
