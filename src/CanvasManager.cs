/*
 * Keeps a stack of modal UI panels on the game canvas and switches the HUD in and out around it.
 * Start finds or creates the HUD and opens the main menu. It then listens to the game state and to
 * mission completion, and either can change the HUD or show the level-up panel. OpenModalWindow
 * pushes a panel and destroys or hides the ones below it. CloseLastWindow pops the top panel and
 * reveals the previous one, and the HUD returns once the stack is empty and the game is in an
 * in-game state. Message boxes are created outside this stack.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;
using System;
using System.Linq;
using System.Collections.Generic;
using BitStrap;
using DG.Tweening;
using UniRx;

/// <summary>
/// Manager of the generic Canvas layer of the game. Manages panels that can be closed
/// </summary>
public class CanvasManager : MonoBehaviour {

    [Header("Links")]

    [SerializeField]
    private Button consoleButton;

    [SerializeField]
    private UIFadePanel fadePanel;
        
    [Header("Prefabs")]

    [SerializeField]
    private UIMainMenuPanel mainMenuPanelPrefab;

    [SerializeField]
    private UIHUDPanel hudPanelPrefab;

    [SerializeField]
    private UIMessageBox messageBoxPrefab;

    [SerializeField]
    private UILevelUpPanel levelUpPanelPrefab;

    [SerializeField]
    private UIOpenEggBoxPanel openEggBoxPanelPrefab;

    [SerializeField]
    private UIEndRunUnlockItem endRunUnlockItemPrefab;

    public static CanvasManager Instance { get; private set; }

    public UIFadePanel FadePanel {
        get { return fadePanel; }
    }

    public UIHUDPanel HUDPanel {
        get { return hudInstance; }
    }

    private UIHUDPanel hudInstance;

    private AudioSource audioSource;

    /// <summary>
    /// Stack of open panels, tracked by their CanvasRenderer; the last entry is the visible one,
    /// and earlier entries are either deactivated or queued for destruction.
    /// </summary>
    private List<CanvasRenderer> openedPanels = new List<CanvasRenderer>();

    /// <summary>
    /// Instance is set here, before any Start runs, so other components can use it from their own
    /// Start; the console button shows only when Debug.isDebugBuild is true (development builds and
    /// the Editor).
    /// </summary>
    protected void Awake() {
        Instance = this;
        consoleButton.gameObject.SetActive(Debug.isDebugBuild);
        audioSource = GetComponent<AudioSource>();
    }

    protected void Start() {

        // A HUD already placed under the canvas is reused; only when none exists is one created
        // from the prefab.
        hudInstance = GetComponentInChildren<UIHUDPanel>();

        if(hudInstance == null) {
            hudInstance = Instantiate(hudPanelPrefab);
        }

        // worldPositionStays false keeps the UI element's local layout instead of preserving its
        // world position.
        hudInstance.transform.SetParent(transform, false);

		// Opening the main menu clears the stack and hides the HUD; the state subscription below
		// then fires at once with the current state and may adjust the HUD again.
		ShowMainMenu();

        GameManager.Instance.State.Subscribe(OnGameManagerStateUpdated);

        // Moved to the end of the canvas children so it draws above the HUD and main menu created
        // just before.
        fadePanel.transform.SetAsLastSibling();

        SubscribeToMissionsCompletion();
    }

    public void PlaySfx(AudioClip audio_clip) {
        // Null clips are ignored; PlayOneShot lets several clips overlap on the same AudioSource.
        if(audio_clip != null) {
            audioSource.PlayOneShot(audio_clip);
        }
    }

    public UIMainMenuPanel OpenMainMenu() {
        return OpenModalWindow(mainMenuPanelPrefab, true);
    }

    public void TryOpenLevelUp() {

        if(!CanOpenLevelUp()) {
            return;
        }
        
        // Opened without clearing, so the main menu beneath is only deactivated and reappears when
        // this panel closes.
        OpenModalWindow(levelUpPanelPrefab, false);
    }

    /// <summary>
    /// Displays the message box.
    /// </summary>
    /// <returns>The message box.</returns>
    /// <param name="content_key">Localization key of the content text.</param>
    /// <param name="ok_action">Ok action.</param>
    /// <param name="hide_cancel_button">If set to <c>true</c> hide cancel button.</param>
    /// <param name="cancel_action">Cancel action.</param>
    public UIMessageBox ShowMessageBox(string content_key, Action ok_action, bool hide_cancel_button = false, Action cancel_action = null) {
        // Not pushed on the panel stack and does not hide the HUD, so CloseLastWindow and
        // CloseAllWindows leave it alone.
        var messageBox = MonoBehaviour.Instantiate(messageBoxPrefab);
        messageBox.transform.SetParent(transform, false);
        messageBox.Initialize(LocalizationManager.Instance.GetText(content_key), ok_action, hide_cancel_button, cancel_action);

        return messageBox;
    }

    public _WINDOW_TYPE_ OpenModalWindow<_WINDOW_TYPE_>(_WINDOW_TYPE_ window, bool clear_window_stack, bool window_is_an_instance = false) where _WINDOW_TYPE_ : MonoBehaviour {

        // If the top panel already has a _WINDOW_TYPE_ component it is returned as is: opening the
        // main menu while it is on top creates nothing, and a passed instance is then neither
        // parented nor activated.
        if(openedPanels.Count > 0) {
            _WINDOW_TYPE_ last_window = openedPanels[openedPanels.Count - 1].GetComponent<_WINDOW_TYPE_>();

            if(last_window != null) {
                return last_window;
            }
        }


        _WINDOW_TYPE_ window_instance = null;

        // A prefab is cloned, while an existing instance (window_is_an_instance true) is reused
        // directly.
        if(window_is_an_instance) {
            window_instance = window;
        } else {
            window_instance = MonoBehaviour.Instantiate(window);
        }
        
        window_instance.transform.SetParent(transform, false);

        // Clearing destroys every earlier panel, which Unity carries out at the end of the frame,
        // and empties the list; otherwise earlier panels are only deactivated so CloseLastWindow
        // can show them again.
        if (clear_window_stack) {
            foreach (CanvasRenderer previous_panel in openedPanels) {
				MonoBehaviour.Destroy(previous_panel.gameObject);
			}

			openedPanels.Clear();
        } else {
            foreach (CanvasRenderer previous_panel in openedPanels) {
                previous_panel.gameObject.SetActive(false);
            }
        }

        // The window's root must carry a CanvasRenderer, since that component is what the stack
        // stores and later uses.
        openedPanels.Add(window_instance.GetComponent<CanvasRenderer>());
        window_instance.gameObject.SetActive(true);
		
        // Any modal window hides the HUD; it comes back through TryOpenHUD or ShowHUD.
        hudInstance.Hide();

        return window_instance;
    }

    /// <summary>
    /// Close the last displayed window
    /// </summary>
    public void CloseLastWindow() {
        // With nothing open, this only tries to show the HUD.
        if (openedPanels.Count == 0) {
            TryOpenHUD();
            return;
        }

		Destroy(openedPanels[openedPanels.Count - 1].gameObject);
        openedPanels.RemoveAt(openedPanels.Count - 1);
		
        // The HUD returns only when the stack becomes empty; otherwise the new top panel is
        // reactivated.
        if (openedPanels.Count == 0) {
            TryOpenHUD();
            return;
        }

        openedPanels[openedPanels.Count - 1].gameObject.SetActive(true);
    }

    public void CloseAllWindows() {
        // Each CloseLastWindow call removes one entry, so the loop runs Count times; panels in
        // between are briefly reactivated before being destroyed.
        while (openedPanels.Count > 0) {
            CloseLastWindow();
        }
    }

    public void ShowHUD() {
        CloseAllWindows();
        hudInstance.Show();
    }

    public void OpenUnlockItemPanel (PlayerLevelData.UnlockDistanceCondition unlocked_item) {

        // A null condition opens nothing.
        if(unlocked_item == null) {
            return;
        }

        // Stacked without clearing; Initialize fills the panel after it has been opened and
        // activated.
        var panel = OpenModalWindow(endRunUnlockItemPrefab, false);
        panel.Initialize(unlocked_item);
    }

    private void TryOpenHUD() {
        // The HUD is shown only when the current state counts as an in-game state; otherwise it
        // stays hidden.
        if(GameManager.Instance.State.Value.IsInGameState()) {
            hudInstance.Show();
        }
    }

    private void OnGameManagerStateUpdated(GameState game_state) {
        // Runs on each state change and once at subscription time with the current state.
        switch (game_state) {

            case GameState.Cinematic:
                // Cinematic empties the panel stack and shows the HUD, but with the game panel
                // off.
                ShowHUD();
                hudInstance.Reset();
                hudInstance.ToggleGamePanel(false);
                break;

            case GameState.Running:
                // Running resets the HUD and shows the game panel only if player progression
                // allows it.
                hudInstance.Reset();
                hudInstance.ToggleGamePanel(PlayerProgressionManager.Instance.CanDisplayHUD);
                break;

            case GameState.Reviving:
                // Reviving keeps the HUD's visibility and hides only the game panel.
                hudInstance.ToggleGamePanel(false);
                break;

            default:
                // Every other state hides the whole HUD.
                hudInstance.Hide();
                hudInstance.ToggleGamePanel(false);
                break;
        }
    }

    private void OnGameStarted() {
        hudInstance.Show();
    }

    private void ShowMainMenu() {
        OpenMainMenu();

        TryOpenLevelUp();
    }

    private void SubscribeToMissionsCompletion() {

        // Checks once immediately, then subscribes to every mission each time the mission list
        // emits.
        TryOpenLevelUp();

        MissionManager.Instance.Missions.Subscribe(missions => {
            SubscribeToMissions(missions);
        });
    }

    private void SubscribeToMissions(IEnumerable<MissionData> missions) {
        foreach (var mission in missions) {

            // Observs the completion of the mission, but only when this canvas manager is enable.
            mission.IsCompleted.TakeUntilDisable(this).Where(is_complete => is_complete).Subscribe(_ => {
                // Only true values get here; CanOpenLevelUp still decides whether the panel
                // actually opens.
                TryOpenLevelUp();
            });
        }
    }

    /// <summary>
    /// Level-up opens only below max level, after missions are ended, and only from the Home or
    /// Dead game states, never mid-run.
    /// </summary>
    private bool CanOpenLevelUp () {
        // The state is read at call time, so a mission completed during Running opens nothing
        // until a later call happens while in Home or Dead.
        return !PlayerProgressionManager.Instance.IsMaxLevel && MissionManager.Instance.AreMissionsEnded && (GameManager.Instance.State.Value == GameState.Home || GameManager.Instance.State.Value == GameState.Dead);
    }
}
