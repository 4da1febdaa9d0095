/*
 * Shows a mission's title and name, taken at the given index from the game interface's
 * missionTitles and missionNames.
 */
using UnityEngine;
using TMPro;

public class RoundScreenController : MonoBehaviour
{
    public TextMeshProUGUI title;
    public TextMeshProUGUI missionName;

    public void SetText(int mission)
    {
        title.text = GameManager.instance.gui.missionTitles[mission];
        missionName.text = GameManager.instance.gui.missionNames[mission];
    }
}
