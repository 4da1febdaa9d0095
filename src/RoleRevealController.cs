/*
 * Fills the role screen's two texts: mafia see the other mafia's names, joined by
 * GameManager.JoinNames; police see only how many mafia play.
 */
using UnityEngine;
using TMPro;

public class RoleRevealController : MonoBehaviour
{
    public TextMeshProUGUI role;
    public TextMeshProUGUI subtext;

    public void SetupSpy(string[] otherSpies)
    {
        role.text = "MAFIA";
        subtext.text = "The other mafia: " + GameManager.JoinNames(otherSpies);
    }

    public void SetupPolice(int numSpy)
    {
        role.text = "POLICE";
        subtext.text = "There are " + numSpy + " mafia among you";
    }
}
