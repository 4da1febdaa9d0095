/*
 * Drives a mission summary popup whose text comes from the GameManager singleton, indexed by
 * missionIndex. Start caches the Animator and GameManager and hides the popup, so SetMissionText
 * depends on Start having run first. Next and Prev change the index, lock both buttons and start a
 * hide animation. OnMissionChange then refreshes the text and plays the show animation that
 * matches the direction stored in changeUp. SetMissionText unlocks the buttons again and dims
 * whichever one sits at the end of the range.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SummaryController : MonoBehaviour
{
    public GameObject popup;

    public TextMeshProUGUI header;
    public TextMeshProUGUI subtext;

    public TextMeshProUGUI result;
    public TextMeshProUGUI people;

    public Button next;
    public Button prev;

    public int missionIndex;

    public Color passColor;
    public Color failColor;
    public Color neutralColor;

    private Animator anim;
    private GameManager gm;
    /// <summary>
    /// Set by NextMission (true) or PrevMission (false) and read by OnMissionChange to pick ShowUp
    /// or ShowDown.
    /// </summary>
    private bool changeUp;
    // Start is called before the first frame update
    void Start()
    {
        anim = GetComponent<Animator>();
        gm = GameManager.instance;

        popup.SetActive(false);
    }

    public void SetActive(bool active)
    {
        gameObject.SetActive(active);
    }

    public void Show()
    {
        // Fetches the Animator again so Show also works if it is called before Start.
        anim = GetComponent<Animator>();
        transform.SetAsLastSibling();
        anim.SetTrigger("Show");
    }

    public void OpenPopup()
    {
        popup.SetActive(true);
        SetMissionText();
        anim.SetTrigger("Open");
    }

    public void ClosePopup()
    {
        anim.SetTrigger("Close");
    }

    public void PostClosePopup()
    {
        popup.SetActive(false);
    }

    public void NextMission()
    {
        changeUp = true;
        missionIndex++;
        // The index is not bounds-checked here; the range depends on SetMissionText disabling the
        // button at each end.
        next.interactable = false;
        prev.interactable = false;
        anim.SetTrigger("HideUp");
    }

    public void PrevMission()
    {
        changeUp = false;
        missionIndex--;
        next.interactable = false;
        prev.interactable = false;
        anim.SetTrigger("HideDown");
    }

    public void OnMissionChange()
    {
        SetMissionText();
        if(changeUp)
        {
            anim.SetTrigger("ShowUp");
        }
        else
        {
            anim.SetTrigger("ShowDown");
        }
    }

    public void ChangeMission(int index)
    {
        missionIndex = index;
        SetMissionText();
    }

    public void SetMissionText()
    {
        header.text = gm.gui.missionTitles[missionIndex];
        subtext.text = "(" + gm.gui.missionNames[missionIndex] + ")";

        // Only missions below gm.currentMission have a result; with currentMission 2, missions 0
        // and 1 show success or failed, and mission 2 shows "incomplete" with its head count.
        if(missionIndex < gm.currentMission)
        {
            result.text = gm.missionResults[missionIndex]?"success":"failed";
            result.color = gm.missionResults[missionIndex] ? passColor : failColor;
            people.text = gm.teamStrings[missionIndex];
        }
        else
        {
            result.text = "incomplete";
            result.color = neutralColor;
            people.text = gm.missionCounts[missionIndex] + " people";
        }

        next.interactable = true;
        prev.interactable = true;
        next.GetComponent<CanvasGroup>().alpha = 1;
        prev.GetComponent<CanvasGroup>().alpha = 1;
        // Both buttons are reset above, and then only the boundary one is disabled and dimmed to
        // half alpha: prev at index 0, next at missionCounts.Length - 1.
        if (missionIndex == 0)
        {
            prev.interactable = false;
            prev.GetComponent<CanvasGroup>().alpha = 0.5f;
        }
        else if(missionIndex == gm.missionCounts.Length - 1)
        {
            next.interactable = false;
            next.GetComponent<CanvasGroup>().alpha = 0.5f;
        }
        
    }
}
