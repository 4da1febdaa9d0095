/*
 * Collects a join key one digit per label; when the last label is filled, it joins the trimmed
 * label texts, stores the result in CustomNetworkManager.roomKey and asks the menu to start a
 * client with it.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class JoinKeyGUI : MonoBehaviour
{
    public List<TextMeshProUGUI> digits;
    public MenuManager menu;

    public int index;

    public void ClearDigits()
    {
        foreach(TextMeshProUGUI digit in digits)
        {
            digit.text = "-";
        }

        index = 0;
    }

    public void SetDigit(int digit)
    {
        digits[index].text = digit.ToString();
        index++;
        if(index == digits.Count)
        {
            string key = string.Empty;
            foreach (TextMeshProUGUI text in digits)
            {
                key += text.text.Trim();
            }
            CustomNetworkManager.roomKey = key;
            menu.StartClient(key);
        }
    }
}
