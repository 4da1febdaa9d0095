/*
 * Wraps a screen's Animator and CanvasGroup, firing open and close phase triggers while toggling
 * interactivity, so input is blocked from PreOpen until PostOpen and again after PreClose.
 */
using UnityEngine;



public class UIScreen : MonoBehaviour
{
    private Animator anim;
    private CanvasGroup canvasGroup;
    public Color color;

    public void CheckComponents()
    {
        // Only anim is tested, so canvasGroup is fetched on the same first call.
        if (anim == null)
        {
            anim = GetComponent<Animator>();
            canvasGroup = GetComponent<CanvasGroup>();
        }
    }

    public void PreOpen()
    {
        CheckComponents();
        anim.SetTrigger("PreOpen");
        canvasGroup.interactable = false;
    }

    public void PostOpen()
    {
        CheckComponents();
        anim.SetTrigger("PostOpen");
        canvasGroup.interactable = true;
    }

    public void PreClose()
    {
        CheckComponents();
        anim.SetTrigger("PreClose");
        canvasGroup.interactable = false;
    }

    public void PostClose()
    {
        // Interactable is not restored here and stays false from PreClose.
        CheckComponents();
        anim.SetTrigger("PostClose");
    }

    public void SetActive(bool active)
    {
        gameObject.SetActive(active);
    }

    public void SetTrigger(string trigger)
    {
        CheckComponents();
        anim.SetTrigger(trigger);
    }

    public void ShowSummary()
    {
        GameManager.instance.gui.ShowSummary();
    }
}
