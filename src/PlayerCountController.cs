using UnityEngine;
using TMPro;

/// <summary>
/// The player count on the host's settings screen, from 5 to 10.
/// </summary>
public class PlayerCountController : MonoBehaviour
{
    public int playersCount = 5;
    public TextMeshProUGUI countText;

    void Start()
    {
        countText.text = playersCount.ToString();
    }

    /// <summary>
    /// The plus and minus buttons step the count by 1 or -1.
    /// </summary>
    public void ChangeCount(int step)
    {
        if (playersCount + step >= 5 && playersCount + step <= 10)
        {
            playersCount += step;
        }
        countText.text = playersCount.ToString();
    }
}
