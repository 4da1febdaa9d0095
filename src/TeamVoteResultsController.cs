/*
 * Shows a team vote's outcome: a header for approved or rejected, then one line a voter pairing
 * results[i] with the name of GameManager.players[i], with unused lines hidden. Setup turns the
 * submit button back on each time, and DisableSubmitButton turns it off until the next Setup.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TeamVoteResultsController : MonoBehaviour
{
    public TextMeshProUGUI header;
    public List<TextMeshProUGUI> votes;
    public Button submitButton;

    /// <summary>
    /// results[i] is the vote of GameManager.players[i].
    /// </summary>
    public void Setup(bool passed, bool[] results)
    {
        header.text = passed ? "TEAM APPROVED" : "TEAM REJECTED";
        List<PlayerController> players = GameManager.instance.players;
        for (int i = 0; i < votes.Count; i++)
        {
            votes[i].gameObject.SetActive(i < results.Length);
            if (i < results.Length)
                votes[i].text = players[i].playerName + ": " + (results[i] ? "approve" : "reject");
        }
        submitButton.interactable = true;
    }

    public void DisableSubmitButton()
    {
        submitButton.interactable = false;
    }
}
