/*
 * Writes who the leader nominated: each selection indexes GameManager.players, gives that player's
 * name, and the names are joined by GameManager.JoinNames.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class TeamVoteController : MonoBehaviour
{
    public TextMeshProUGUI subtext;

    public void SetSubtext(string leaderName, int[] selections)
    {
        List<string> names = new List<string>();
        foreach (int i in selections)
        {
            names.Add(GameManager.instance.players[i].playerName);
        }
        subtext.text = leaderName + " nominated " + GameManager.JoinNames(names.ToArray());
    }
}
