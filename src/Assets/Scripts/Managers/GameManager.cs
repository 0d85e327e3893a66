/*
 * Tracks game-wide state for one or two players: pause and freeze flags that drive Time.timeScale,
 * the game mode and language, and references to the level, survival component, players and camera.
 * Every frame, Update reads the pause and submit buttons from both gamepads, opens or closes the
 * pause panel, spawns the second player on request, and sets CurrentGameState from whichever UI
 * panel is showing. References are found again by tag after each level load, and unloading a level
 * unpauses. Events tell listeners when the language changes or a second player joins.
 */
using UnityEngine.SceneManagement;
using UnityEngine;
using System;
using XInputDotNetPure;

public class GameManager : Manager
{
    public string Language { get; private set; } = "english";
    public GameMode gameMode;

    public delegate void LanguageChangedAction();
    public event LanguageChangedAction OnLanguageChanged;

    public delegate void BuddyJoinedAction();
    public event BuddyJoinedAction OnBuddyJoin;

    public bool IsPaused { get; private set; }
    public bool IsFrozen { get; private set; }
    /// <summary>
    /// Only IsPaused is checked, and Freeze also sets IsPaused, so a frozen game cannot be paused.
    /// </summary>
    public bool CanPause
    {
        get
        {
            return !IsPaused;
        }
    }

    public LevelManager CurrentLevelManager { get; private set; }
    public SurvivalManager Survival { get; private set; }
    public Player Player { get; private set; }
    public Player Buddy { get; private set; }
    public GameObject buddyPrefab;
    public GameObject playerAimLine;
    public GameObject buddyAimLine;
    /// <summary>
    /// True when the second gamepad is connected and no second player exists yet.
    /// </summary>
    public bool BuddyReadyToJoin
    {
        get
        {
            return InputInfo.Gamepads.BuddyState.IsConnected && Buddy == null;
        }
    }
    /// <summary>
    /// Counts living players, giving 0, 1 or 2.
    /// </summary>
    public int NumPlayersAlive
    {
        get
        {
            var i = 0;

            if (Player != null && !Player.IsDead)
                i++;
            if (Buddy != null && !Buddy.IsDead)
                i++;

            return i;
        }
    }
    public CameraFollow CameraFollow { get; private set; }

    public GameMode CurrentGameMode
    {
        get
        {
            return this.gameMode;
        }
    }

    public GameState CurrentGameState { get; internal set; }

    public string CurrentGameModeName
    {
        get
        {
            if (this.gameMode == GameMode.Survival)
                return "Survival";
            else if (this.gameMode == GameMode.Story)
                return "Story";
            else if (this.gameMode == GameMode.SearchAndDestroy)
                return "Search and Destroy";
            else
                return "Invalid Game Mode";
        }
    }
    /// <summary>
    /// With no SurvivalManager found this is false, so StoryMode reads true whatever gameMode
    /// holds.
    /// </summary>
    public bool SurvivalMode
    {
        get
        {
            if (Survival != null)
                return Survival.enabled;
            else
                return false;
        }
    }
    public bool StoryMode
    {
        get
        {
            return !SurvivalMode;
        }
    }
    public bool ShowAimLine { get; internal set; }

    /// <summary>
    /// Player stays null if no object tagged "Player" exists when Awake runs.
    /// </summary>
    private void Awake()
    {
        this.Player = GameObject.FindGameObjectWithTag("Player")?.GetComponent<Player>();
    }

    private void Start()
    {

    }

