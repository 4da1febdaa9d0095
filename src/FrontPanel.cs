/*
 * Relays front-panel animation callbacks to either a MenuManager or a GameInterfaceController,
 * whichever setter ran last.
 */
using UnityEngine;

public class FrontPanel : MonoBehaviour {

	public MenuManager menu;
	public GameInterfaceController gui;

	/// <summary>
	/// Starts true, so callbacks go to the menu field until SetGUI is called.
	/// </summary>
	private bool onMenu = true;

	public FrontPanel() {

	}

	public void SetMenu(MenuManager m) {
		menu = m;
		onMenu = true;

	}

	public void SetGUI(GameInterfaceController g) {
		gui = g;
		onMenu = false;
	}

	public void SetActive(bool active) {
		gameObject.SetActive (active);
	}

	public void PostOpen() {

		if (onMenu) {
			menu.PostFrontScreenAnimation ();
		} else {
			gui.PostFrontScreenAnimation ();
		}

	}

	public void PostClose() {

		if (onMenu) {
			menu.PostClose ();
		} else {
			gui.PostClose ();
		}
	}

	/// <summary>
	/// Reaches only the menu; in GUI mode the call does nothing.
	/// </summary>
	public void PostStay() {
			
		if (onMenu) {
			menu.PostStay ();
		}
	}

	/// <summary>
	/// Reaches only the GUI; in menu mode the call does nothing.
	/// </summary>
	public void PostStartFade() {

		if (!onMenu) {
			gui.PostStartFade ();
		}
	}

	public void MoveNewScreenToFront() {
		if (!onMenu) {
			gui.ShowNewScreen ();
		}
	}


}
