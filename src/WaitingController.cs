using UnityEngine;
using TMPro;

/// <summary>
/// The waiting screen: what the player waits for, and how many players are ready.
/// </summary>
public class WaitingController : MonoBehaviour
{
    public TextMeshProUGUI text;
    public TextMeshProUGUI counter;

    /// <summary>
    /// Sets the text of the waiting screen before it opens.
    /// </summary>
    public void SetText(string text, bool showCounter)
    {
        this.text.text = text;
        counter.gameObject.SetActive(showCounter);
    }

    /// <summary>
    /// Changes the text of the waiting screen already shown.
    /// </summary>
    public void ChangeText(string text, bool showCounter)
    {
        SetText(text, showCounter);
    }

    public void SetCounter(int num)
    {
        counter.text = num + "/" + GameManager.instance.numPlayers;
    }
}
