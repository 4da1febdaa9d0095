/*
 * Drives the main menu by sliding between full-screen UI panels behind a colored front panel, and
 * hands off to networking once hosting or joining is chosen. MoveToScreen orders the outgoing and
 * incoming screens and fires a directional animator trigger. A separate call to
 * PostFrontScreenAnimation then finishes the swap and starts discovery if StartClient armed
 * startBroadcast. StartHostGame and FoundGame instead set a "StayRight" animator bool, and
 * PostStay then either starts the host or connects. Start picks the first screen from the static
 * firstOpen flag and from GameManager's disconnected state.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class MenuManager : MonoBehaviour
{
    /// <summary>
    /// Static, so it keeps its value across scene loads: only the first Start in the process shows
    /// the welcome screen.
    /// </summary>
    public static bool firstOpen = true;

    public static MenuManager instance;

    public GameObject backPanel;
    public FrontPanel frontPanel;

    public UIScreen currentScreen;
    /// <summary>
    /// Holds the incoming screen between MoveToScreen and PostFrontScreenAnimation, which then
    /// makes it currentScreen.
    /// </summary>
    public UIScreen newScreen;
    public UIScreen hostJoinCanvas;
    public UIScreen hostSettingsCanvas;
    public UIScreen joinKeyCanvas;
    public UIScreen joinSearchCanvas;
    public UIScreen aboutCanvas;
    public UIScreen disconnectCanvas;
    public UIScreen welcomeCanvas;

    public JoinKeyGUI joinKeyGUI;
    public JoinSearchGUI joinSearchGUI;

    public enum Transition
    {
        left,
        right,
        up,
        down
    }

    public CustomNetworkManager networkManager;
    /// <summary>
    /// One-shot flag set by StartClient and StartClientCheat so discovery begins only after the
    /// search screen has finished its transition; it is cleared once used.
    /// </summary>
    public bool startBroadcast;
    /// <summary>
    /// One-shot flag that picks PostStay's branch: true after StartHostGame, otherwise PostStay
    /// connects as a client.
    /// </summary>
    public bool startHost;

    public HostSettings gameSettings;

    void Start()
    {
        instance = this;
        frontPanel.SetMenu(this);
        // Gives the back panel the host/join color up front, before any transition has set it.
        backPanel.GetComponent<Image>().color = hostJoinCanvas.color;
        if (firstOpen)
        {
            firstOpen = false;
            welcomeCanvas.SetActive(true);
            hostJoinCanvas.SetActive(false);
            currentScreen = welcomeCanvas;
        }
        else
        {
            welcomeCanvas.SetActive(false);
            hostJoinCanvas.SetActive(true);
            currentScreen = hostJoinCanvas;
            if (CustomNetworkDiscovery.instance.running)
            {
                CustomNetworkDiscovery.instance.StopBroadcast();
            }
        }
        hostSettingsCanvas.SetActive(false);
        joinKeyCanvas.SetActive(false);
        joinSearchCanvas.SetActive(false);
        // A disconnect overrides the screen chosen above; the welcome or host/join canvas stays
        // active, but disconnectCanvas becomes current.
        if (GameManager.instance.disconnected)
        {
            disconnectCanvas.SetActive(true);
            currentScreen = disconnectCanvas;
        }
        GameManager.instance.PlayMusic();
    }

    public void MoveToScreen(UIScreen screen, Transition t)
    {
        newScreen = screen;

        // Sibling order sets draw order: the old screen and back panel drop to the bottom, then
        // the front panel and finally the new screen move to the top, so the new screen draws
        // above the sliding panel.
        currentScreen.transform.SetAsFirstSibling();
        backPanel.transform.SetAsFirstSibling();
        frontPanel.transform.SetAsLastSibling();
        newScreen.transform.SetAsLastSibling();

        currentScreen.PreClose();
        newScreen.SetActive(true);
        newScreen.PreOpen();
        // Tints the front panel with the incoming screen's color; PostFrontScreenAnimation later
        // copies it to the back panel.
        frontPanel.GetComponent<Image>().color = newScreen.color;
        frontPanel.SetActive(true);
        switch (t)
        {
            case Transition.left:
                frontPanel.GetComponent<Animator>().SetTrigger("Left");
                break;
            case Transition.right:
                frontPanel.GetComponent<Animator>().SetTrigger("Right");
                break;
            case Transition.up:
                frontPanel.GetComponent<Animator>().SetTrigger("Up");
                break;
            case Transition.down:
                frontPanel.GetComponent<Animator>().SetTrigger("Down");
                break;
        }
    }

    public void PostFrontScreenAnimation()
    {
        newScreen.PostOpen();
        // The old screen is hidden and the back panel recolored before the front panel is turned
        // off, so the new color stays visible throughout.
        currentScreen.SetActive(false);
        backPanel.GetComponent<Image>().color = frontPanel.GetComponent<Image>().color;
        frontPanel.SetActive(false);
        currentScreen = newScreen;
        if (startBroadcast)
        {
            networkManager.StartDiscovery();
            startBroadcast = false;
        }
    }

    public void PostClose()
    {
        currentScreen.PostClose();
    }

    /// <summary>
    /// Resolves the "StayRight" hold: it hosts if StartHostGame set startHost, otherwise it
    /// connects through discovery.
    /// </summary>
    public void PostStay()
    {
        if (startHost)
        {
            startHost = false;
            networkManager.StartHostGame();
        }
        else
        {
            CustomNetworkDiscovery.instance.Connect();
        }
    }

    public void About()
    {
        MoveToScreen(aboutCanvas, Transition.up);
    }

    public void HostGameSettings()
    {
        MoveToScreen(hostSettingsCanvas, Transition.right);
    }

    public void StartHostGame()
    {
        gameSettings.SetGameSettings();
        startHost = true;
        frontPanel.SetActive(true);
        frontPanel.transform.SetAsLastSibling();
        frontPanel.GetComponent<Animator>().SetBool("StayRight", true);
    }

    public void ShowJoinKey()
    {
        joinKeyGUI.ClearDigits();
        MoveToScreen(joinKeyCanvas, Transition.right);
    }

    /// <summary>
    /// Also sets roomKey and defers discovery until the transition finishes, using startBroadcast.
    /// </summary>
    public void StartClient(string key)
    {
        joinSearchGUI.SetDigits(key);
        MoveToScreen(joinSearchCanvas, Transition.right);
        CustomNetworkManager.roomKey = key;
        startBroadcast = true;
    }

    public void BackToMenu()
    {
        MoveToScreen(hostJoinCanvas, Transition.left);
        // The slide back starts first, then any running discovery broadcast is stopped.
        if (CustomNetworkDiscovery.instance.running)
        {
            CustomNetworkDiscovery.instance.StopBroadcast();
        }
    }

    public void ExitAbout()
    {
        MoveToScreen(hostJoinCanvas, Transition.down);
    }

    public void FoundGame()
    {
        frontPanel.SetActive(true);
        frontPanel.transform.SetAsLastSibling();
        frontPanel.GetComponent<Animator>().SetBool("StayRight", true);
    }

    public void StartClientCheat()
    {
        MoveToScreen(joinSearchCanvas, Transition.right);
        CustomNetworkManager.roomKey = "000";
        startBroadcast = true;
    }
}
