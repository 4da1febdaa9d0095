/*
 * Fills in the mission results card: the mission title as header, SUCCESS or FAILED, matching
 * panel colors and a fail explanation. It remembers whether the game ended so that
 * OnAnimationComplete can hand off to the game-end screen; the next button is hidden in that case.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class MissionResultsController : MonoBehaviour
{
    public Image revealPanel;
    public Color goodColor;
    public Color spyColor;

    public TextMeshProUGUI header;
    public TextMeshProUGUI result;
    public TextMeshProUGUI subtext;
    public TextMeshProUGUI nextText;
    public GameObject nextButton;
    bool end;

    public void Setup(bool passed, int failCount, bool gameEnd)
    {
        nextButton.SetActive(!gameEnd);
        end = gameEnd;
        header.text = GameManager.instance.gui.missionTitles[GameManager.instance.currentMission].ToLower() + "\nresults";
        if(passed)
        {
            result.text = "SUCCESS";
            revealPanel.color = goodColor;
            // The next text takes the opposite color from the reveal panel so it stands out
            // against it.
            nextText.color = spyColor; 
            subtext.enabled = false;
        }
        else
        {
            result.text = "FAILED";
            revealPanel.color = spyColor;
            nextText.color = goodColor;
            // On a failed mission, a failCount of 0 means no task force was chosen; 1 uses
            // singular wording and higher counts plural, e.g. 3 gives "(3 people sabotaged)".
            if(failCount == 0)
            {
                subtext.text = "(failed to select a task force)";
            }
            else if (failCount == 1)
            {
                subtext.text = "(1 person sabotaged)";
            }
            else
            {
                subtext.text = "(" + failCount + " people sabotaged)";
            }
            subtext.enabled = true;
        }
    }

    public void OnAnimationComplete()
    {
        if (end)
        {
            GameManager.instance.gui.GameEnd();
        }
    }
}
