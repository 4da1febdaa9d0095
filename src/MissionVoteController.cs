/*
 * Sets up the mission vote: the header is the current mission title with spaces turned into line
 * breaks, and two buttons get their complete and sabotage roles swapped at random on each Setup.
 * Each button routes to VotePass or VoteFail, which submit the choice through the game GUI.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class MissionVoteController : MonoBehaviour
{
    public Image topPanel;
    public Image bottomPanel;

    public TextMeshProUGUI topText;
    public TextMeshProUGUI bottomText;

    public Color goodColor;
    public Color spyColor;

    public string goodText = "COMPLETE";
    public string spyText = "SABOTAGE";

    public TextMeshProUGUI taskHeader;

    public Button topButton;
    public Button bottomButton;

    public GameObject cannotFailTask;

    public void Setup()
    {
        taskHeader.text = GameManager.instance.gui.missionTitles[GameManager.instance.currentMission].Replace(' ','\n');

        // The cannot-fail notice is hidden at every setup and shown only by CannotFail.
        cannotFailTask.SetActive(false);
        // Integer Random.Range excludes its max, so this is an even 0-or-1 choice that only
        // changes which button is where.
        if(Random.Range(0,2) == 0)
        {
            topPanel.color = goodColor;
            bottomPanel.color = spyColor;
            topText.text = goodText;
            bottomText.text = spyText;
            // Clearing the listeners first stops repeated Setup calls from stacking handlers,
            // which would submit more than one vote per click.
            topButton.onClick.RemoveAllListeners();
            bottomButton.onClick.RemoveAllListeners();
            topButton.onClick.AddListener(VotePass);
            bottomButton.onClick.AddListener(VoteFail);
        }
        else
        {
            topPanel.color = spyColor;
            bottomPanel.color = goodColor;
            topText.text = spyText;
            bottomText.text = goodText;
            topButton.onClick.RemoveAllListeners();
            bottomButton.onClick.RemoveAllListeners();
            topButton.onClick.AddListener(VoteFail);
            bottomButton.onClick.AddListener(VotePass);
        }
    }

    public void VotePass()
    {
        GameManager.instance.gui.SubmitMissionVote(true);
    }

    public void VoteFail()
    {
        GameManager.instance.gui.SubmitMissionVote(false);
    }

    public void CannotFail()
    {
        cannotFailTask.SetActive(true);
    }
}
