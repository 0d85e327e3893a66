/*
 * Routes game input to one active device family, either mouse and keyboard or XInput gamepads, and
 * tracks what the left mouse button last pressed on in the scene and in the UI. Each frame Update
 * polls the gamepad manager and then the keyboard manager. Each of these loads named controls from
 * the input XML at Awake and refreshes them every frame. The first time in a frame that a control
 * reports activity, it raises OnInputGathered, which switches CurrentInputMethod. The Get* queries
 * pass a control name to whichever manager is active, which finds it by binary search in a control
 * array sorted by name. Gamepad controls exist twice, once for player one and once for player two,
 * and read shared pad snapshots that PlayerInput objects write before the controls refresh.
 */
using System.Xml;
using System.Collections.Generic;
using XInputDotNetPure;
using UnityEngine;
using UnityEngine.EventSystems;
using System;

public class InputManager : Manager
{

    #region InputMethod
    /// <summary>
    /// Raised only when CurrentInputMethod takes a value different from the one it held, not on
    /// every assignment.
    /// </summary>
    public delegate void InputMethodChangedAction();
    public event InputMethodChangedAction OnInputMethodChanged;

    public delegate void InteractAction();

    public enum InputMethod
    {
        MouseAndKeyboard,
        Gamepad
    }

    /// <summary>
    /// Starts as MouseAndKeyboard, the enum's zero value, so Start raises OnInputMethodChanged only
    /// when it picks Gamepad.
    /// </summary>
    InputMethod currentInputMethod;
    public InputMethod CurrentInputMethod
    {
        get { return currentInputMethod; }
        private set
        {
            bool changed = currentInputMethod != value;
            currentInputMethod = value;
            // The cursor is hidden on every Gamepad assignment, whether or not the method changed;
            // KeyboardInputManager.Update is what shows it again, when the mouse moves.
            if (value != InputMethod.MouseAndKeyboard)
                Cursor.visible = false;
            if (changed && OnInputMethodChanged != null)
                OnInputMethodChanged();
        }
    }
    #endregion

    #region Mouse Control Structures
    /// <summary>
    /// Set on left-button down from a physics raycast and cleared on release, so it is non-null
    /// only while the button is held after pressing over a collider; LastSelectedObject keeps the
    /// value from the most recent release.
    /// </summary>
    public GameObject CurrentlySelectedObject { get; private set; }
    public GameObject LastSelectedObject { get; private set; }
    /// <summary>
    /// Set from the UI raycast on left-button down and cleared on release, like
    /// CurrentlySelectedObject; LastSelectedUIElement keeps what was selected at the last release.
    /// </summary>
    public GameObject CurrentlySelectedUIElement { get; private set; }
    public GameObject LastSelectedUIElement { get; private set; }
    Vector3 lastClickedMousePosition;
    public Vector3 LastClickedMousePosition { get { return lastClickedMousePosition; } }
    Vector3 lastMousePosition;
    public Vector3 LastMousePosition { get { return lastMousePosition; } }
    /// <summary>
    /// Compares against the position stored at the end of this manager's previous Update, so the
    /// answer depends on whether the caller runs before or after that Update within the frame.
    /// </summary>
    public bool MouseMoved { get { return LastMousePosition != Input.mousePosition; } }
    /// <summary>
    /// Between clicks the stored position is the 9999 reset value, so this reads true unless the
    /// pointer is exactly there; while the button is held it reports movement since the press.
    /// </summary>
    public bool MouseClickPositionMoved { get { return LastClickedMousePosition != Input.mousePosition; } }
    /// <summary>
    /// True only in a frame where a left click started; cleared at the top of every Update.
    /// </summary>
    public bool GatheredInput { get; private set; }

    /// <summary>
    /// On a raycast miss this keeps the previous hit instead of being cleared, so read it only when
    /// CurrentlySelectedObject is non-null.
    /// </summary>
    public RaycastHit ObjectHitData { get; private set; }
    public List<RaycastResult> UIElementHitsData { get; private set; }
    /// <summary>
    /// Reads the first hit of the latest UI raycast; before any click, or when the last click hit
    /// no UI, the list is empty and indexing it throws ArgumentOutOfRangeException.
    /// </summary>
    public RaycastResult UIElementHitData { get { return UIElementHitsData[0]; } }
    #endregion

    public bool ShouldGatherInput { get { return !Game.IsPaused && !Game.IsFrozen; } }
    /// <summary>
    /// Counts the connected pads among the two polled indices, so it is 0, 1 or 2.
    /// </summary>
    public int NumPlayersConnected { get { return Gamepads.NumPlayers; } }

    #region Unity Response Functions
    /// <summary>
    /// The hit list must exist before the first click reaches SetUI. Both device managers load
    /// their controls from the input file here, so before Awake their control arrays are still
    /// null.
    /// </summary>
    void Awake()
    {
        ResetLastClickedMousePosition();
        UIElementHitsData = new List<RaycastResult>();
        Gamepads.Awake();
        KBM.Awake();
    }

    /// <summary>
    /// These subscriptions and the removals in OnDisable are paired, so a disabled manager stops
    /// reacting to activity and no longer switches input method.
    /// </summary>
    protected override void OnEnable()
    {
        KBM.OnInputGathered += OnKBMInputGathered;
        Gamepads.OnInputGathered += OnGamepadsInputGathered;
    }

    protected override void OnDisable()
    {
        KBM.OnInputGathered -= OnKBMInputGathered;
        Gamepads.OnInputGathered -= OnGamepadsInputGathered;
    }

    void OnKBMInputGathered() { CurrentInputMethod = InputMethod.MouseAndKeyboard; }

