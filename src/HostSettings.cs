/*
 * Applies the host's chosen player count to GameManager, taking the player count, spy count and
 * per-mission team sizes from parallel tables at one shared index.
 */
using UnityEngine;

public class HostSettings : MonoBehaviour
{
    public PlayerCountController count;


    public int[] playerCounts = new int[] { 5, 6, 7, 8, 9, 10 };

    public int[] spyCounts = new int[] { 2, 2, 3, 3, 3, 4 };

    public int[][] missionCounts = new int[6][];

    // Start is called before the first frame update
    void Start()
    {
        // The rows are filled here in Start, so SetGameSettings has to run after Start. Each row
        // lines up with playerCounts, with five team sizes per row.
        missionCounts[0] = new int[] { 2, 3, 2, 3, 3 };
        missionCounts[1] = new int[] { 2, 3, 4, 3, 4 };
        missionCounts[2] = new int[] { 2, 3, 3, 4, 4 };
        missionCounts[3] = new int[] { 3, 4, 4, 5, 5 };
        missionCounts[4] = new int[] { 3, 4, 4, 5, 5 };
        missionCounts[5] = new int[] { 3, 4, 4, 5, 5 };
    }

    public void SetGameSettings()
    {
        int count = this.count.playersCount;
        int index = 0;
        // A count with no match leaves index 0, the five-player settings. A count of 8 gives index
        // 3: 3 spies and teams of {3,4,4,5,5}.
        for (int i = 0; i < playerCounts.Length; i++)
        {
            if (count == playerCounts[i])
            {
                index = i;
                break;
            }
        }

        GameManager.instance.numPlayers = playerCounts[index];
        GameManager.instance.numSpy = spyCounts[index];
        GameManager.instance.missionCounts = missionCounts[index];
    }
}
