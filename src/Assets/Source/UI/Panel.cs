using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Represents what a user can see and interact with when a UI is open.
/// Classes that derive from Panel represent
/// different parts of a UI.
/// Panels can be paired with other panels.
/// </summary>
public class Panel : MonoBehaviour
{
	[Tooltip("How the panel reacts with other panels.")]
	public PanelType type;

	[Tooltip("Pressing the Cancel button should close the currently active panel, but if this panel shouldn't be able to be closed that way, check this box.")]
	public bool canBeRemovedWithCancelButton;

	[Tooltip("If there are selectables on the panel, drop the selectable that will be the entry point for controller navigation of the UI. Otherwise, ignore this.")]
	public Selectable firstSelected;

	public event RemovedWithCancelAction OnRemovedWithCancel;

	public RectTransform RectTransform
	{
		get { return transform as RectTransform; }
	}

	public bool IsOpen
	{
		get { return gameObject.activeInHierarchy; }
	}

	public bool IsOverlay
	{
		get { return type == PanelType.Overlay; }
	}

	public bool IsSolo
	{
		get { return type == PanelType.Solo; }
	}

	public Selectable CurrentlySelected
	{
		get; internal set;
	}
	
	private List<Panel> affectedPanels;

	protected virtual void Awake()
	{
		affectedPanels = new List<Panel>();

		if (IsSolo)
		{
			// A solo panel closes every other open panel tagged "Panel" and remembers them so
			// Close or destruction can reopen them. The list is filled only here, so overlays
			// never affect other panels.
			foreach (GameObject go in GameObject.FindGameObjectsWithTag("Panel"))
			{
				if (go != gameObject)
				{
					// Every object with the "Panel" tag must carry a Panel component, because the
					// result is used without a null check.
					Panel panel = go.GetComponent<Panel>();
					if (panel.IsOpen)
					{
						affectedPanels.Add(panel);
						affectedPanels[affectedPanels.Count - 1].Close();
					}
				}
			}
		}
	}

	protected virtual void Start()
	{
		// Controller focus is only set for gamepad input, so mouse users start with nothing
		// selected.
		if (firstSelected != null && Manager.InputInfo.CurrentInputMethod == InputManager.InputMethod.Gamepad)
		{
			Manager.UI.EventSystem.SetSelectedGameObject(firstSelected.gameObject);
		}
	}

	/// <summary>
	/// Set the game object inactive, and opens all other panels that this
	/// panel shut down.
	/// </summary>
	public virtual void Close()
	{
		// The panel is hidden before the panels it displaced are reopened.
		gameObject.SetActive(false);
		OpenAffectedPanels();
	}

	/// <summary>
	/// Closes all other panels that this panel needs to shut down, and
	/// sets the game object active.
	/// </summary>
	public virtual void Open()
	{
		// This recloses only the panels recorded in Awake. Panels opened after this one was
		// created are left alone.
		gameObject.SetActive(true);
		CloseAffectedPanels();
	}

	/// <summary>
	/// Destroys this panel completely.
	/// </summary>
	public virtual void Remove()
	{
		// The cancel event fires only when Cancel went down this frame, so calling Remove from
		// other code does not raise it.
		if (Manager.InputInfo.GetButtonDown("Cancel"))
		{
			if (OnRemovedWithCancel != null)
			{
				OnRemovedWithCancel();
			}
		}

		// The panel is destroyed whether or not it is registered. It is unregistered only when it
		// is found in the list.
		if (Manager.UI.RegisteredActivePanels.Find(x => x == gameObject) == null)
		{
			Destroy(gameObject);
			return;
		}

		Manager.UI.RegisteredActivePanels.Remove(gameObject);
		Destroy(gameObject);
	}

	/// <summary>
	/// Make the panel usable for the player.
	/// </summary>
	public virtual void Enable()
	{
		// Only buttons, sliders and toggles are switched, and only on active children. Controls on
		// hidden children keep their previous state.
		var buttons = GetComponentsInChildren<Button>();
		var sliders = GetComponentsInChildren<Slider>();
		var toggles = GetComponentsInChildren<Toggle>();

		foreach (Button b in buttons)
		{
			b.interactable = true;
		}

		foreach (Slider b in sliders)
		{
			b.interactable = true;
		}

		foreach (Toggle b in toggles)
		{
			b.interactable = true;
		}
	}

	/// <summary>
	/// Make the panel unusable for the player.
	/// </summary>
	public virtual void Disable()
	{
		var buttons = GetComponentsInChildren<Button>();
		var sliders = GetComponentsInChildren<Slider>();
		var toggles = GetComponentsInChildren<Toggle>();

		foreach (Button b in buttons)
		{
			b.interactable = false;
		}

		foreach (Slider b in sliders)
		{
			b.interactable = false;
		}

		foreach (Toggle b in toggles)
		{
			b.interactable = false;
		}
	}

	protected virtual void OnDestroy()
	{
		StopAllCoroutines();
		// This check does nothing extra, because an overlay's affected list is always empty.
		if (IsSolo)
		{
			OpenAffectedPanels();
		}
	}

	private void OpenSimply()
	{
		gameObject.SetActive(true);
	}

	private void CloseSimply()
	{
		gameObject.SetActive(false);
	}

	private void OpenAffectedPanels()
	{
		if (affectedPanels != null)
		{
			foreach (Panel p in affectedPanels)
			{
				p.Open();
			}
		}
	}

	private void CloseAffectedPanels()
	{
		if (affectedPanels != null)
		{
			foreach (Panel p in affectedPanels)
			{
				p.Close();
			}
		}
	}

	public delegate void RemovedWithCancelAction();
	/// <summary>
	/// Determines how a panel reacts with other active panels.
	/// </summary>
	public enum PanelType
	{
		[Tooltip("An overlay doesn't modify any other panels.")]
		Overlay,

		[Tooltip("A solo panel will close all other panels when it's made or opened, and reopen all affected panels when it's removed or closed.")]
		Solo
	}
}
