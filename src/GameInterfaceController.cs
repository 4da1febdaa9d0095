/*
 * Drives every screen a player sees, switching screens behind an animated front panel and turning
 * button presses into GameManager calls. A move runs in stages. MoveToScreen prepares both screens
 * and fires an animator trigger. ShowNewScreen raises the new screen above the panel.
 * PostFrontScreenAnimation retires the old screen and runs any queued postSubmit. Submissions that
 * reach the network are queued in postSubmit, so they go out only after the waiting screen has
 * appeared. currentScreen, newScreen, keyInFront and summaryInFront carry state between these
 * stages.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using TMPro;

public class GameInterfaceController : MonoBehaviour
{
    /// <summary>
    /// Callback type for the work queued to run once, after the next transition finishes.
    /// </summary>
    public delegate void PostOpenSubmit();
    public enum Transition
    {
        left,
        right,
        fade
    }
    private GameManager gm;
    public GameObject backPanel;
    public FrontPanel frontPanel;

    /// <summary>
    /// One entry per mission, in mission order; missionTitles follows the same order.
    /// </summary>
    public string[] missionNames = new string[] { "administrative paperwork", "stakeout", "wiretapping", "undercover cop", "the bust" };
    public string[] missionTitles = new string[] { "TASK ONE", "TASK TWO", "TASK THREE", "TASK FOUR", "FINAL TASK" };

    public UIScreen currentScreen;
    public UIScreen newScreen;

    public UIScreen waitingCanvas;
    public WaitingController waiting;

    public PlayerOrderController playerOrder;
    public RoleRevealController roleReveal;
    public RoundScreenController roundScreen;
    public TeamVoteController teamVote;
    public TeamVoteResultsController teamVoteResults;
    public MissionVoteController missionVote;
    public MissionResultsController missionResults;
    public GameEndController gameEnd;
    public SummaryController summary;

    public TextMeshProUGUI roomText;
    public TMP_InputField nameField;
    public TextMeshProUGUI nameSubtext;

    public UIScreen nameInputCanvas;
    public UIScreen serverStartCanvas;
    public UIScreen preRoleRevealCanvas;
    public UIScreen roleRevealCanvas;
    public UIScreen roundScreenCanvas;
    public UIScreen teamSelectCanvas;
    public UIScreen teamVoteCanvas;
    public UIScreen teamVoteResultsCanvas;
    public UIScreen missionVoteCanvas;
    public UIScreen missionResultsCanvas;
    public UIScreen serverEndCanvas;
    public UIScreen gameEndCanvas;

    public KeyController keyCanvas;

    public PostOpenSubmit postSubmit;

    /// <summary>
    /// While true, the room-key canvas is forced to the top during transitions and stays active
    /// after PostClose.
    /// </summary>
    private bool keyInFront = true;
    private bool isSpy;
    private bool summaryInFront;

    private bool vote;
    private bool gameResult;
    private bool submitReady;

    void Awake()
    {
        // Needs GameManager.instance to be set already. Registering here lets GameManager call
        // back into this interface.
        gm = GameManager.instance;
        gm.SetInterface(this);
        frontPanel.SetGUI(this);

        backPanel.GetComponent<Image>().color = nameInputCanvas.color;

        nameSubtext.text = "To avoid confusion, use your\nreal name so everyone\nknows who you are";

        // Starts on name input with every other screen hidden and the key canvas showing, then the
        // front panel's StartFade trigger reveals it.
        nameInputCanvas.SetActive(true);

        serverStartCanvas.SetActive(false);
        preRoleRevealCanvas.SetActive(false);
        roleRevealCanvas.SetActive(false);
        roundScreenCanvas.SetActive(false);
        teamSelectCanvas.SetActive(false);
        teamVoteCanvas.SetActive(false);
        teamVoteResultsCanvas.SetActive(false);
        missionVoteCanvas.SetActive(false);
        missionResultsCanvas.SetActive(false);
        serverEndCanvas.SetActive(false);
        waitingCanvas.SetActive(false);
        gameEndCanvas.SetActive(false);

        keyCanvas.SetActive(true);
        keyInFront = true;
        frontPanel.GetComponent<Animator>().SetTrigger("StartFade");

    }

    /// <summary>
    /// After the opening fade, this focuses the name field so typing goes straight in, and hides
    /// the panel.
    /// </summary>
    public void PostStartFade()
    {
        nameField.Select();
        nameField.ActivateInputField();
        frontPanel.SetActive(false);
    }

    public void MoveToScreen(UIScreen screen, Transition t)
    {
        newScreen = screen;

        // Each SetAsFirstSibling pushes one object to the back, so the order from back to front
        // ends as front panel, new screen, back panel, current screen. The outgoing screen stays
        // on top while the panel animates beneath it.
        currentScreen.transform.SetAsFirstSibling();
        backPanel.transform.SetAsFirstSibling();
        newScreen.transform.SetAsFirstSibling();
        frontPanel.transform.SetAsFirstSibling();
        if (keyInFront)
            keyCanvas.transform.SetAsLastSibling();

        currentScreen.PreClose();

        newScreen.SetActive(true);
        newScreen.PreOpen();

        // Summary input is blocked during a move; only ShowSummary turns it back on.
        summary.GetComponent<CanvasGroup>().interactable = false;
        // The panel takes the incoming screen's colour, and PostFrontScreenAnimation later copies
        // that colour onto the back panel.
        frontPanel.GetComponent<Image>().color = newScreen.color;
        frontPanel.SetActive(true);

        switch (t)
        {
            case Transition.left:
                frontPanel.GetComponent<Animator>().SetTrigger("Left");
                break;
            case Transition.right:
                frontPanel.GetComponent<Animator>().SetTrigger("Right");
                break;
            case Transition.fade:
                frontPanel.GetComponent<Animator>().SetTrigger("Fade");
                break;
        }
    }

    public void ShowNewScreen()
    {
        // Sends the back panel and the old screen to the back, then puts the front panel above
        // them and the new screen on top of all. The key canvas goes above everything while
        // keyInFront is true.
        currentScreen.transform.SetAsFirstSibling();
        backPanel.transform.SetAsFirstSibling();
        frontPanel.transform.SetAsLastSibling();
        newScreen.transform.SetAsLastSibling();
        if (keyInFront)
            keyCanvas.transform.SetAsLastSibling();
    }

    public void PostFrontScreenAnimation()
    {
        // The old screen is hidden only after the new one has opened, and the back panel takes the
        // new colour so the next move starts from a matching background.
        newScreen.PostOpen();
        currentScreen.SetActive(false);

        backPanel.GetComponent<Image>().color = frontPanel.GetComponent<Image>().color;
        frontPanel.SetActive(false);
        currentScreen = newScreen;

        // The callback is copied and cleared before it runs, so it runs once and can queue a new
        // postSubmit without that being wiped.
        if (postSubmit != null)
        {
            var submit = postSubmit;
            postSubmit = null;
            submit();
        }
    }

    public void PostClose()
    {

        // The key canvas is hidden once keyInFront has been cleared by ShowServerStart or
        // RoleReveal.
        if (!keyInFront)
            keyCanvas.SetActive(false);

        summary.transform.SetAsFirstSibling();
        summary.GetComponent<Animator>().SetTrigger("PostClose");
        currentScreen.PostClose();
    }

    public void ShowSummary()
    {
        // The summary only opens while summaryInFront is true, which mission voting and mission
        // results switch off.
        if (summaryInFront)
        {
            summary.Show();
            summary.GetComponent<CanvasGroup>().interactable = true;
        }
    }

    public void SubmitReady()
    {
        gm.LocalPlayerReady();
    }

    public void UpdateReady(int num)
    {
        waiting.SetCounter(num);
    }

    public void ShowRoomKey(string key)
    {
        keyCanvas.SetActive(true);
        keyCanvas.SetText(key);
    }

    public void SubmitName()
    {
        // A blank or whitespace-only name is refused; the trimmed name is what gets checked and
        // later sent.
        if (nameField.text.Trim() == string.Empty)
        {
            nameSubtext.text = "Please enter a name";
        }
        else
        {
            gm.LocalSubmitName(nameField.text.Trim());
        }
    }

    public void NameSet()
    {
        waiting.SetText("Waiting for all players to join", true);
        MoveToScreen(waitingCanvas, Transition.fade);
        // CmdInitialized goes out through NameSetPost only after the waiting screen has finished
        // appearing.
        postSubmit = NameSetPost;
    }

    public void NameSetPost()
    {
        gm.LocalSubmitNamePost(nameField.text.Trim());
    }

    public void NameTaken()
    {
        nameSubtext.text = "Someone has already entered\nthis name. Please enter\na different name";
    }

    public void ShowServerStart()
    {
        // Clearing keyInFront makes the next PostClose hide the room key.
        keyInFront = false;
        playerOrder.Setup();
        MoveToScreen(serverStartCanvas, Transition.right);
    }

    public void HostPlayerOrder()
    {
        waiting.ChangeText("Host is setting player order", false);
    }

    public void ServerStartGame()
    {
        roomText.enabled = false;
        playerOrder.SetPlayerOrder();
    }

    public void RoleReveal(bool isSpy)
    {
        this.isSpy = isSpy;
        keyInFront = false;
        MoveToScreen(preRoleRevealCanvas, Transition.right);
    }

    public void RoleRevealReveal()
    {
        if (isSpy)
        {
            // The array is sized numSpy - 1 because the local player is one of the spies. With 3
            // spies it holds the other 2 names, in players order.
            string[] other = new string[gm.numSpy - 1];
            int count = 0;
            foreach (PlayerController p in gm.players)
            {
                if (p.role == PlayerController.Role.spy && p != gm.localPlayer)
                {
                    other[count] = p.playerName;
                    count++;
                }
            }
            roleReveal.SetupSpy(other);
        }
        else
        {
            roleReveal.SetupPolice(gm.numSpy);
        }
        MoveToScreen(roleRevealCanvas, Transition.right);
    }

    public void RoleRevealReady()
    {
        waiting.SetText("Waiting for all players to be ready", true);
        MoveToScreen(waitingCanvas, Transition.fade);
        postSubmit = SubmitReady;
    }

    public void RoundScreen()
    {
        roundScreen.SetText(gm.currentMission);
        MoveToScreen(roundScreenCanvas, Transition.right);
    }

    public void PostRoundScreen()
    {
        // Only the leader gets the selection screen, with toggles sized to the current mission's
        // team. Everyone else waits with the leader's name shown.
        if (gm.players[gm.currentLeader] == gm.localPlayer)
        {
            teamSelectCanvas.GetComponent<TeamSelectController>().SetUpToggles(gm.missionCounts[gm.currentMission]);
            MoveToScreen(teamSelectCanvas, Transition.right);
            summaryInFront = true;
        }
        else
        {
            string name = gm.players[gm.currentLeader].playerName;
            waiting.SetText(name + " is nominating " + gm.missionCounts[gm.currentMission] + " people for the task force", false);
            MoveToScreen(waitingCanvas, Transition.right);
            summaryInFront = true;
        }
    }

    public void TeamSelect()
    {
        // Unlike PostRoundScreen, non-leaders only have their waiting text changed in place; no
        // transition is started.
        if (gm.players[gm.currentLeader] == gm.localPlayer)
        {
            teamSelectCanvas.GetComponent<TeamSelectController>().SetUpToggles(gm.missionCounts[gm.currentMission]);
            MoveToScreen(teamSelectCanvas, Transition.right);
            summaryInFront = true;
        }
        else
        {
            string name = gm.players[gm.currentLeader].playerName;
            waiting.ChangeText(name + " is nominating " + gm.missionCounts[gm.currentMission] + " people for the task force", false);
            summaryInFront = true;
        }
    }

    public void SubmitTeamSelection(int[] selections)
    {
        gm.LocalSubmitTeamSelection(selections);
    }

    public void StartTeamVote(int[] selections)
    {
        teamVote.SetSubtext(gm.players[gm.currentLeader].playerName, selections);
        MoveToScreen(teamVoteCanvas, Transition.right);
        summaryInFront = true;
    }

    public void SubmitTeamVote(bool vote)
    {
        // The vote is stored for PostSubmitTeamVote, which sends it after the waiting screen is in
        // place.
        this.vote = vote;
        waiting.SetText("Waiting for all players to vote", true);
        MoveToScreen(waitingCanvas, Transition.right);
        postSubmit = PostSubmitTeamVote;
        summaryInFront = true;
    }

    public void PostSubmitTeamVote()
    {
        gm.LocalSubmitTeamVote(vote);
    }

    public void TeamVoteResults(bool passed, bool[] results)
    {
        teamVoteResults.Setup(passed, results);
        MoveToScreen(teamVoteResultsCanvas, Transition.fade);
        summaryInFront = true;
    }

    public void TeamVoteResultsReady()
    {
        teamVoteResults.DisableSubmitButton();
        waiting.SetText("Waiting for all players to be ready", true);
        MoveToScreen(waitingCanvas, Transition.fade);
        postSubmit = SubmitReady;
        summaryInFront = true;
    }

    public void MissionVote()
    {
        missionVote.Setup();
        MoveToScreen(missionVoteCanvas, Transition.right);
        summaryInFront = false;
    }

    public void NotOnMission()
    {
        waiting.ChangeText("Waiting for all players on the task to finish", false);
    }

    public void SubmitMissionVote(bool vote)
    {
        // A non-spy choosing fail gets the CannotFail message and nothing is sent, so only spies
        // can submit a failing vote.
        if (!vote && !isSpy)
        {
            missionVote.CannotFail();
        }
        else
        {
            this.vote = vote;
            waiting.SetText("Waiting for all players on the task to finish", false);
            MoveToScreen(waitingCanvas, Transition.right);
            summaryInFront = true;
            postSubmit = PostSubmitMissionVote;
        }
    }

    public void PostSubmitMissionVote()
    {
        gm.LocalSubmitMissionVote(vote);
    }

    public void MissionResults(bool passed, int failCount, bool gameEnd)
    {
        // gameResult is recorded only for the mission that ends the game; GameEnd later passes it
        // as spyLost.
        if (gameEnd)
        {
            gameResult = passed;
        }
        missionResults.Setup(passed, failCount, gameEnd);
        MoveToScreen(missionResultsCanvas, Transition.right);
        summaryInFront = false;
    }

    public void MissionResultsReady()
    {
        waiting.SetText("Waiting for all players to be ready", true);
        MoveToScreen(waitingCanvas, Transition.right);
        postSubmit = SubmitReady;
    }

    public void GameEnd()
    {
        gameEnd.Setup(gameResult);
        MoveToScreen(gameEndCanvas, Transition.right);
        summaryInFront = true;
        // The host's end controls come with CmdGameEnd, which also sets replay as the next step.
        if (gm.localPlayer.isServer)
            gm.localPlayer.CmdGameEnd();
    }

    public void ClientGameEnd()
    {
        // Clients only hide the results screen; HostGameEnd also shows the server end canvas.
        missionResultsCanvas.SetActive(false);
    }

    public void HostGameEnd()
    {
        missionResultsCanvas.SetActive(false);
        serverEndCanvas.SetActive(true);
    }

    public void ServerReplay()
    {
        // Replay sends everyone back to waiting, and readiness is sent only once that screen has
        // appeared.
        waiting.SetText("Waiting for all players to be ready", true);
        MoveToScreen(waitingCanvas, Transition.fade);
        summaryInFront = false;
        postSubmit = SubmitReady;
    }

    public void ServerQuit()
    {
        gm.ServerQuit();
    }

    public void Disconnect()
    {
        gm.LocalDisconnect();
    }
}
