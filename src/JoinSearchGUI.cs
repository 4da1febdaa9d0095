/*
 * Shows a join key one character per label; key needs at least digits.Count characters.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class JoinSearchGUI : MonoBehaviour
{
    public List<TextMeshProUGUI> digits;

    public void SetDigits(string key)
    {
        for(int i = 0; i < digits.Count; i++)
        {
            digits[i].text = key[i].ToString();
        }
    }
}
