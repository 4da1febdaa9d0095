/*
 * Sets an assigned TextMeshPro label's text and shows or hides this component's GameObject.
 */
using UnityEngine;
using TMPro;

public class KeyController : MonoBehaviour {
    public TextMeshProUGUI keyText;

    public void SetText(string text) {
        // keyText must be assigned before this is called, or it throws.
        keyText.text = text;
    }

    public void SetActive(bool active) {
        gameObject.SetActive(active);
    }

}