    void OnGamepadsInputGathered() { CurrentInputMethod = InputMethod.Gamepad; }

    void Start()
    {
        // Any joystick known to Unity at startup makes the gamepad the starting method. Otherwise
        // MouseAndKeyboard is assigned, which equals the default and raises no change event.
        if (Input.GetJoystickNames().Length > 0)
            CurrentInputMethod = InputMethod.Gamepad;
        else
            CurrentInputMethod = InputMethod.MouseAndKeyboard;
    }

    void Update()
    {
        // Cleared every frame, so GatheredInput describes only the current frame.
        GatheredInput = false;

        // Gamepads update before KBM. If both report activity in the same frame, the keyboard
        // handler runs last and MouseAndKeyboard is what remains, although the change event fires
        // for each switch.
        Gamepads.Update();
        KBM.Update();
        
        // A left press forces MouseAndKeyboard, raycasts from the main camera into the physics
        // scene and into the UI at the pointer, and records where the press happened.
        if (Input.GetMouseButtonDown(0))
        {
            CurrentInputMethod = InputMethod.MouseAndKeyboard;

            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            SetObject(ray);
            SetUI(ray);
            lastClickedMousePosition = Input.mousePosition;
            GatheredInput = true;
        }
        // On release the selections move into the Last* properties and the click position is
        // reset, which ends the press.
        if (Input.GetMouseButtonUp(0))
        {
            LastSelectedObject = CurrentlySelectedObject;
            LastSelectedUIElement = CurrentlySelectedUIElement;
            CurrentlySelectedObject = null;
            CurrentlySelectedUIElement = null;
            ResetLastClickedMousePosition();
        }

        // Stored last so that MouseMoved compares the next frame's pointer with this one.
        lastMousePosition = Input.mousePosition;
    }
    #endregion

    #region Getting Input
    /// <summary>
    /// The name-only overloads serve player one: the gamepad path asks PlayerIndex.One, and the
    /// keyboard path has no player at all.
    /// </summary>
    public bool GetButtonDown(string buttonName) 
    {        
        if (CurrentInputMethod == InputMethod.Gamepad)
            return Gamepads.GetButtonDown(PlayerIndex.One, buttonName);
        return KBM.GetButtonDown(buttonName);
    }

    public bool GetButtonDown(PlayerIndex player, string buttonName)
    {
        if (CurrentInputMethod == InputMethod.Gamepad)
            return Gamepads.GetButtonDown(player, buttonName);
        // Keyboard and mouse count only as player one; any other player gets false here and a zero
        // AxisData from the axis overloads.
        return player == PlayerIndex.One ? KBM.GetButtonDown(buttonName) : false;
    }

    public bool GetButtonUp(string buttonName) 
    {
        if (CurrentInputMethod == InputMethod.Gamepad)
            return Gamepads.GetButtonUp(PlayerIndex.One, buttonName);
        return KBM.GetButtonUp(buttonName);
    
    }

    public bool GetButtonUp(PlayerIndex player, string buttonName)
    {
        if (CurrentInputMethod == InputMethod.Gamepad)
            return Gamepads.GetButtonUp(player, buttonName);
        return player == PlayerIndex.One ? KBM.GetButtonUp(buttonName) : false;

    }

    public bool GetButton(string buttonName)
    {
        if (CurrentInputMethod == InputMethod.Gamepad)
            return Gamepads.GetButton(PlayerIndex.One, buttonName);
        return KBM.GetButton(buttonName);
    }

    public bool GetButton(PlayerIndex player, string buttonName)
    {
        if (CurrentInputMethod == InputMethod.Gamepad)
            return Gamepads.GetButton(player, buttonName);
        return player == PlayerIndex.One ? KBM.GetButton(buttonName) : false;
    }

    /// <summary>
    /// Returns the control's current value as it is, for example stick deflection or -1, 0 or 1
    /// from keys; an unknown name gives (0, 0).
    /// </summary>
    public InputMethodManager.AxisData GetAxis(string axisName)
    {
        if (CurrentInputMethod == InputMethod.Gamepad)
            return Gamepads.GetAxis(PlayerIndex.One, axisName);
        return KBM.GetAxis(axisName);
    }

    public InputMethodManager.AxisData GetAxis(PlayerIndex player, string axisName)
    {
        if (CurrentInputMethod == InputMethod.Gamepad)
            return Gamepads.GetAxis(player, axisName);
        return player == PlayerIndex.One ? KBM.GetAxis(axisName) : new InputMethodManager.AxisData();
    }

    /// <summary>
    /// Raw values keep only the sign of each component, so a smoothed (0.4, -0.9) becomes (1, -1).
    /// </summary>
    public InputMethodManager.AxisData GetAxisRaw(string axisName)
    {
        if (CurrentInputMethod == InputMethod.Gamepad)
            return Gamepads.GetAxisRaw(PlayerIndex.One, axisName);
        return KBM.GetAxisRaw(axisName);
    }

    public InputMethodManager.AxisData GetAxisRaw(PlayerIndex player, string axisName)
    {
        if (CurrentInputMethod == InputMethod.Gamepad)
            return Gamepads.GetAxisRaw(player, axisName);
        return player == PlayerIndex.One ? KBM.GetAxisRaw(axisName) : new InputMethodManager.AxisData();
    }
    #endregion

    #region Control Logic
    void SetObject(Ray ray)
    {
        RaycastHit hit;
        // Uses Physics.Raycast's defaults, with no length limit and the default layer mask, so the
        // nearest collider along the ray is selected.
        if (Physics.Raycast(ray, out hit))
        {
            ObjectHitData = hit;
            CurrentlySelectedObject = hit.collider.gameObject;
        }
        else
            CurrentlySelectedObject = null;
    }

