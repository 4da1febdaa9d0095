using System.Collections.Generic;
using UnityEngine;
using TMPro;

/// <summary>
/// The host's start screen: one seat a player, in the order they named themselves, which the host
/// can change before the game starts.
/// </summary>
public class PlayerOrderController : MonoBehaviour
{
    public List<TextMeshProUGUI> seats;

    private List<PlayerController> order = new List<PlayerController>();

    public void Setup()
    {
        order.Clear();
        foreach (GameObject p in GameObject.FindGameObjectsWithTag("Player"))
        {
            order.Add(p.GetComponent<PlayerController>());
        }
        order.Sort((p1, p2) => p1.tempID.CompareTo(p2.tempID));
        ShowSeats();
    }

    /// <summary>
    /// Each seat's button moves its player up one seat.
    /// </summary>
    public void MoveUp(int seat)
    {
        if (seat > 0 && seat < order.Count)
        {
            PlayerController p = order[seat];
            order[seat] = order[seat - 1];
            order[seat - 1] = p;
            ShowSeats();
        }
    }

    private void ShowSeats()
    {
        for (int i = 0; i < seats.Count; i++)
        {
            seats[i].gameObject.SetActive(i < order.Count);
            if (i < order.Count)
                seats[i].text = (i + 1) + ". " + order[i].playerName;
        }
    }

    /// <summary>
    /// Each player's seat becomes its id.
    /// </summary>
    public void SetPlayerOrder()
    {
        for (int i = 0; i < order.Count; i++)
        {
            order[i].CmdSetPlayerID(i);
        }
    }
}