    private void Update()
    {
        // The pause button pauses only during play, and unpauses only when the paused panel is on
        // top, so other menus are left open.
        if (InputInfo.GetButtonDown("Pause"))
        {
            if (!IsPaused && CurrentGameState == GameState.Playing)
            {
                Pause();
            }
            else if (UI.CurrentPanel == UI.PausedPanel)
            {
                Unpause();
            }
        }

        // The second pad's pause button does nothing until a buddy has joined.
        if (InputInfo.GetButtonDown(PlayerIndex.Two, "Pause"))
        {
            if (Buddy != null)
            {
                if (!IsPaused && CurrentGameState == GameState.Playing)
                    Pause(PlayerIndex.Two);
                else if (UI.CurrentPanel == UI.PausedPanel)
                    Unpause();
            }
        }

        if (InputInfo.ShouldGatherInput && CurrentGameState == GameState.Playing && BuddyReadyToJoin && InputInfo.GetButtonDown(PlayerIndex.Two, "Submit"))
        {
            // Viewport point (0.5, 0.5) is the screen centre; a Vector2 gives z of 0, which places
            // the point at the camera's own depth, so the next line moves it onto z = 0.
            Buddy = Instantiate(buddyPrefab, Camera.main.ViewportToWorldPoint(new Vector2(0.5f, 0.5f)), Quaternion.identity).GetComponent<Player>();
            Buddy.transform.position = new Vector3(Buddy.transform.position.x, Buddy.transform.position.y, 0f);
            // The new player cannot be hurt for its first three seconds.
            Buddy.MakeInvincibleFor(3f);
            // The camera switches to following both players only outside survival.
            if (StoryMode)
                CameraFollow.followStyle = CameraFollow.FollowStyle.Multiplayer;
            OnBuddyJoin?.Invoke();
        }

        // A HUDPanel on top means playing and any other panel means menus; with no panel the state
        // keeps its last value, and Cinematic is never set here.
        if (UI.CurrentPanel != null && UI.CurrentPanel.name == "HUDPanel")
            CurrentGameState = GameState.Playing;
        else if (UI.CurrentPanel != null && UI.CurrentPanel.name != "HUDPanel")
            CurrentGameState = GameState.InMenus;
    }

    public void RemoveBuddy()
    {
        Destroy(Buddy?.gameObject);
        Buddy = null;
    }

    protected override void OnLevelFinishedLoading(Scene scene, LoadSceneMode mode)
    {
        // If no LevelManager is tagged, Survival also becomes null and SurvivalMode turns false.
        CurrentLevelManager = GameObject.FindGameObjectWithTag("LevelManager")?.GetComponent<LevelManager>();
        Survival = CurrentLevelManager?.GetComponent<SurvivalManager>();
        this.Player = GameObject.FindGameObjectWithTag("Player")?.GetComponent<Player>();
        this.CameraFollow = Camera.main.gameObject.GetComponent<CameraFollow>();
        this.CameraFollow?.ChangeTarget(this.Player.transform);
    }

    protected override void OnLevelFinishedUnloading(Scene scene)
    {
        Unpause();
    }

    /// <summary>
    /// A time scale of 0 halts time-scaled updates; player two gets its own pause panel.
    /// </summary>
    private void Pause(PlayerIndex p)
    {
        if (CanPause)
        {
            IsPaused = true;
            IsFrozen = false;
            Time.timeScale = 0f;

            if (p == PlayerIndex.One)
                UI.MakePanel("paused");
            else if (p == PlayerIndex.Two)
                UI.MakePanel("buddy paused");
        }
    }

    public void Pause()
    {
        Pause(PlayerIndex.One);
    }

    /// <summary>
    /// Clears both flags, so it also ends a freeze, and removes the paused panel if one is set.
    /// </summary>
    public void Unpause()
    {
        IsPaused = false;
        IsFrozen = false;
        Time.timeScale = 1f;
        if (UI.PausedPanel != null)
            UI.RemovePanel(UI.PausedPanel.gameObject.name);
    }

    /// <summary>
    /// Stops time like Pause but opens no panel; IsFrozen tells the two states apart.
    /// </summary>
    public void Freeze()
    {
        IsPaused = true;
        IsFrozen = true;
        Time.timeScale = 0f;
    }

    public void Unfreeze()
    {
        IsPaused = false;
        IsFrozen = false;
        Time.timeScale = 1f;
    }

    /// <summary>
    /// The HUD is refreshed, when present, so its mode display matches the new mode.
    /// </summary>
    public void ChangeGameMode(GameMode mode)
    {
        gameMode = mode;
        var hudPanel = GameObject.Find("HUDPanel")?.GetComponent<HUDPanel>();
        if (hudPanel != null)
            hudPanel.UpdateGameModeHUD();
    }

    /// <summary>
    /// The language is stored in lower case and listeners are told only on success; an unsupported
    /// language returns false and leaves Language unchanged.
    /// </summary>
    public bool ChangeLanguage(string lang)
    {
        if (Files.IsLanguageSupported(lang))
        {
            this.Language = lang.ToLower();
            OnLanguageChanged?.Invoke();
            return true;
        }
        else
            return false;
    }

    public enum GameMode
    {
        Survival,
        SearchAndDestroy,
        Story
    }

    public enum GameState
    {
        Playing,
        InMenus,
        Cinematic
    }
}