    void SetUI(Ray ray)
    {
        // The UI test uses the screen-space pointer position through the current EventSystem and
        // fills the shared UIElementHitsData list, which UIElementHitData reads later.
        PointerEventData pointerData = new PointerEventData(EventSystem.current);
        pointerData.position = Input.mousePosition;
        EventSystem.current.RaycastAll(pointerData, UIElementHitsData);

        // The event system sorts its raycast results, so index 0 is taken as the frontmost
        // element; with no hits the selection becomes null.
        CurrentlySelectedUIElement = UIElementHitsData.Count > 0 ? UIElementHitsData[0].gameObject : null;
    }

    /// <summary>
    /// Sets all three components to 9999, which MouseClickPositionMoved then compares against while
    /// no press is active.
    /// </summary>
    void ResetLastClickedMousePosition() { lastClickedMousePosition.x = lastClickedMousePosition.y = lastClickedMousePosition.z = 9999; }

    #endregion
    #region KeyboardMouse

    /// <summary>
    /// Created with the manager, before Awake; their control arrays stay null until Awake loads
    /// them.
    /// </summary>
    public KeyboardInputManager KBM { get; private set; } = new KeyboardInputManager();
    public GamepadInputManager Gamepads { get; private set; } = new GamepadInputManager();

    /// <summary>
    /// Base for one device family. It holds a name-sorted array of controls, refreshes them each
    /// frame, and raises OnInputGathered at most once per frame when any control reports activity.
    /// </summary>
    public abstract class InputMethodManager
    {
        #region Structs

        /// <summary>
        /// Two-component value; the default (0, 0) is what the lookups return for names they cannot
        /// resolve.
        /// </summary>
        public struct AxisData
        {
            public AxisData(float x, float y) { X = x; Y = y; }
            public float X { get; internal set; }
            public float Y { get; internal set; }

            public bool IsZero { get { return X == 0 && Y == 0; } }

            /// <summary>
            /// Maps each component to its sign: a negative value gives -1, a positive one gives 1
            /// and zero stays 0, so (0.2, 0) becomes (1, 0).
            /// </summary>
            public AxisData Raw()
            {
                float rawX, rawY;
                rawX = X;
                rawY = Y;

                if (rawX < 0) rawX = -1;
                else if (rawX > 0) rawX = 1;
                if (rawY < 0) rawY = -1;
                else if (rawY > 0) rawY = 1;
                return new AxisData(rawX, rawY);
            }

            public override string ToString()
            {
                return "X: " + X + " Y: " + Y;
            }
        }
        #endregion

        #region Control Classes

        /// <summary>
        /// A named input whose per-frame refresh is the UpdateStates delegate that each concrete
        /// constructor attaches. Ordering by name is what lets the arrays be sorted and
        /// binary-searched.
        /// </summary>
        public abstract class Control : IComparable<Control>
        {
            protected InputMethodManager.Control.UpdateStatesAction UpdateStates;
            protected string name;
            protected GamepadInputManager input = Manager.InputInfo.Gamepads;
            public string Name { get { return name; } }

            /// <summary>
            /// With no delegate attached, Update does nothing and the control keeps its initial
            /// state.
            /// </summary>
            public void Update()
            {
                if (UpdateStates != null)
                    UpdateStates();
            }

            /// <summary>
            /// Compares names with string.CompareTo, the same comparison FindControl_Recursive
            /// uses, so sort order and search order agree; a null argument throws instead of being
            /// ordered.
            /// </summary>
            public int CompareTo(Control other)
            {

                if (other != null)
                    return name.CompareTo(other.name);
                else
                    throw new ArgumentException("Object is not a Control");
            }

            protected delegate void UpdateStatesAction();
        }

        /// <summary>
        /// Adds the player index whose pad snapshot the control's bindings read.
        /// </summary>
        public abstract class MultiplayerControl : Control
        {
            #region Fields
            protected PlayerIndex assignedIndex;
            #endregion

