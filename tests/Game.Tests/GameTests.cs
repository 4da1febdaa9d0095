/*
 * Drives a room of five through Play's scripted lines and checks the screen names, texts and
 * GameManager state left by each step, from naming to the game's end and replay. Every test starts
 * with a fresh boot through Play.Host or Play.FirstRound. The assertions show that FirstRound's
 * seed of 0 makes Dan and Eve the spies, with Ann hosting in seat 0. Seat numbers passed to
 * Nominate, Approve and Mission index gm.players, and Play.Device maps each seat back to the
 * device that plays it.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>A hosted room of five, from the names to the game's end.</summary>
public class GameTests
{
    static GameManager gm => Play.gm;
    static GameInterfaceController gui => Play.gui;
    static TeamSelectController teamSelect => gui.teamSelectCanvas.GetComponent<TeamSelectController>();

    /// <summary>
    /// Spy names come out in seat order, so the array comparisons below also check who sits in
    /// which seat.
    /// </summary>
    static string[] Spies => gm.players.Where(p => p.role == PlayerController.Role.spy).Select(p => p.playerName).ToArray();

    [Fact]
    public void EmptyAndTakenNamesAreRefused()
    {
        // Submitting with the field still empty keeps the host on the name screen with a prompt.
        // Device 2 then claims Bob before the host types it, so the host's second try is refused
        // as a duplicate.
        Play.Host(5);
        Play.Lines("gui.SubmitName");
        Assert.Equal("Please enter a name", gui.nameSubtext.text);
        Play.Lines("Player2.CmdInitialized Bob", "gui.nameField.text = Bob", "gui.SubmitName");
        Assert.Equal("Someone has already entered\nthis name. Please enter\na different name", gui.nameSubtext.text);
        Assert.Equal("nameInputCanvas", Play.Screen);
        Play.Lines("gui.nameField.text = Ann", "gui.SubmitName");
        Assert.Equal("waitingCanvas", Play.Screen);
        // Device 1 is the host; with Ann and Bob named, the counter reads 2 of the room's 5.
        Assert.Equal("Ann", Example.Player(1).playerName);
        Assert.Equal("2/5", gui.waiting.counter.text);
    }

    [Fact]
    public void HostSetsTheSeatsAndTheGameStartsOnceIdsAreSet()
    {
        Play.Host(5);
        Play.NameAll("Ann", "Bob", "Cat", "Dan", "Eve");
        Assert.Equal("serverStartCanvas", Play.Screen);
        // MoveUp 1 puts Bob above Ann, so Bob takes seat 0; the sixth seat label stays hidden in a
        // room of five.
        Play.Lines("gui.playerOrder.MoveUp 1");
        Assert.Equal("1. Bob", gui.playerOrder.seats[0].text);
        Assert.False(gui.playerOrder.seats[5].gameObject.activeSelf);
        Play.Start();
        // Ids follow the new seats: device 1 (Ann) gets id 1 and device 2 (Bob) gets id 0, while
        // the rest keep their order.
        Assert.Equal(new[] { 1, 0, 2, 3, 4 }, Enumerable.Range(1, 5).Select(n => Example.Player(n).id));
        Assert.Equal("preRoleRevealCanvas", Play.Screen);
        Assert.Equal("Bob", gm.players[0].playerName);
    }

    [Fact]
    public void SpiesSeeEachOtherAndPoliceSeeHowManySpies()
    {
        Play.Host(5);
        Play.NameAll("Ann", "Bob", "Cat", "Dan", "Eve");
        // Seed 1 makes Ann and Bob the spies, so the host sees the mafia role and the one other
        // spy by name.
        Random.InitState(1);
        Play.Start();
        Assert.Equal(new[] { "Ann", "Bob" }, Spies);
        Play.Lines("gui.RoleRevealReveal");
        Assert.Equal("MAFIA", gui.roleReveal.role.text);
        Assert.Equal("The other mafia: Bob", gui.roleReveal.subtext.text);

        // FirstRound reboots with seed 0, which gives Dan and Eve the spy role; Ann is then police
        // and is told only how many spies there are.
        Play.FirstRound(0);
        Assert.Equal(new[] { "Dan", "Eve" }, Spies);
        Assert.Equal("POLICE", gui.roleReveal.role.text);
        Assert.Equal("There are 2 mafia among you", gui.roleReveal.subtext.text);
    }

    [Fact]
    public void LeaderNominatesWhileTheOthersWait()
    {
        // Leader seat 1 is Bob on device 2, so the host only sees who is nominating and how many.
        // Nominate sends Bob's pick as device 2's command.
        Play.FirstRound(1);
        Assert.Equal("roundScreenCanvas", Play.Screen);
        Assert.Equal("TASK ONE", gui.roundScreen.title.text);
        Play.Lines("gui.PostRoundScreen");
        Assert.Equal("Bob is nominating 2 people for the task force", gui.waiting.text.text);
        Play.Nominate(1, 2);
        Assert.Equal("teamVoteCanvas", Play.Screen);
        Assert.Equal("Bob nominated Bob and Cat", gui.teamVote.subtext.text);
    }

    [Fact]
    public void TeamOfTheWrongSizeIsNotSent()
    {
        // The first task takes two people in a room of five. One ticked toggle is refused, three
        // are refused, and only the pair of seats 0 and 3 is sent.
        Play.FirstRound(0);
        Play.Lines("gui.PostRoundScreen");
        Assert.Equal("teamSelectCanvas", Play.Screen);
        Assert.Equal("Eve", teamSelect.names[4].text);
        Play.Lines("teamSelect.toggles[0].isOn = true", "teamSelect.Submit");
        Assert.Equal("teamSelectCanvas", Play.Screen);
        Play.Lines("teamSelect.toggles[3].isOn = true", "teamSelect.toggles[4].isOn = true", "teamSelect.Submit");
        Assert.Equal("teamSelectCanvas", Play.Screen);
        Play.Lines("teamSelect.toggles[4].isOn = false", "teamSelect.Submit");
        Assert.Equal("teamVoteCanvas", Play.Screen);
        Assert.Equal(new[] { 0, 3 }, gm.team);
    }

    [Fact]
    public void StrictMajorityOfRejectionsRejectsTheTeam()
    {
        // Three rejections out of five reject the team, while two rejections against three
        // approvals let it pass. After the rejection, the nomination moves from seat 0 to Bob in
        // seat 1.
        Play.FirstRound(0);
        Play.Lines("gui.PostRoundScreen");
        Play.Nominate(0, 1);
        Play.Vote(false, false, false, true, true);
        Assert.Equal("teamVoteResultsCanvas", Play.Screen);
        Assert.Equal("TEAM REJECTED", gui.teamVoteResults.header.text);
        Assert.Equal("Bob: reject", gui.teamVoteResults.votes[1].text);
        Play.Ready("gui.TeamVoteResultsReady");
        Assert.Equal("Bob is nominating 2 people for the task force", gui.waiting.text.text);
        Play.Nominate(0, 1);
        Play.Vote(false, false, true, true, true);
        Assert.Equal("TEAM APPROVED", gui.teamVoteResults.header.text);
        Play.Ready("gui.TeamVoteResultsReady");
        Assert.Equal("missionVoteCanvas", Play.Screen);
    }

    [Fact]
    public void FullRoundOfRejectedTeamsFailsTheTask()
    {
        // Five rejected teams in a row end the first task as failed, with no task force chosen.
        Play.FirstRound(0);
        Play.Lines("gui.PostRoundScreen");
        for (int i = 0; i < 5; i++)
        {
            Play.Nominate(0, 1);
            Play.Vote(false, false, false, false, false);
            Play.Ready("gui.TeamVoteResultsReady");
        }
        Assert.Equal("missionResultsCanvas", Play.Screen);
        Assert.Equal("FAILED", gui.missionResults.result.text);
        Assert.Equal("(failed to select a task force)", gui.missionResults.subtext.text);
    }

    [Fact]
    public void OnlyTheTeamVotesAndOneSabotageFailsTheTask()
    {
        // The team of Bob and Cat leaves the host off the task, so the host waits. Dan and Eve
        // only send ready. The results appear only once Cat, the last member, votes, and that
        // single false vote fails the task.
        Play.FirstRound(1);
        Play.Approve(1, 2);
        Assert.Equal("Waiting for all players on the task to finish", gui.waiting.text.text);
        Play.Lines("Player2.CmdMissionVote true", "Player4.CmdPlayerReady", "Player5.CmdPlayerReady");
        Assert.Equal("waitingCanvas", Play.Screen);
        Play.Lines("Player3.CmdMissionVote false");
        Assert.Equal("FAILED", gui.missionResults.result.text);
        Assert.Equal("(1 person sabotaged)", gui.missionResults.subtext.text);
    }

    [Fact]
    public void PoliceCannotSabotageAndThreeFailedTasksLetTheMafiaWin()
    {
        // The team is Ann and Dan. The host is police, so its false vote is refused and a notice
        // shows; Task(1) then has Dan, the first member other than the host, sabotage.
        Play.FirstRound(0);
        Play.Approve(0, 3);
        Play.Lines("gui.SubmitMissionVote false");
        Assert.Equal("missionVoteCanvas", Play.Screen);
        Assert.True(gui.missionVote.cannotFailTask.activeSelf);
        Play.Task(1);
        Play.Ready("gui.MissionResultsReady");
        // The team is Cat, Dan and Eve with two sabotages. Task walks the seats in order, so Cat
        // and Dan send false and Eve sends true.
        Play.Mission(2, 2, 3, 4);
        Assert.Equal("(2 people sabotaged)", gui.missionResults.subtext.text);
        Play.Ready("gui.MissionResultsReady");
        // A third failed task, with Dan sabotaging alone, ends the game for the mafia.
        Play.Mission(1, 3, 4);
        Assert.Equal("gameEndCanvas", Play.Screen);
        Assert.Equal("MAFIA WINS", gui.gameEnd.header.text);
        Assert.Equal("Dan and Eve got away with it", gui.gameEnd.subtext.text);
    }

    [Fact]
    public void ThreeSuccessesEndTheGameAndTheHostReplays()
    {
        // Teams of 2, 3 and 2 succeed with no sabotage. The third success ends the game and shows
        // the host's end panel.
        Play.FirstRound(0);
        Play.Mission(0, 0, 1);
        Play.Ready("gui.MissionResultsReady");
        Play.Mission(0, 0, 1, 2);
        Play.Ready("gui.MissionResultsReady");
        Play.Mission(0, 0, 1);
        Assert.Equal("gameEndCanvas", Play.Screen);
        Assert.Equal("POLICE WINS", gui.gameEnd.header.text);
        Assert.Equal("The police caught Dan and Eve", gui.gameEnd.subtext.text);
        Assert.True(gui.serverEndCanvas.gameObject.activeSelf);
        // Replay returns to the role reveal, with the task count reset and two spies dealt again.
        Play.Ready("gui.ServerReplay");
        Assert.Equal("preRoleRevealCanvas", Play.Screen);
        Assert.Equal(0, gm.currentMission);
        Assert.Equal(2, Spies.Length);
    }

    [Fact]
    public void SummaryShowsDoneTasksAndHeadCountsOfTheRest()
    {
        // After one successful task, the summary opens on task one; prev is disabled and drawn at
        // half alpha because this is the first task.
        Play.FirstRound(0);
        Play.Mission(0, 0, 1);
        SummaryController summary = gui.summary;
        Play.Lines("gui.summary.OpenPopup");
        Assert.Equal("success", summary.result.text);
        Assert.Equal("Ann and Bob", summary.people.text);
        Assert.False(summary.prev.interactable);
        Assert.Equal(0.5f, summary.prev.GetComponent<CanvasGroup>().alpha);
        // Task two has not been played, so only its head count of 3 shows. ChangeMission 4 then
        // jumps to the last task, which disables next.
        Play.Lines("gui.summary.NextMission");
        Assert.Equal("TASK TWO", summary.header.text);
        Assert.Equal("incomplete", summary.result.text);
        Assert.Equal("3 people", summary.people.text);
        Assert.True(summary.prev.interactable);
        Play.Lines("gui.summary.ChangeMission 4");
        Assert.False(summary.next.interactable);
        Play.Lines("gui.summary.ClosePopup");
        Assert.False(summary.popup.activeSelf);
    }

    [Fact]
    public void HostsQuitEndsTheGameAndTheLastLeaverBringsTheMenuBack()
    {
        // After the host quits and one player leaves, the device is still in the game and
        // discovery stays off. Once the last of the others leaves, the disconnect screen shows.
        Play.FirstRound(0);
        Play.Lines("gui.ServerQuit", "leave 2");
        Assert.True(Example.inGame);
        Assert.False(CustomNetworkDiscovery.instance.running);
        Play.Lines("leave 3", "leave 4", "leave 5");
        Assert.Equal("disconnectCanvas", Play.Screen);
    }

    [Fact]
    public void JoiningFadesTheMusicAndTheHostsQuitBringsTheMenuBack()
    {
        // The menu music plays from GameManager's AudioSource. Joining room 000 through the cheat
        // and waiting 2.5 seconds stops it and puts its volume back to 1. The host's quit then
        // starts it again.
        Play.Boot();
        AudioSource music = gm.GetComponent<AudioSource>();
        Assert.True(music.isPlaying);
        Play.Lines("menu.BackToMenu", "menu.StartClientCheat");
        Play.Broadcast("NetworkManager:localhost:7777:1.0:000");
        Play.Lines("wait 2.5");
        Assert.False(music.isPlaying);
        Assert.Equal(1f, music.volume);
        Play.Lines("Player1.RpcQuitGame");
        Assert.Equal("disconnectCanvas", Play.Screen);
        Assert.True(music.isPlaying);
    }
}
