/*
 * Keeps a stack of UI panels in RegisteredActivePanels, whose last entry is the current panel and
 * the one before it the previous panel. MakePanel pushes, RemovePanel pops and restores gamepad
 * focus, and the name-based calls find panels by exact GameObject name, so instantiated prefabs
 * have "(Clone)" stripped. Each frame Update handles Cancel, remembers the selected control on the
 * current panel, and selects a default when directional input arrives with nothing selected. A
 * scene unload clears the stack, and a load rebuilds it from objects tagged Panel and re-finds the
 * Canvas and EventSystem.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using XInputDotNetPure;

public class UIManager : Manager
{
    // The slider's approach speed is how fast its value change is hastened.
    private float sliderApproachSpeed = 10f; 

    [Tooltip("When there's text that's typed into its message box, this is the speed it uses. The number corresponds to characters per second.")]
    public int typeSpeed;
    public Font primaryFont;
    public Font secondaryFont;
    public Font titleFont;
    public FontSizes fontSizes;
    public GameObject confirmationPanelPrefab;
    public GameObject pausedPanelPrefab;
    public GameObject buddyPausedPanelPrefab;
    public GameObject settingsPanelPrefab;
    public GameObject languageSelectionPanelPrefab;
    public GameObject survivalSummaryPanelPrefab;
    public GameObject dialoguePanelPrefab;
    public GameObject floatingHealthBarPrefab;
    public GameObject floatingArmorBarPrefab;
    public GameObject augmentInfoPrefab;
    public ButtonHintPrefabs buttonHintPrefabs;

    private GameObject canvas;
    private EventSystem eventSystem;
    public List<GameObject> RegisteredActivePanels { get; private set; } = new List<GameObject>();
    /// <summary>
    /// Set by MakePanel and cleared at the end of Update, so a Cancel press read in the Update pass
    /// after a panel is created does not remove that new panel at once.
    /// </summary>
    private bool justMadePanel;
    /// <summary>
    /// Backed by sliderApproachSpeed, so both always hold the same value; only this class can set
    /// it.
    /// </summary>
    public float SliderLerpSpeed { get { return sliderApproachSpeed; } private set { sliderApproachSpeed = value; } }

    // Properties

    public Panel PreviousPanel
    {
        get
        {
            // Null with fewer than two panels; the component lookup also gives null if that object
            // has no Panel.
            if (RegisteredActivePanels.Count >= 2)
                return RegisteredActivePanels[RegisteredActivePanels.Count - 2].GetComponent<Panel>();
            else
                return null;
        }
    }

    public Panel CurrentPanel
    {
        get
        {
            // Null on an empty stack.
            if (RegisteredActivePanels.Count >= 1)
                return RegisteredActivePanels[RegisteredActivePanels.Count - 1].GetComponent<Panel>();
            else
                return null;
        }
    }

    public GameObject Canvas { get { return canvas; } }
    public EventSystem EventSystem { get { return eventSystem; } }
    public GameObject FloatingHealthBarPrefab { get { return floatingHealthBarPrefab; } }
    public GameObject FloatingArmorBarPrefab { get { return floatingArmorBarPrefab; } }

    public GameObject PausedPanelPrefab { get { return pausedPanelPrefab; } }
    public Panel PausedPanel { get; private set; }
    public SettingsPanel SettingsPanel { get; private set; }
    public DialoguePanel DialoguePanel { get; private set; }

    void Awake()
    {
    }

    // Use this for initialization
    void Start()
    {
    }

    void Update()
    {
        // Only panels flagged as removable by Cancel are closed, and never one made since the last
        // Update.
        if (Manager.InputInfo.GetButtonDown("Cancel") && CurrentPanel != null && !justMadePanel && CurrentPanel.canBeRemovedWithCancelButton)
        {
            RemovePanel(CurrentPanel);
        }
        if (eventSystem.currentSelectedGameObject != null && CurrentPanel != null)
        {
            // Recorded every frame so RemovePanel can hand focus back to this control when a panel
            // above it closes.
            CurrentPanel.CurrentlySelected = eventSystem.currentSelectedGameObject.GetComponent<Selectable>();
        }
        if (Input.GetAxis("Horizontal_UI") != 0 || Input.GetAxis("Vertical_UI") != 0)
        {
            // Directional UI input with nothing selected falls back to the panel's firstSelected,
            // giving gamepad navigation a starting point.
            if (eventSystem.currentSelectedGameObject == null && CurrentPanel != null && CurrentPanel.firstSelected != null)
            {
                eventSystem.SetSelectedGameObject(CurrentPanel.firstSelected.gameObject);
            }
        }
        justMadePanel = false;
    }

    // Event handlers

    protected override void OnLevelFinishedUnloading(Scene scene)
    {
        // Panels of the unloaded scene are dropped; the next load rebuilds the stack.
        RegisteredActivePanels.Clear();
    }

    protected override void OnLevelFinishedLoading(Scene scene, LoadSceneMode mode)
    {
        // FindGameObjectsWithTag returns only active objects, so panels inactive at load are not
        // registered and GetPanel cannot find them.
        GameObject[] tempPanelHolder = GameObject.FindGameObjectsWithTag("Panel");
        foreach (GameObject panelObj in tempPanelHolder)
        {
            RegisteredActivePanels.Add(panelObj);
        }
        // Found by name after every load; MakePanel and PaintOnCanvas both parent to this canvas.
        canvas = GameObject.Find("Canvas");
        eventSystem = GameObject.Find("EventSystem").GetComponent<EventSystem>();
    }

    // Other logic

    /// <summary>
    /// Used to centralize prefabs to the canvas. Sets for you the name of the prefab for easy getting.
    /// </summary>
    /// <param name="prefab">Prefab.</param>
    /// <param name="position">Position that the object will be.</param>
    public GameObject PaintOnCanvas(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        GameObject obj;
        // A position different from the prefab's is kept in world space under the canvas;
        // otherwise the object is reparented with worldPositionStays false, so the prefab's stored
        // position becomes a local offset inside the canvas.
        if (position != prefab.transform.position)
        {
            obj = Instantiate(prefab, position, rotation, canvas.transform);
        }
        else
        {
            obj = Instantiate(prefab, position, rotation);
            obj.transform.SetParent(canvas.transform, false);
        }
        // Keeps the name equal to the prefab's.
        obj.name = obj.name.Replace("(Clone)", string.Empty);
        return obj;
    }

    public void MakeConfirmationPanel(string info, UnityAction yesAction)
    {
        // Each overload forwards its arguments to the matching ConfirmationPanel.Initialize; the
        // panel is pushed on the stack like any other.
        ConfirmationPanel cPanel = MakePanel(confirmationPanelPrefab).GetComponent<ConfirmationPanel>();
        cPanel.Initialize(info, yesAction);
    }

    public void MakeConfirmationPanel(string info, UnityAction yesAction, UnityAction noAction)
    {
        ConfirmationPanel cPanel = MakePanel(confirmationPanelPrefab).GetComponent<ConfirmationPanel>();
        cPanel.Initialize(info, yesAction, noAction);
    }

    public void MakeConfirmationPanel(string info, UnityAction yesAction, PlayerIndex decisionMaker)
    {
        ConfirmationPanel cPanel = MakePanel(confirmationPanelPrefab).GetComponent<ConfirmationPanel>();
        cPanel.Initialize(info, yesAction, decisionMaker);
    }

    public void MakeConfirmationPanel(string info, UnityAction yesAction, PlayerIndex decisionMaker, UnityAction noAction)
    {
        ConfirmationPanel cPanel = MakePanel(confirmationPanelPrefab).GetComponent<ConfirmationPanel>();
        cPanel.Initialize(info, yesAction, decisionMaker, noAction);
    }

    public void MakeDialoguePanel(NPC npc)
    {
        // Stored in DialoguePanel so the dialogue panel can be reached without a name lookup.
        DialoguePanel = MakePanel(dialoguePanelPrefab).GetComponent<DialoguePanel>();
        DialoguePanel.Initialize(npc);
    }

    /// <summary>
    /// Makes a panel. This cannot be a currently non-active panel (you'll use Enable in that case).
    /// </summary>
    /// <param name="panelName">Panel object name to instantiate.</param>
    public GameObject MakePanel(string panelName)
    {
        // Lower-cased, so names match without regard to case; an unknown name makes nothing and
        // returns null.
        switch (panelName.ToLower())
        {
            case "paused":
                // Both paused variants share PausedPanel, so it points at whichever was made last.
                PausedPanel = MakePanel(pausedPanelPrefab).GetComponent<Panel>();
                return PausedPanel.gameObject;
            case "buddy paused":
                PausedPanel = MakePanel(buddyPausedPanelPrefab).GetComponent<Panel>();
                return PausedPanel.gameObject;
            case "settings":
                SettingsPanel = MakePanel(settingsPanelPrefab).GetComponent<SettingsPanel>();
                return SettingsPanel.gameObject;
            case "survival summary":
                return MakePanel(survivalSummaryPanelPrefab);
            case "language selection":
                return MakePanel(languageSelectionPanelPrefab);
        }
        return null;
    }

    /// <summary>
    /// Makes a panel using its prefab directly.
    /// </summary>
    /// <param name="panelPrefab">Panel prefab.</param>
    private GameObject MakePanel(GameObject panelPrefab)
    {
        justMadePanel = true;
        // A selection left on the panel beneath would take the new panel's arrows and Submit.
        eventSystem.SetSelectedGameObject(null);
        // Instantiated under the canvas with the prefab's local transform, then pushed on top of
        // the stack, which makes it CurrentPanel.
        GameObject panel = Instantiate(panelPrefab, canvas.transform);
        panel.name = panel.name.Replace("(Clone)", string.Empty);
        RegisteredActivePanels.Add(panel);
        return panel;
    }

    /// <summary>
    /// Opens the panel with its name.
    /// </summary>
    /// <param name="panelName">Panel name.</param>
    public void OpenPanel(string panelName)
    {
        Panel panelToOpen = GetPanel(panelName);

        // Unregistered names are ignored silently; closing, enabling and disabling do the same.
        if (panelToOpen == null)
            return;

        panelToOpen.Open();
    }

    /// <summary>
    /// Closes the panel with its name.
    /// </summary>
    /// <param name="panelName">Panel name.</param>
    public void ClosePanel(string panelName)
    {
        Panel panelToClose = GetPanel(panelName);

        if (panelToClose == null)
            return;

        // ClosePanel does not touch the stack; only RemovePanel takes entries out.
        panelToClose.Close();
    }

    /// <summary>
    /// Enables the panel with its name.
    /// </summary>
    /// <param name="panelName">Panel name.</param>
    public void EnablePanel(string panelName)
    {
        Panel panelToEnable = GetPanel(panelName);

        if (panelToEnable == null)
            return;

        panelToEnable.Enable();
    }

    /// <summary>
    /// Disables the panel with its name.
    /// </summary>
    /// <param name="panelName">Panel name.</param>
    public void DisablePanel(string panelName)
    {
        Panel panelToDisable = GetPanel(panelName);

        if (panelToDisable == null)
            return;

        panelToDisable.Disable();
    }

    /// <summary>
    /// Removes the panel with its name.
    /// </summary>
    /// <param name="panelName">Panel name.</param>
    public void RemovePanel(string panelName)
    {
        Panel panelToRemove;
        if ((panelToRemove = GetPanel(panelName)) != null)
        {
            RegisteredActivePanels.Remove(panelToRemove.gameObject);
            panelToRemove.Remove();
        }
        // Runs even when no panel matched; with a gamepad, focus moves to the control last
        // recorded on the panel now on top.
        if (CurrentPanel != null && CurrentPanel.CurrentlySelected != null && Manager.InputInfo.CurrentInputMethod == InputManager.InputMethod.Gamepad)
        {
            eventSystem.SetSelectedGameObject(CurrentPanel.CurrentlySelected.gameObject);
        }
    }

    /// <summary>
    /// Removes the panel with a panel reference.
    /// </summary>
    /// <param name="panelReference">Panel reference.</param>
    public void RemovePanel(Panel panelReference)
    {
        // List.Remove takes out the first occurrence and does nothing if the object is not
        // registered.
        RegisteredActivePanels.Remove(panelReference.gameObject);
        panelReference.Remove();
        
        if (CurrentPanel != null && CurrentPanel.CurrentlySelected != null && Manager.InputInfo.CurrentInputMethod == InputManager.InputMethod.Gamepad)
        {
            eventSystem.SetSelectedGameObject(CurrentPanel.CurrentlySelected.gameObject);
        }
    }

    /// <summary>
    /// Grabs a Panel reference from the registered active panels by giving it a name.
    /// </summary>
    /// <returns>The panel.</returns>
    public Panel GetPanel(string panelName)
    {
        // Protection for nothing getting registered, so things don't work.
        if (RegisteredActivePanels != null && RegisteredActivePanels.Count > 0)
        {
            // Returns the earliest registered object whose name matches exactly and with case, so
            // with duplicate names the first wins; null if none matches or it has no Panel.
            return RegisteredActivePanels.Find(x => x?.name == panelName)?.GetComponent<Panel>();
        }
        else
        {
            return null;
        }
    }

    public Font GetFont(FontType fontType)
    {
        switch (fontType)
        {
            case FontType.Primary:
                return primaryFont;
            case FontType.Secondary:
                return secondaryFont;
            case FontType.Title:
                return titleFont;
        }
        // Any value outside the three cases gives null.
        return null;
    }

    public int GetFontSize(FontSize fontSize)
    {
        switch (fontSize)
        {
            case FontSize.XS:
                return fontSizes.xs;
            case FontSize.SM:
                return fontSizes.sm;
            case FontSize.MD:
                return fontSizes.md;
            case FontSize.LG:
                return fontSizes.lg;
            case FontSize.XL:
                return fontSizes.xl;
            case FontSize.EN:
                return fontSizes.en;
        }
        // Unmatched sizes give 0.
        return 0;
    }

    public enum FontType
    {
        Primary, Secondary, Title
    }

    public enum FontSize
    {
        XS, SM, MD, LG, XL, EN
    }

    /// <summary>
    /// Serializable so the sizes can be set in the Inspector through fontSizes.
    /// </summary>
    [System.Serializable]
    public struct FontSizes
    {
        public int xs, sm, md, lg, xl, en;
    }

    [System.Serializable]
    public class ButtonHintPrefabs
    {
        [System.Serializable]
        public class ButtonGrouper
        {
            public Sprite mouseAndKeyboard;
            public Sprite gamepad;
        }
        public ButtonGrouper submit;
        public ButtonGrouper cancel;
        public ButtonGrouper shoot;
        public ButtonGrouper changeWeapon;
    }
}
