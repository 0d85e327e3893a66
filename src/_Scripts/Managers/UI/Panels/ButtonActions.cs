/*
 * Handlers that UI buttons call. Every button carrying this component plays the click sound
 * through a listener added in Awake. Actions that leave the game, quit it or remove the buddy
 * first show a confirmation panel with localized text, and run only once it is confirmed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using XInputDotNetPure;

public class ButtonActions : MonoBehaviour {

	private void Awake()
	{
		GetComponent<Button>().onClick.AddListener(PlayClickSound);
	}

	public void Unpause()
	{
		Manager.Game.Unpause();
	}

	public void QuitToMainMenu()
	{
		Manager.UI.MakeConfirmationPanel(Manager.Files.GetLocalizedString("$confirmQuitToMain"), () => {
			LoadScene("main");
		});
	}

	public void QuitGame()
	{
		Manager.UI.MakeConfirmationPanel(Manager.Files.GetLocalizedString("$confirmQuit"), Application.Quit);
	}

	public void RemoveBuddy()
	{
		Manager.UI.MakeConfirmationPanel(Manager.Files.GetLocalizedString("$confirmRemoveBuddy"), () => {
			Manager.Game.RemoveBuddy();
			Manager.Game.Unpause();
		}, PlayerIndex.Two);
	}

	public void RestartSurvivalGame()
	{
		Manager.Game.Survival.RestartGame();
	}

	public void MakePanel(string panelName)
	{
		Manager.UI.MakePanel(panelName);
	}

	public void LoadScene(string sceneName)
	{
		SceneManager.LoadScene(sceneName);
	}

	/// <summary>
	/// Does nothing when no settings panel is currently available.
	/// </summary>
	public void RevertSettings()
	{
		SettingsPanel sp = Manager.UI.SettingsPanel;

		sp?.RevertSettings();
	}

	public void SaveSettings()
	{
		Manager.Files.SaveSettings();
	}

	/// <summary>
	/// Closes the panel this button sits in, looked up by its GameObject name.
	/// </summary>
	public void X()
	{
		Panel p = GetComponentInParent<Panel>();

		Manager.UI.RemovePanel(p.name);
	}

	private void PlayClickSound()
	{
		Manager.Audio.PlaySound(Manager.Audio.soundClips.buttonClickSound);
	}
}