            #region Properties
            /// <summary>
            /// Reads the snapshot PlayerInput.Update wrote into the gamepad manager this frame, so
            /// controls must refresh after the PlayerInput objects. Indices other than One and Two
            /// get a default GamePadState.
            /// </summary>
            protected GamePadState AssignedState
            {
                get
                {
                    switch (assignedIndex)
                    {
                        case PlayerIndex.One:
                            return Manager.InputInfo.Gamepads.PlayerState;
                        case PlayerIndex.Two:
                            return Manager.InputInfo.Gamepads.BuddyState;
                        default:
                            return new GamePadState();
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// Tracks a primary binding and an alternate binding; each property is true if either
        /// binding satisfies it.
        /// </summary>
        public class Button : Control
        {
            #region Fields
            protected ButtonState pos, altPos, prevPos, prevAltPos;
            #endregion

            #region Properties
            public bool Pressed { get { return pos == ButtonState.Pressed || altPos == ButtonState.Pressed; } }

            /// <summary>
            /// True if either binding is up, so once refreshed, a control with one binding held and
            /// the other unbound reads both Pressed and Released.
            /// </summary>
            public bool Released { get { return pos == ButtonState.Released || altPos == ButtonState.Released; } }

            /// <summary>
            /// Down is true only in the frame a binding goes from Released to Pressed, for example
            /// prevPos Released and pos Pressed; Up is true only in the frame of the reverse
            /// change.
            /// </summary>
            public bool Down { get { return (pos == ButtonState.Pressed && prevPos == ButtonState.Released) || (altPos == ButtonState.Pressed && prevAltPos == ButtonState.Released); } }

            public bool Up { get { return (pos == ButtonState.Released && prevPos == ButtonState.Pressed) || (altPos == ButtonState.Released && prevAltPos == ButtonState.Pressed); } }
            #endregion
        }

        /// <summary>
        /// Same edge logic as Button, but built on MultiplayerControl so its bindings read the
        /// assigned player's pad snapshot.
        /// </summary>
        public class MultiplayerButton : MultiplayerControl
        {
            #region Fields
            protected ButtonState pos, altPos, prevPos, prevAltPos;
            #endregion

            #region Properties
            public bool Pressed { get { return pos == ButtonState.Pressed || altPos == ButtonState.Pressed; } }

            public bool Released { get { return pos == ButtonState.Released || altPos == ButtonState.Released; } }

            public bool Down { get { return (pos == ButtonState.Pressed && prevPos == ButtonState.Released) || (altPos == ButtonState.Pressed && prevAltPos == ButtonState.Released); } }

            public bool Up { get { return (pos == ButtonState.Released && prevPos == ButtonState.Pressed) || (altPos == ButtonState.Released && prevAltPos == ButtonState.Pressed); } }
            #endregion
        }

        /// <summary>
        /// Treats an analog value as a button that counts as pressed once its distance from zero
        /// reaches activation, on either side.
        /// </summary>
        public class AxisButton : Control
        {
            #region Fields
            protected float activation;
            protected float value;
            protected float prevValue;
            #endregion

            #region Properties
            /// <summary>
            /// The sign of value picks the threshold: with activation 0.5, both 0.6 and -0.6 are
            /// pressed and 0.4 and -0.4 are not; a value of 0 uses the positive branch.
            /// </summary>
            public bool Pressed { get { return value < 0 ? value <= -activation : value >= activation; } }

            public bool Released { get { return value < 0 ? value > -activation : value < activation; } }

            /// <summary>
            /// Down needs prevValue short of the threshold on its own side, for example prev 0.2
            /// and now 0.7 with activation 0.5; Up needs prev at or past the threshold and the
            /// current value short of it.
            /// </summary>
            public bool Down { get { return Pressed && (prevValue < 0 ? prevValue > -activation : prevValue < activation); } }

            public bool Up { get { return Released && (prevValue < 0 ? prevValue <= -activation : prevValue >= activation); } }
            #endregion
        }

        /// <summary>
        /// Same threshold logic as AxisButton, reading the assigned player's pad.
        /// </summary>
        public class MultiplayerAxisButton : MultiplayerControl
        {
            #region Fields
            protected float activation;
            protected float value, prevValue;
            #endregion

            #region Properties
            public bool Pressed { get { return value < 0 ? value <= -activation : value >= activation; } }

            public bool Released { get { return value < 0 ? value > -activation : value < activation; } }

            public bool Down { get { return Pressed && (prevValue < 0 ? prevValue > -activation : prevValue < activation); } }

            public bool Up { get { return Released && (prevValue < 0 ? prevValue <= -activation : prevValue >= activation); } }
            #endregion
        }

        /// <summary>
        /// Exposes the two-component value its UpdateStates delegate writes each frame.
        /// </summary>
        public class Axis : Control
        {
            #region Fields
            protected AxisData axisData;
            #endregion

            #region Properties

            public float X { get { return axisData.X; } }

            public float Y { get { return axisData.Y; } }

            public AxisData Data { get { return axisData; } }

            #endregion
        }

        public class MultiplayerAxis : MultiplayerControl
        {
            #region Fields
            protected AxisData axisData;
            #endregion

            #region Properties

            public float X { get { return axisData.X; } }

            public float Y { get { return axisData.Y; } }

            public AxisData Data { get { return axisData; } }

            #endregion
        }

        #endregion

        #region Fields
        public delegate void InputGatheredAction();
        public event InputGatheredAction OnInputGathered;
        /// <summary>
        /// Must be sorted by name before FindControl searches it; LoadControls sorts it after
        /// filling it.
        /// </summary>
        protected InputMethodManager.Control[] controls;
        #endregion

        #region Properties
        bool inputGathered;
        /// <summary>
        /// Stops the event from firing more than once per frame when several controls report
        /// activity.
        /// </summary>
        bool onInputGatheredInvokedThisFrame;
        public bool InputGathered
        {
            get { return inputGathered; }
            protected set
            {
                inputGathered = value;
                // Only the first true assignment after Update's reset raises the event; later true
                // assignments in the same frame, and any false assignment, raise nothing.
                if (value && !onInputGatheredInvokedThisFrame)
                {
                    onInputGatheredInvokedThisFrame = true;
                    if (OnInputGathered != null)
                        OnInputGathered();
                }
            }
        }
        #endregion

        #region Unity Functions
        public abstract void Awake();

        /// <summary>
        /// Both flags are cleared before controls refresh, so activity found during this refresh
        /// can raise OnInputGathered again. skipUpdateControls lets a caller do other work first
        /// and refresh the controls itself.
        /// </summary>
        public void Update(bool skipUpdateControls)
        {
            InputGathered = false;
            onInputGatheredInvokedThisFrame = false;
            if (!skipUpdateControls)
                UpdateControls();
        }
        #endregion

        #region Gathering Inputs
        /// <summary>
        /// These name-only lookups recognise only the base Button, AxisButton and Axis types, which
        /// the keyboard controls derive from. Gamepad controls derive from the multiplayer types
        /// and are read through GamepadInputManager's player-indexed overloads. Unknown names give
        /// false.
        /// </summary>
        public bool GetButton(string buttonName)
        {
            Control control = FindControl(controls, buttonName);
            Button button = control as Button;
            AxisButton axisButton = control as AxisButton;
            if (button != null)
                return button.Pressed;
            else if (axisButton != null)
                return axisButton.Pressed;
            else
                return false;
        }

        public bool GetButtonDown(string buttonName)
        {
            Control control = FindControl(controls, buttonName);
            Button button = control as Button;
            AxisButton axisButton = control as AxisButton;
            if (button != null)
                return button.Down;
            else if (axisButton != null)
                return axisButton.Down;
            else
                return false;
        }

        public bool GetButtonUp(string buttonName)
        {
            Control control = FindControl(controls, buttonName);
            Button button = control as Button;
            AxisButton axisButton = control as AxisButton;
            if (button != null)
                return button.Up;
            else if (axisButton != null)
                return axisButton.Up;
            else
                return false;
        }

        /// <summary>
        /// Unknown names, or names of non-axis controls, give a zero AxisData.
        /// </summary>
        public AxisData GetAxis(string axisName)
        {
            Control control = FindControl(controls, axisName);
            Axis axis = control as Axis;

            if (axis != null)
                return axis.Data;
            else
                return new AxisData();
        }

        public AxisData GetAxisRaw(string axisName)
        {
            Control control = FindControl(controls, axisName);
            Axis axis = control as Axis;

            if (axis != null)
                return axis.Data.Raw();
            else
                return new AxisData();
        }
        #endregion

        /// <summary>
        /// Does nothing when loading never produced an array.
        /// </summary>
        protected virtual void UpdateControls()
        {
            if (controls != null)
                foreach (Control c in controls)
                    c.Update();
        }

        #region Buttons Algorithms
        /// <summary>
        /// Each subclass reads its own section of the input file into controls.
        /// </summary>
        protected abstract void LoadControls();
        #endregion

        #region Quick Sort
        /// <summary>
        /// Sorts the array in place by name, which FindControl's binary search relies on.
        /// </summary>
        protected void SortControls(Control[] controls)
        {
            SortControls_Recursive(controls, 0, controls.Length - 1);
        }

        /// <summary>
        /// Partitions around the middle element: i moves past names below the pivot, j moves back
        /// past names above it, and pairs out of place are swapped until the two indices cross.
        /// Both sides are then sorted. For [C, A, B], pivot A swaps to give [A, C, B], and the
        /// recursion on [C, B] swaps again to give [A, B, C].
        /// </summary>
        void SortControls_Recursive(IComparable<Control>[] elements, int left, int right)
        {
            int i = left;
            int j = right;
            // The pivot is kept as an element, not an index, so the swaps below do not change what
            // is compared against.
            IComparable<Control> pivot = elements[(left + right) / 2];

            while (i <= j)
            {
                #region compareTo
                while (elements[i].CompareTo(pivot as Control) < 0) { i++; }
                while (elements[j].CompareTo(pivot as Control) > 0) { j--; }
                #endregion

                if (i <= j)
                {
                    IComparable<Control> iVal = elements[i];
                    elements[i] = elements[j];
                    elements[j] = iVal;

                    i++;
                    j--;
                }
            }

            if (left < j)
                SortControls_Recursive(elements, left, j);
            if (i < right)
                SortControls_Recursive(elements, i, right);
        }

        /// <summary>
        /// Binary search over a name-sorted array that returns null for a name that is not present.
        /// For example, in [A, B, C] a search for C checks B at mid 1 and then finds C at mid 2.
        /// </summary>
        public Control FindControl(Control[] controls, string name)
        {
            return FindControl_Recursive(controls, name, 0, controls.Length - 1);
        }

        Control FindControl_Recursive(Control[] controls, string name, int left, int right)
        {
            // An empty range means the name is not in the array.
            if (left > right)
                return null;
            int mid = (left + right) / 2;
            if (controls[mid].Name.CompareTo(name) < 0)
                return FindControl_Recursive(controls, name, mid + 1, right);
            else if (controls[mid].Name.CompareTo(name) > 0)
                return FindControl_Recursive(controls, name, left, mid - 1);
            else
                return controls[mid];
        }
        #endregion
    }

    /// <summary>
    /// Keeps two parallel control sets built from the same XML nodes: controls for player one and
    /// buddyControls for player two.
    /// </summary>
    public class GamepadInputManager : InputMethodManager
    {
        #region Fields

        /// <summary>
        /// Fixed at two pads, so NumPlayers is at most 2 and only indices One and Two are ever
        /// polled.
        /// </summary>
        PlayerInput[] inputs = new PlayerInput[]
        {
            new PlayerInput(PlayerIndex.One),
            new PlayerInput(PlayerIndex.Two)
        };
        #endregion

        #region Properties
        /// <summary>
        /// Written by PlayerInput.Update each frame and read by each multiplayer control's
        /// AssignedState.
        /// </summary>
        public GamePadState PlayerState { get; private set; }
        public GamePadState BuddyState { get; private set; }

        public int NumPlayers
        {
            get
            {
                int numPlayers = 0;
                foreach (PlayerInput pi in inputs)
                    if (pi.IsConnected)
                        numPlayers += 1;
                return numPlayers;
            }
        }

        #endregion

        InputMethodManager.Control[] buddyControls;

        #region Unity Functions
        public override void Awake()
        {
            LoadControls();
        }

        /// <summary>
        /// Order matters. Pads are polled first so the snapshots are current, then the activity
        /// flags are reset without a refresh, then both control sets refresh against the new
        /// snapshots and may raise OnInputGathered.
        /// </summary>
        public void Update()
        {
            //Get player input
            foreach (PlayerInput pi in inputs)
                pi.Update();

            //Get inputs
            Update(true);

            //Update button state
            UpdateControls();
        }
        #endregion

        #region Buttons Algorithms
        protected override void LoadControls()
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver, loading the document does not fetch external resources it
            // references.
            doc.XmlResolver = null;
            try
            {
                doc.Load(Manager.Files.DefaultInputFilePath);
                List<Control> controls = new List<Control>();
                List<Control> buddyControls = new List<Control>();
                // Each recognised child yields two controls with the same name, one for each
                // player; other node names are skipped. Any exception while reading or building
                // ends loading silently, and one thrown before the arrays are assigned leaves them
                // unset.
                foreach (XmlNode node in doc.SelectSingleNode("//input/gamepad").ChildNodes)
                {
                    if (node.Name == "button")
                    {
                        controls.Add(new Button(PlayerIndex.One, node));
                        buddyControls.Add(new Button(PlayerIndex.Two, node));
                    }
                    else if (node.Name == "axisButton")
                    {
                        controls.Add(new AxisButton(PlayerIndex.One, node));
                        buddyControls.Add(new AxisButton(PlayerIndex.Two, node));
                    }
                    else if (node.Name == "axis")
                    {
                        controls.Add(new Axis(PlayerIndex.One, node));
                        buddyControls.Add(new Axis(PlayerIndex.Two, node));
                    }
                }
                this.controls = controls.ToArray();
                this.buddyControls = buddyControls.ToArray();
                SortControls(this.controls);
                SortControls(this.buddyControls);
            }
            catch (Exception){}
        }

        /// <summary>
        /// Refreshes player one's controls through the base class, then player two's.
        /// </summary>
        protected override void UpdateControls()
        {
            base.UpdateControls();
            if (buddyControls != null)
                foreach (Control c in buddyControls)
                    c.Update();
        }

        /// <summary>
        /// Player One searches controls and Player Two searches buddyControls; any other index
        /// finds nothing and returns false. In this class, Button, AxisButton and Axis refer to the
        /// gamepad types nested below.
        /// </summary>
        public bool GetButton(PlayerIndex player, string buttonName)
        {
            Control control = null;
            switch (player)
            {
                case PlayerIndex.One:
                    control = FindControl(controls, buttonName);
                    break;
                case PlayerIndex.Two:
                    control = FindControl(buddyControls, buttonName);
                    break;
            }
            Button button = control as Button;
            AxisButton axisButton = control as AxisButton;
            if (button != null)
                return button.Pressed;
            else if (axisButton != null)
                return axisButton.Pressed;
            else
                return false;
        }

        public bool GetButtonDown(PlayerIndex player, string buttonName)
        {
            Control control = null;
            switch (player)
            {
                case PlayerIndex.One:
                    control = FindControl(controls, buttonName);
                    break;
                case PlayerIndex.Two:
                    control = FindControl(buddyControls, buttonName);
                    break;
            }
            Button button = control as Button;
            AxisButton axisButton = control as AxisButton;
            if (button != null)
                return button.Down;
            else if (axisButton != null)
                return axisButton.Down;
            else
                return false;
        }

        public bool GetButtonUp(PlayerIndex player, string buttonName)
        {
            Control control = null;
            switch (player)
            {
                case PlayerIndex.One:
                    control = FindControl(controls, buttonName);
                    break;
                case PlayerIndex.Two:
                    control = FindControl(buddyControls, buttonName);
                    break;
            }
            Button button = control as Button;
            AxisButton axisButton = control as AxisButton;
            if (button != null)
                return button.Up;
            else if (axisButton != null)
                return axisButton.Up;
            else
                return false;
        }

        /// <summary>
        /// Same player routing as GetButton; an unknown name, a non-axis control or an unsupported
        /// player gives (0, 0).
        /// </summary>
        public AxisData GetAxis(PlayerIndex player, string axisName)
        {
            Control control = null;
            switch (player)
            {
                case PlayerIndex.One:
                    control = FindControl(controls, axisName);
                    break;
                case PlayerIndex.Two:
                    control = FindControl(buddyControls, axisName);
                    break;
            }
            Axis axis = control as Axis;


            if (axis != null)
                return axis.Data;
            else
                return new AxisData();

        }

        /// <summary>
        /// Like GetAxis for the player, with each component reduced to -1, 0 or 1 by Raw.
        /// </summary>
        public AxisData GetAxisRaw(PlayerIndex player, string axisName)
        {
            Control control = null;
            switch (player)
            {
                case PlayerIndex.One:
                    control = FindControl(controls, axisName);
                    break;
                case PlayerIndex.Two:
                    control = FindControl(buddyControls, axisName);
                    break;
            }
            Axis axis = control as Axis;

            if (axis != null)
                return axis.Data.Raw();
            else
                return new AxisData();
        }
        #endregion

        /// <summary>
        /// Polls one pad index through GamePad.GetState and publishes the result as that player's
        /// shared snapshot in the gamepad manager.
        /// </summary>
        public class PlayerInput
        {
            #region Fields
            bool playerIndexSet;
            PlayerIndex playerIndex;
            GamePadState state;
            GamePadState prevState;
            #endregion

            #region Constructor
            public PlayerInput(PlayerIndex playerIndex) { this.playerIndex = playerIndex; }
            #endregion

            #region Properties
            public GamePadState State { get { return state; } }
            public bool IsConnected { get { return state.IsConnected; } }
            public PlayerIndex PlayerIndex { get { return playerIndex; } }
            #endregion

            #region Update
            public void Update()
            {
                if (!playerIndexSet || !prevState.IsConnected)
                {
                    if (GamePad.GetState(playerIndex).IsConnected)
                        playerIndexSet = true;
                }

                // Keeps the previous snapshot before reading the new one.
                prevState = state;
                state = GamePad.GetState(playerIndex);

                // Published through Manager.InputInfo.Gamepads so the multiplayer controls see it
                // through AssignedState.
                if (playerIndex == PlayerIndex.One) Manager.InputInfo.Gamepads.PlayerState = this.state;
                else if (playerIndex == PlayerIndex.Two) Manager.InputInfo.Gamepads.BuddyState = this.state;
            }
            #endregion
        }

        public class Button : MultiplayerButton
        {
            /// <summary>
            /// pos and altPos are optional XInput button names, and a missing one reads as Released
            /// every frame. Any press marks gamepad input as gathered, which can switch the input
            /// method to Gamepad.
            /// </summary>
            public Button(PlayerIndex p, XmlNode n)
            {
                assignedIndex = p;
                name = n.Attributes["name"].Value;
                string posString = n.Attributes["pos"] != null ? n.Attributes["pos"].Value : null;
                string altPosString = n.Attributes["altPos"] != null ? n.Attributes["altPos"].Value : null;
                UpdateStates += () =>
                {
                    prevPos = pos;
                    prevAltPos = altPos;
                    pos = GetButtonState(AssignedState, posString);
                    altPos = GetButtonState(AssignedState, altPosString);
                    if (pos == ButtonState.Pressed || altPos == ButtonState.Pressed)
                        Manager.InputInfo.Gamepads.InputGathered = true;
                };
            }

            /// <summary>
            /// Null, empty or unrecognised names give Released.
            /// </summary>
            public static ButtonState GetButtonState(GamePadState state, string controlName)
            {
                if (controlName == null || controlName == string.Empty)
                    return ButtonState.Released;
                switch(controlName)
                {
                    case "A":
                        return state.Buttons.A;
                    case "B":
                        return state.Buttons.B;
                    case "X":
                        return state.Buttons.X;
                    case "Y":
                        return state.Buttons.Y;
                    case "DPad_Up":
                        return state.DPad.Up;
                    case "DPad_Right":
                        return state.DPad.Right;
                    case "DPad_Down":
                        return state.DPad.Down;
                    case "DPad_Left":
                        return state.DPad.Left;
                    case "Start":
                        return state.Buttons.Start;
                    case "Back":
                        return state.Buttons.Back;
                    case "Guide":
                        return state.Buttons.Guide;
                    case "LeftShoulder":
                        return state.Buttons.LeftShoulder;
                    case "RightShoulder":
                        return state.Buttons.RightShoulder;
                    case "LeftStick":
                        return state.Buttons.LeftStick;
                    case "RightStick":
                        return state.Buttons.RightStick;
                    default:
                        return ButtonState.Released;
                }
            }
        }

        public class AxisButton : MultiplayerAxisButton
        {
            //What string should point to a button and how responsive it should be to being pressed.
            public AxisButton(PlayerIndex p, XmlNode n)
            {
                assignedIndex = p;
                name = n.Attributes["name"].Value;
                // activation is required and is parsed with float.Parse; a missing attribute or
                // text that cannot be parsed throws and ends LoadControls.
                activation = float.Parse(n.Attributes["activation"].Value);
                string posString = n.Attributes["pos"] != null ? n.Attributes["pos"].Value : null;
                string altPosString = n.Attributes["altPos"] != null ? n.Attributes["altPos"].Value : null;
                UpdateStates += () =>
                {
                    prevValue = value;
                    float posValue = 0;
                    float altValue = 0;
                    if (posString != null && posString != string.Empty)
                        posValue = Axis.GetAxis(AssignedState, posString);
                    if (altPosString != null && altPosString != string.Empty)
                        altValue = Axis.GetAxis(AssignedState, altPosString);
                    // The two bound values combine as the length of a vector, so the value is
                    // never negative and only the positive threshold applies: pos 0.3 and altPos
                    // 0.4 give 0.5, which is pressed at activation 0.5.
                    value = Mathf.Sqrt(Mathf.Pow(posValue, 2) + Mathf.Pow(altValue, 2));
                    // Any non-zero value, even one below activation, counts as gamepad activity.
                    if (value != 0)
                        Manager.InputInfo.Gamepads.InputGathered = true;
                };
            }
        }

        public class Axis : MultiplayerAxis
        {
            public Axis(PlayerIndex p, XmlNode n)
            {
                assignedIndex = p;
                name = n.Attributes["name"].Value;
                string xString = n.Attributes["horizontal"] != null ? n.Attributes["horizontal"].Value : null;
                string yString = n.Attributes["vertical"] != null ? n.Attributes["vertical"].Value : null;
                UpdateStates += () =>
                {
                    // Horizontal and vertical each read one named stick axis or trigger, and a
                    // missing name gives 0; any non-zero component counts as gamepad activity.
                    axisData.X = GetAxis(AssignedState, xString);
                    axisData.Y = GetAxis(AssignedState, yString);
                    if (X != 0 || Y != 0)
                        Manager.InputInfo.Gamepads.InputGathered = true;
                };
            }

            /// <summary>
            /// Null, empty or unrecognised names give 0.
            /// </summary>
            public static float GetAxis(GamePadState state, string controlName)
            {
                if (controlName == null || controlName == string.Empty)
                    return 0;
                switch(controlName)
                {
                    case "ThumbSticks_Left_X":
                        return state.ThumbSticks.Left.X;
                    case "ThumbSticks_Left_Y":
                        return state.ThumbSticks.Left.Y;
                    case "ThumbSticks_Right_X":
                        return state.ThumbSticks.Right.X;
                    case "ThumbSticks_Right_Y":
                        return state.ThumbSticks.Right.Y;
                    case "Triggers_Left":
                        return state.Triggers.Left;
                    case "Triggers_Right":
                        return state.Triggers.Right;
                    default:
                        return 0;
                }
            }
        }
    }

    /// <summary>
    /// Keyboard-and-mouse controls that read directly from Unity's Input class, with no player
    /// index.
    /// </summary>
    public class KeyboardInputManager : InputMethodManager
    {
        public override void Awake()
        {
            LoadControls();
        }

        /// <summary>
        /// Pointer position from the previous Update, used to detect mouse movement as activity.
        /// </summary>
        Vector3 prevMousePosition;

        public void Update()
        {
            // Resets the flags and refreshes the controls first. Mouse movement then counts as
            // activity even with no button pressed, and it shows the cursor that the gamepad path
            // hides.
            Update(false);
            if (Input.mousePosition != prevMousePosition)
            {
                Manager.InputInfo.KBM.InputGathered = true;
                Cursor.visible = true;
            }

            prevMousePosition = Input.mousePosition;
        }

        #region Buttons Algorithms
        protected override void LoadControls()
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            try
            {
                doc.Load(Manager.Files.DefaultInputFilePath);
                List<Control> controls = new List<Control>();
                // Only button and axis nodes are read from the kbm section; any other node name is
                // skipped.
                foreach (XmlNode node in doc.SelectSingleNode("//input/kbm").ChildNodes)
                {
                    if (node.Name == "button")
                        controls.Add(new Button(node));
                    else if (node.Name == "axis")
                        controls.Add(new Axis(node));
                }
                this.controls = controls.ToArray();
                SortControls(this.controls);
            }
            catch (Exception) { }
        }
        #endregion

        #region Update
        static KeyCode GetKeyCode(string keyName)
        {
            // Enum.Parse is case-sensitive here and throws for a name that is not a KeyCode
            // member.
            return (KeyCode)Enum.Parse(typeof(KeyCode), keyName);
        }
        #endregion

        public class Button : InputMethodManager.Button
        {
            public Button(XmlNode n)
            {
                name = n.Attributes["name"].Value;
                string posString = n.Attributes["pos"] != null ? n.Attributes["pos"].Value : null;
                // Reads the bindings once at construction, so the first refresh compares against
                // the state read during loading.
                if (posString != null)
                    pos = GetButtonState(posString);
                string altPosString = n.Attributes["altPos"] != null ? n.Attributes["altPos"].Value : null;
                if (altPosString != null)
                    altPos = GetButtonState(altPosString);
                UpdateStates += () =>
                {
                    prevPos = pos;
                    prevAltPos = altPos;
                    pos = GetButtonState(posString);
                    altPos = GetButtonState(altPosString);
                    if (pos == ButtonState.Pressed || altPos == ButtonState.Pressed) 
                        Manager.InputInfo.KBM.InputGathered = true;
                };
            }

            public static ButtonState GetButtonState(string controlName)
            {
                if (controlName == null || controlName == string.Empty) return ButtonState.Released;
                // Any name containing Mouse is treated as a mouse button. Only Mouse_Left,
                // Mouse_Right and Mouse_Middle map, to buttons 0, 1 and 2, and other such names
                // read Released without reaching Enum.Parse.
                if (controlName.Contains("Mouse"))
                {
                    switch (controlName)
                    {
                        case "Mouse_Left":
                            return Input.GetMouseButton(0) ? ButtonState.Pressed : ButtonState.Released;
                        case "Mouse_Right":
                            return Input.GetMouseButton(1) ? ButtonState.Pressed : ButtonState.Released;
                        case "Mouse_Middle":
                            return Input.GetMouseButton(2) ? ButtonState.Pressed : ButtonState.Released;
                        default:
                            return ButtonState.Released;
                    }
                }
                else if (Input.GetKey(GetKeyCode(controlName))) return ButtonState.Pressed;
                return ButtonState.Released;
            }
        }

        public class Axis : InputMethodManager.Axis
        {

            public Axis(XmlNode n)
            {
                name = n.Attributes["name"].Value;
                // All four attributes are required; a missing one throws while loading.
                string xPos = n.Attributes["horizontalPos"].Value;
                string xNeg = n.Attributes["horizontalNeg"].Value;
                string yPos = n.Attributes["verticalPos"].Value;
                string yNeg = n.Attributes["verticalNeg"].Value;
                UpdateStates += () =>
                {
                    axisData.X = GetAxis(xPos, xNeg);
                    axisData.Y = GetAxis(yPos, yNeg);
                    if (X != 0 || Y != 0)
                        Manager.InputInfo.KBM.InputGathered = true;
                };
            }

            /// <summary>
            /// Each held key adds its sign: the positive key alone gives 1, the negative key alone
            /// gives -1, and both or neither give 0. If either name is null or empty, the result is
            /// 0 even when the other key is held.
            /// </summary>
            public static float GetAxis(string controlPosName, string controlNegName)
            {
                if (controlPosName == null || controlPosName == string.Empty || controlNegName == null || controlNegName == string.Empty) return 0;
                float positive = 0, negative = 0;
                if (Input.GetKey(GetKeyCode(controlPosName))) positive = 1;
                if (Input.GetKey(GetKeyCode(controlNegName))) negative = -1;
                return positive + negative;
            }
        }
    }
    #endregion
}
