using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// The leader's screen: one toggle a player, in the order of GameManager.players, so a toggle's
/// index is the player's index in the team selection.
/// </summary>
public class TeamSelectController : MonoBehaviour
{
    public List<Toggle> toggles;
    public List<TextMeshProUGUI> names;
    public TextMeshProUGUI subtext;

    private int count;

    public void SetUpToggles(int count)
    {
        this.count = count;
        List<PlayerController> players = GameManager.instance.players;
        for (int i = 0; i < toggles.Count; i++)
        {
            toggles[i].isOn = false;
            toggles[i].gameObject.SetActive(i < players.Count);
            names[i].gameObject.SetActive(i < players.Count);
            if (i < players.Count)
                names[i].text = players[i].playerName;
        }
        subtext.text = "Pick " + count + " people for the task force";
    }

    /// <summary>
    /// Sends the team only when exactly the task's number of players is picked.
    /// </summary>
    public void Submit()
    {
        List<int> selections = new List<int>();
        for (int i = 0; i < toggles.Count; i++)
        {
            if (toggles[i].isOn && toggles[i].gameObject.activeSelf)
                selections.Add(i);
        }
        if (selections.Count == count)
        {
            GameManager.instance.gui.SubmitTeamSelection(selections.ToArray());
        }
    }
}
