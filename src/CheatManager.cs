/*
 * Provides debug helpers: keyboard shortcuts and inspector buttons that clear saved preferences,
 * add currency, reset item unlocks, spawn items on the start tile and change the time scale. An
 * on-screen red label shows the name of the active cheat data. Awake registers the instance, sets
 * Data to noCheatData and disables the component, so Update and OnGUI do not run until something
 * enables it again.
 */
using BitStrap;
using UnityEngine;
using SynoNix;

public class CheatManager : MonoBehaviour {
    public static CheatManager Instance { get; private set; }

    [SerializeField]
    private CheatData noCheatData;

    [SerializeField]
    private Item sewerItemPrefab;

    [SerializeField]
    private Item cloudsItemPrefab;

    public CheatData Data;

    protected void Awake() {
        Instance = this;

        if(Data == null) {
            Data = noCheatData;
        }

        Data = noCheatData;

        this.enabled = false;
    }

    /// <summary>
    /// Seconds left to show the cheat name label.
    /// </summary>
    private float displayUITimer = 5f;

    protected void OnGUI() {
        // The label is skipped after the timer runs out, or while Data is still noCheatData.
        if(displayUITimer <= 0 || Data == noCheatData) {
            return;
        }

        // The timer drops on each OnGUI call, and Unity can make several of these per frame.
        displayUITimer -= Time.deltaTime;

        int w = Screen.width, h = Screen.height;

        GUIStyle style = new GUIStyle();

        // Example: on a 1920×1080 screen the rect starts at x 480, is 960 wide and 21 high
        // (integer math, 2160 / 100), and the font size is also 21.
        Rect rect = new Rect(w * 0.25f, 0, w * 0.5f, h * 2 / 100);
        style.alignment = TextAnchor.UpperCenter;
        style.fontSize = h * 2 / 100;
        Color myColor = Color.red;
        style.normal.textColor = myColor;
        GUI.Label(rect, Data.name, style);
    }

    protected void Update() {

        if(Input.GetKeyDown(KeyCode.R)) {
            ClearPlayerPreferences();
        }

        if(Input.GetKeyDown(KeyCode.C)) {
            CurrencyManager.Instance.CheatAddCurrency();
        }

        if (Input.GetKeyDown(KeyCode.I)) {
            PlayerProgressionManager.Instance.ResetItemProgression();
            PlayerProgressionManager.Instance.UnlockItems();
        }


        // Item spawning needs a start tile; the shortcuts above work without one.
        if (StartTile.Instance == null) {
            return;
        }

        if (Input.GetKeyDown(KeyCode.S)) {
            var item = MonoBehaviour.Instantiate(sewerItemPrefab);
            item.transform.SetParent(StartTile.Instance.transform, true, true, true);
            item.transform.SetZ(25f);
        }

        // Pressing C also runs the currency cheat above in the same frame.
        if (Input.GetKeyDown(KeyCode.C)) {
            var item = MonoBehaviour.Instantiate(cloudsItemPrefab);
            item.transform.SetParent(StartTile.Instance.transform, true, true, true);
            item.transform.SetZ(25f);
        }
    }

    [Button]
    public void ClearPlayerPreferences() {
        PlayerPrefs.DeleteAll();
    }

    /// <summary>
    /// Time.timeScale scales Time.deltaTime and physics steps, and 1 restores normal speed; the
    /// buttons below set other fixed factors.
    /// </summary>
    [Button]
    public void ResetTimeScale() {
        Time.timeScale = 1;
    }

    [Button]
    public void FastForwardx2() {
        Time.timeScale = 2;
    }

    [Button]
    public void FastForwardx5() {
        Time.timeScale = 5;
    }

    [Button]
    public void FastForwardx10() {
        Time.timeScale = 10;
    }

    [Button]
    public void SlowMotionx05() {
        Time.timeScale = 0.5f;
    }

    [Button]
    public void SlowMotionx02() {
        Time.timeScale = 0.2f;
    }

    [Button]
    public void SlowMotionx01() {
        Time.timeScale = 0.1f;
    }
}
