/*
 * Fills the end screen with the winning side's heading and colour, plus a message built from every
 * spy's name.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class GameEndController : MonoBehaviour
{
    public TextMeshProUGUI header;
    public TextMeshProUGUI subtext;
    public Color goodColor;
    public Color spyColor;
    [TextArea]
    public string spyWin;
    [TextArea]
    public string spyLose;

    public void Setup(bool spyLost)
    {
        List<PlayerController> liarplayers = new List<PlayerController>();
        foreach (PlayerController p in GameManager.instance.players)
        {
            if (p.role == PlayerController.Role.spy)
                liarplayers.Add(p);
        }
        // Joins the names as "A, B and C". Two spies give "A and B", and a single spy gives just
        // the name.
        string names = liarplayers[0].playerName;
        for (int i = 1; i < liarplayers.Count; i++)
        {
            if (i == liarplayers.Count - 1)
                names += " and ";
            else
                names += ", ";
            names += liarplayers[i].playerName;
        }
        // spyLost is true when the mission that ended the game passed, so a pass shows the police
        // as winners.
        if (spyLost)
        {
            header.text = "POLICE WINS";
            header.color = goodColor;
            // spyLose and spyWin are format strings whose {0} receives the joined names.
            subtext.text = string.Format(spyLose, names);
        }
        else
        {
            header.text = "MAFIA WINS";
            header.color = spyColor;
            subtext.text = string.Format(spyWin, names);
        }
    }
}
