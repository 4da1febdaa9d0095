/*
 * Each connected player's networked object in a spy game built on Unity's legacy networking:
 * Command methods run on the server and ClientRpc methods forward each phase to the GameManager on
 * every client. Play advances through a shared ready barrier in CmdPlayerReady, which counts the
 * ready flags on all Player-tagged objects and, once all are set, clears them and calls
 * gm.postReady. Each phase stores its server-side continuation in gm.postReady before players
 * report ready. Setup runs CmdInitialized, then CmdSetPlayerID, whose id hook triggers the first
 * ready report.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections.Generic;
using UnityEngine.UI;
using TMPro;

public class PlayerController : NetworkBehaviour {

    public enum Role { unset, none, spy }


    [SyncVar]
    public bool initialized;
    /// <summary>
    /// Plain field, not a SyncVar, so ready flags are only meaningful on the server that runs
    /// CmdPlayerReady.
    /// </summary>
    public bool ready;
    public Role role;
    [SyncVar]
    public string playerName;
    [SyncVar(hook = "OnIDChange")]
    public int id;
    public int tempID;
    public bool idSet;

    private GameManager gm;

    // Use this for initialization
    void Start() {
        gm = GameManager.instance;
        if (!isLocalPlayer) {
            return;
        } else {
            if (!isServer) {
                gm.StopMusic();
            }
            gm.SetLocalPlayer(this);
            gm.ShowRoomText();
        }
    }

    [Command]
    public void CmdInitialized(string name) {
        playerName = name;
        if (!initialized) {
            // The host's own player always takes temporary ID 0; every remote player takes the
            // next number from the GameManager.
            tempID = isLocalPlayer ? 0 : gm.GetNextID();
            initialized = true;
            // Sent only on a player's first initialization, so clients learn the player count, spy
            // count and mission sizes once.
            RpcSetGameSettings(gm.numPlayers, gm.numSpy, gm.missionCounts);
        }

        List<PlayerController> pList = new List<PlayerController>();
        bool allInitialized = true;
        int numInit = 0;
        foreach (GameObject playerObj in GameObject.FindGameObjectsWithTag("Player")) {
            PlayerController p = playerObj.GetComponent<PlayerController>();
            pList.Add(p);
            if (p.initialized) {
                numInit++;
            } else {
                allInitialized = false;
            }
        }

        // Ordering starts only when every present player is initialized and the count matches
        // gm.numPlayers; otherwise just the progress count is broadcast.
        if (allInitialized && GameObject.FindGameObjectsWithTag("Player").Length == gm.numPlayers) {
            // All initialized
            pList.Sort((p1, p2) => p1.tempID.CompareTo(p2.tempID));
            for (int i = 0; i < pList.Count; i++) {
                pList[i].tempID = i;
            }
            RpcPlayerOrder();
            RpcUpdateReady(numInit);
        } else {
            RpcUpdateReady(numInit);
        }
    }

    [ClientRpc]
    public void RpcPlayerOrder() {
        // Every client stores ServerStartGame, so the next completed ready barrier on the server
        // starts the game.
        gm.postReady = gm.ServerStartGame;
        if (isServer) {
            gm.ServerShowStart();
        } else {
            gm.LocalHostPlayerOrder();
        }
    }

    [Command]
    public void CmdSetPlayerID(int id) {
        // Out-of-range IDs are dropped silently; a valid one changes the SyncVar and fires
        // OnIDChange on clients.
        if (id < 0 || id >= gm.numPlayers) {
            return;
        }
        this.id = id;
    }

    public void OnIDChange(int id) {
        Debug.Log("hook called " + playerName);
        // With a hook, the SyncVar value is not applied automatically, so the hook assigns it
        // itself.
        this.id = id;
        idSet = true;

        // The scan tolerates one player still lacking idSet: with five players, four set passes
        // and three set fails.
        bool allSet = true;
        bool seen = false;
        foreach (GameObject pObj in GameObject.FindGameObjectsWithTag("Player")) {
            if (!pObj.GetComponent<PlayerController>().idSet) {
                if (!seen) {
                    seen = true;
                } else {
                    allSet = false;
                }
            }
        }
        if (allSet) {
            Debug.Log("ID SET");
            gm.localPlayer.CmdPlayerReady();
        }
    }
     
    [ClientRpc]
    public void RpcSetGameSettings(int numPlayers, int numSpy, int[] missionCounts) {
        gm.numPlayers = numPlayers;
        gm.numSpy = numSpy;
        gm.missionCounts = missionCounts;
    }

    [Command]
    public void CmdPlayerReady() {
        ready = true;
        Debug.Log(playerName + " IS READY");
        bool allReady = true;
        int numReady = 0;
        foreach (GameObject pObj in GameObject.FindGameObjectsWithTag("Player")) {
            PlayerController p = pObj.GetComponent<PlayerController>();
            if (!p.ready) {
                allReady = false;
            } else {
                numReady++;
            }
        }
        // Clearing every flag lets the next phase's barrier count from zero before postReady runs
        // that phase's continuation.
        if (allReady) {
            foreach (GameObject pObj in GameObject.FindGameObjectsWithTag("Player")) {
                PlayerController p = pObj.GetComponent<PlayerController>();
                p.ready = false;
            }
            RpcUpdateReady(numReady);
            Debug.Log("post ready called");
            gm.postReady();
        } else {
            RpcUpdateReady(numReady);
        }
    }

    [ClientRpc]
    public void RpcUpdateReady(int num) { 
        gm.LocalUpdateReady(num);
    }

    [ClientRpc]
    public void RpcSetRole(Role r) {
        role = r;
    }

    public void PostRoleSet() {
        // The next completed barrier after the game-start screens begins the first round.
        gm.postReady = StartFirstRound;
        RpcStartGame();
    }

    [ClientRpc]
    public void RpcStartGame() {
        Debug.Log("Game Started");
        gm.LocalStartGame();
    }

    public void StartFirstRound() {   
        // Random.Range with integers excludes the maximum, so the leader index lies in 0 to
        // numPlayers - 1.
        gm.currentLeader = Random.Range(0, gm.numPlayers);
        gm.firstLeader = gm.currentLeader;
        RpcStartMission(gm.currentLeader);
    }

    public void StartMission() {
        RpcStartMission(gm.currentLeader);
    }

    [ClientRpc]
    public void RpcStartMission(int leaderIndex) { 
        gm.LocalStartMission(leaderIndex);
    }

    public void StartTeamSelect() {
        RpcStartTeamSelect(gm.currentLeader);
    }

    [ClientRpc]
    public void RpcStartTeamSelect(int leaderIndex) {
        gm.LocalStartTeamSelect(leaderIndex);
    }

    [Command]
    public void CmdTeamSelect(int[] selections) {
        // The continuation and a fresh vote array indexed by player id are set before voting
        // opens.
        gm.postReady = gm.ServerCountTeamVote;
        gm.teamVotes = new bool[gm.numPlayers];
        RpcStartTeamVote(selections);
    }

    [ClientRpc]
    public void RpcStartTeamVote(int[] selections) {
        gm.LocalStartTeamVote(selections);
    }

    [Command]
    public void CmdTeamVote(bool vote) {
        // Votes arriving with no open round or an out-of-range id are ignored and do not count
        // toward the barrier.
        if (gm.teamVotes == null || id < 0 || id >= gm.teamVotes.Length) {
            return;
        }
        gm.teamVotes[id] = vote;
        CmdPlayerReady();
    }

    [ClientRpc]
    public void RpcTeamVoteResults(bool passed, bool[] votes) {
        gm.LocalTeamVoteResults(passed, votes);
    }

    public void StartMissionVote() {
        gm.postReady = gm.ServerCountMissionVote;
        RpcStartMissionVote();
    }

    [ClientRpc]
    public void RpcStartMissionVote() {
        gm.LocalMissionVote();
    }

    [Command]
    public void CmdMissionVote(bool vote) {
        // Mission votes are appended in arrival order without the voter's id, so only the tally is
        // kept.
        gm.missionVotes.Add(vote);
        CmdPlayerReady();
    }

    [ClientRpc]
    public void RpcMissionResults(bool passed, int failCount) {
        gm.LocalMissionResults(passed, failCount);
    }

    [Command]
	public void CmdGameEnd() {
        // After the end screen, the next completed barrier triggers the server's replay.
        gm.postReady = gm.ServerReplay;
        Debug.Log("GameEndCalled");
        RpcGameEnd();
    }

    [ClientRpc]
    public void RpcGameEnd() {
        gm.LocalGameEnd(isServer);
    }

    [Command]
    public void CmdQuitGame() {
        RpcQuitGame();
    }

    [ClientRpc]
    public void RpcQuitGame() {
        // The host is the server and keeps running; only remote clients stop and mark themselves
        // disconnected.
        if(!isServer) {
            NetworkManager.singleton.StopClient();
            GameManager.instance.disconnected = true;
        }
    }

	public void QuitGame() {
        if(isServer) {
            // The host stops both its server and its local client, while a remote client only
            // disconnects itself.
            NetworkManager.singleton.StopHost();
        } else { 
            NetworkManager.singleton.StopClient();
        }
    }
}
