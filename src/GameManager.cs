/*
 * Holds the game state shared between the networked player objects and the interface, as a single
 * instance kept across scene loads. Server methods apply the rules on the host: they assign roles,
 * count votes, move the leader, and store the next step in postReady before broadcasting results.
 * Local methods update this client's copy and forward it to the interface. Submit methods send the
 * local player's choice through PlayerController commands. players is rebuilt, sorted by id, at
 * game start, and currentLeader and team index into it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameManager : MonoBehaviour
{
    public delegate void Event();

    public static GameManager instance;
    public GameInterfaceController gui;

    /// <summary>
    /// The host's next step, chosen again after each vote count or mission result.
    /// </summary>
    public Event postReady;

    public int numSpy = 2;

    public int numPlayers = 5;

    /// <summary>
    /// Team size for each mission, indexed by currentMission; HostSettings may replace it.
    /// </summary>
    public int[] missionCounts = new int[] { 2,3,2,3,3 };

    public List<PlayerController> players = new List<PlayerController>();
    public PlayerController localPlayer;
    private int idCount = 0;

    public int currentLeader;
    public int firstLeader;
    public int[] team;

    public bool[] teamVotes;

    public int currentMission;
    public List<bool> missionVotes;
    public bool[] missionResults;

    public bool QuitOnDisconnect;
    public bool disconnected = false;

    public List<string> teamStrings;

    AudioSource music;

    void Awake()
    {
        // The first instance survives scene loads; any later copy destroys its own object.
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }

        music = GetComponent<AudioSource>();

        Application.runInBackground = true;
        Application.targetFrameRate = 60;
    }

    public void PlayMusic()
    {
        music.Play();
    }

    public void StopMusic()
    {
        StartCoroutine(FadeOut(music, 2f));
    }

    public static IEnumerator FadeOut(AudioSource audioSource, float FadeTime)
    {
        float startVolume = audioSource.volume;

        // Each frame removes startVolume * deltaTime / FadeTime, so the fade takes about FadeTime
        // seconds. At volume 1 with FadeTime 2 at 60 fps, each step is about 0.0083 and the fade
        // ends after about 120 frames.
        while (audioSource.volume > 0)
        {
            audioSource.volume -= startVolume * Time.deltaTime / FadeTime;

            yield return null;
        }

        audioSource.Stop();
        // The starting volume is restored after Stop so the next PlayMusic plays at the old level.
        audioSource.volume = startVolume;
    }

    public void SetLocalPlayer(PlayerController p)
    {
        localPlayer = p;
        // Cleared so that, until ServerShowStart sets it, a disconnect on the host reopens
        // discovery instead of ending the game.
        QuitOnDisconnect = false;
    }

    public void SetInterface(GameInterfaceController gameInterface)
    {
        gui = gameInterface;
    }

    public void ShowRoomText()
    {
        gui.ShowRoomKey(CustomNetworkManager.roomKey);
    }


    //SUBMIT READY
    public void LocalPlayerReady()
    {
        localPlayer.CmdPlayerReady();
    }

    public void LocalUpdateReady(int num)
    {
        gui.UpdateReady(num);
    }

    //NAME INPUT
    public void LocalSubmitName(string name)
    {
        if (!NameTaken(name))
        {
            gui.NameSet();
        }
        else
        {
            gui.NameTaken();
        }
    }

    public void LocalSubmitNamePost(string name)
    {
        localPlayer.CmdInitialized(name);
    }

    public bool NameTaken(string name)
    {
        GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
        foreach (GameObject p in players)
        {
            PlayerController pc = p.GetComponent<PlayerController>();
            // Players not yet initialized are skipped, so a name only counts as taken once its
            // owner has submitted it.
            if (pc.initialized && pc.playerName == name)
            {
                return true;
            }
        }
        return false;
    }

    public int GetNextID()
    {
        // Incremented before returning, so the first id handed out is 1.
        idCount++;
        return idCount;
    }

    public void ServerShowStart()
    {
        QuitOnDisconnect = true;
        gui.ShowServerStart();
    }

    public void ServerHideStart()
    {

    }

    public void LocalHostPlayerOrder()
    {
        gui.HostPlayerOrder();
    }

    public void ServerStartGame()
    {
        missionResults = new bool[missionCounts.Length];
        ServerSetRoles();
    }

    public void ServerSetRoles()
    {
        List<PlayerController> pNotRoled = new List<PlayerController>();
        GameObject[] p = GameObject.FindGameObjectsWithTag("Player");
        foreach (GameObject g in p)
        {
            pNotRoled.Add(g.GetComponent<PlayerController>());
        }
        // Picks numSpy distinct players. Each pick is removed from the pool, and the int form of
        // Random.Range excludes its upper bound, so the index always falls inside the shrinking
        // list.
        for (int i = 0; i < numSpy; i++)
        {
            int random = Random.Range(0, pNotRoled.Count);
            PlayerController pc = pNotRoled[random];
            pNotRoled.RemoveAt(random);
            pc.RpcSetRole(PlayerController.Role.spy);
        }

        foreach (PlayerController pc in pNotRoled)
        {
            pc.RpcSetRole(PlayerController.Role.none);
        }
        localPlayer.PostRoleSet();
    }

    //Role Reveal 
    public void LocalStartGame()
    {
        disconnected = true;
        players.Clear();
        GameObject[] p = GameObject.FindGameObjectsWithTag("Player");
        foreach (GameObject g in p)
        {
            players.Add(g.GetComponent<PlayerController>());
        }
        // Sorting by id puts players in the same order on every client, so currentLeader and team
        // indices point at the same players everywhere.
        players.Sort(delegate (PlayerController p1, PlayerController p2)
        {
            return p1.id.CompareTo(p2.id);
        }
        );
        foreach (PlayerController pc in players)
        {
            Debug.Log(pc.id + " " + pc.playerName);
        }
        teamStrings = new List<string>();
        currentMission = 0;
        // Any role other than none counts as spy.
        bool spy = localPlayer.role != PlayerController.Role.none;
        gui.RoleReveal(spy);
    }

    public void LocalStartMission(int leaderIndex)
    {
        currentLeader = leaderIndex;
        gui.RoundScreen();
    }

    public void LocalStartTeamSelect(int leaderIndex)
    {
        currentLeader = leaderIndex;
        gui.TeamSelect();
    }

    public void LocalSubmitTeamSelection(int[] selections)
    {
        localPlayer.CmdTeamSelect(selections);
    }

    public void LocalStartTeamVote(int[] selections)
    {
        team = selections;
        gui.StartTeamVote(selections);
    }

    public void LocalSubmitTeamVote(bool vote)
    {
        localPlayer.CmdTeamVote(vote);
    }

    public void ServerCountTeamVote()
    {
        int count = 0;
        foreach (bool vote in teamVotes)
        {
            if (!vote)
            {
                count++;
            }
        }
        // Passes while rejections are at most half the players, using integer division. With 5
        // players, 2 rejections pass and 3 fail; with 6, 3 still pass.
        bool passed = count <= numPlayers / 2;
        // The leader moves on whether or not the vote passed.
        ServerNextLeader();
        if (passed)
        {
            // A pass records the new leader as firstLeader. After a rejection, coming back round
            // to firstLeader means every player has led a rejected team since then, and that is
            // scored as a failed mission.
            firstLeader = currentLeader;
            postReady = localPlayer.StartMissionVote;
        }
        else if (currentLeader == firstLeader)
        {
            postReady = TeamSelectFail;
        }
        else
        {
            postReady = localPlayer.StartTeamSelect;
        }
        localPlayer.RpcTeamVoteResults(passed, teamVotes);
    }

    public void TeamSelectFail()
    {
        missionResults[currentMission] = false;
        if (CheckGameEnd())
        {
            postReady = ServerReplay;
        }
        else
        {
            postReady = localPlayer.StartTeamSelect;
        }
        localPlayer.RpcMissionResults(false, 0);
    }

    public void ServerNextLeader()
    {
        currentLeader++;
        // Wraps to the start: with 5 players, leader 4 becomes 0.
        if (currentLeader == numPlayers)
            currentLeader = 0;
    }

    public void LocalTeamVoteResults(bool passed, bool[] results)
    {
        gui.TeamVoteResults(passed, results);
    }

    public void LocalMissionVote()
    {
        // Builds the "A, B and C" team description stored in teamStrings, one entry per mission
        // vote.
        string teamstring = players[team[0]].playerName;
        for (int i = 1; i < team.Length; i++)
        {
            if (i == team.Length - 1)
                teamstring += " and ";
            else
                teamstring += ", ";
            teamstring += players[team[i]].playerName;
        }
        teamStrings.Add(teamstring);
        List<int> selections = new List<int>(team);

        // Players off the team send ready straight away instead of voting.
        if (selections.Contains(localPlayer.id))
        {
            gui.MissionVote();
        }
        else
        {
            gui.NotOnMission();
            LocalPlayerReady();
        }
    }

    public void LocalSubmitMissionVote(bool vote)
    {
        localPlayer.CmdMissionVote(vote);
    }

    public void ServerCountMissionVote()
    {
        // A single fail vote fails the mission; failAmount is the number of fails that gets shown.
        bool passed = !missionVotes.Contains(false);
        int failAmount = 0;
        foreach (bool vote in missionVotes)
        {
            if (!vote)
            {
                failAmount++;
            }
        }
        missionResults[currentMission] = passed;
        // Cleared so the next mission's votes start empty.
        missionVotes.Clear();
        if (CheckGameEnd())
        {
            postReady = ServerReplay;
        }
        else
        {
            postReady = localPlayer.StartMission;
        }
        localPlayer.RpcMissionResults(passed, failAmount);
    }

    public void LocalMissionResults(bool passed, int failCount)
    {
        missionResults[currentMission] = passed;
        gui.MissionResults(passed, failCount, CheckGameEnd());
        // currentMission is incremented after the check because CheckGameEnd scans up to
        // currentMission inclusive, so the result just recorded must still be in range.
        currentMission++;
    }

    public bool CheckGameEnd()
    {
        int good = 0;
        int bad = 0;
        for (int i = 0; i <= currentMission; i++)
        {
            if (missionResults[i])
            {
                good++;
            }
            else
            {
                bad++;
            }
        }
        // The game ends when either side reaches three missions. For example, pass, fail, pass,
        // pass gives good = 3.
        return (good >= 3 || bad >= 3);
    }

    public void LocalGameEnd(bool isServer)
    {

        if (isServer)
        {
            gui.HostGameEnd();
        }
        else
        {
            gui.ClientGameEnd();
        }
    }

    public void ServerReplay()
    {
        Debug.Log("ServerReplayCalled");
        currentMission = 0;
        ServerSetRoles();
    }

    public void ServerQuit()
    {
        localPlayer.CmdQuitGame();
    }

    public void LocalDisconnect()
    {
        localPlayer.QuitGame();
    }

    public static string JoinNames(string[] names)
    {
        // Same join as elsewhere: ["Ann","Bo","Cy"] gives "Ann, Bo and Cy", and a single name
        // comes back unchanged.
        string joined = names[0];
        for (int i = 1; i < names.Length; i++)
        {
            if (i == names.Length - 1)
                joined += " and ";
            else
                joined += ", ";
            joined += names[i];
        }
        return joined;
    }
}
