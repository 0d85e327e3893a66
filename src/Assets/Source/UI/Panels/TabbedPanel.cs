using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// Represents a panel that has tabs that switch between the fields on the panel.
/// </summary>
public class TabbedPanel : Panel
{
	/// <summary>
	/// The area where the contents of the tabs will go when a tab is selected. This game object will be parented to the tab's content when the tab is selected.
	/// </summary>
	[Tooltip("The area where the contents of the tabs will go when a tab is selected. This game object will be parented to the tab's content when the tab is selected.")]
	public GameObject panelContent;
	[Tooltip("All the tabs this panel can have. Contains all their data.")]
	public Tab[] tabs;
	protected Tab currentTab;

	public delegate void TabChangedAction();
	public event TabChangedAction OnTabChanged;

	protected Tab CurrentTab
	{
		get
		{
			return currentTab;
		}
		set
		{
			// The old tab is hidden before the new one is shown, so at most one tab's content is
			// active. Reassigning the same tab hides and reshows it and still raises OnTabChanged.
			if (currentTab != null)
			{
				currentTab.Hide();
			}

			currentTab = value;

			if (currentTab != null)
			{
				currentTab.Show();
			}

			if (OnTabChanged != null)
			{
				OnTabChanged();
			}
		}
	}

	#region EMB

	protected override void Awake()
	{
		base.Awake();

		// Panel must be set before any click, because the listener added in Initialize uses it.
		// Each call to Initialize adds another listener, so it should run once per tab.
		foreach (Tab t in tabs)
		{
			t.Panel = this;
			t.Initialize();
			t.Hide();
		}
	}

	protected override void Start()
	{
		base.Start();

		// With an empty tabs array every content stays hidden and OnTabChanged is never raised.
		if (tabs.Length > 0)
		{
			// This runs after base.Start, so a gamepad selection from the first tab overrides the
			// panel's own firstSelected.
			CurrentTab = tabs[0];
		}
	}

	#endregion
	/// <summary>
	/// Represents the tab clickers and what content is wihtin their tabs.
	/// </summary>
	[Serializable]
	public class Tab
	{
		public TabbedPanel Panel
		{
			get; set;
		}
		/// <summary>
		/// The name for the tab. This should be used for code and not for displaying to the user, as localized strings aren't supported.
		/// </summary>
		[Tooltip("The name for the tab. This should be used for code and not for displaying to the user, as localized strings aren't supported.")]
		public string name;
		/// <summary>
		/// What selectable is selected whenever this tab is made the current one.
		/// </summary>
		[Tooltip("What selectable is selected whenever this tab is made the current one.")]
		public Selectable firstSelected;
		/// <summary>
		/// The button that, when clicked, shows this tab's content. No need to tell the button to show the tab's content on click, the listener is automatically added.
		/// </summary>
		[Tooltip("The button that, when clicked, shows this tab's content. No need to tell the button to show the tab's content on click, the listener is automatically added.")]
		public Button showsContent;
		/// <summary>
		/// The game object that holds all of the tab's contents. The game object should always be on the panel, as hiding and showing the content is just setting its active status.
		/// </summary>
		[Tooltip("The game object that holds all of the tab's contents. The game object should always be on the panel, as hiding and showing the content is just setting its active status.")]
		public GameObject content;

		public void Initialize()
		{
			showsContent.onClick.AddListener(() => { Panel.CurrentTab = this; });
		}

		public void Show()
		{
			content.SetActive(true);
			if (firstSelected != null && Manager.InputInfo.CurrentInputMethod == InputManager.InputMethod.Gamepad)
			{
				Manager.UI.EventSystem.SetSelectedGameObject(firstSelected.gameObject);
			}
		}

		public void Hide()
		{
			content.SetActive(false);
		}
	}


}
