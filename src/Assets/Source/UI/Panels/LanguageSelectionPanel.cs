using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Defines logic for language selection panel.
/// </summary>
public class LanguageSelectionPanel : Panel
{
    // The prefab of a button with which a given language can be set.
    public GameObject languageButtonPrefab;

    // The content that holds all the language buttons.
    public GameObject scrollViewContent;

    // A reference to the button that closes the panel.
    [Tooltip("A reference to the button that closes the panel.")]
    public GameObject backButton;

    void OnEnable()
    {
        OnRemovedWithCancel += backButton.GetComponent<Button>().onClick.Invoke;
    }

    void OnDisable()
    {
        OnRemovedWithCancel -= backButton.GetComponent<Button>().onClick.Invoke;
    }

    protected override void Start()
    {
        base.Start();

        StartCoroutine(PopulatePanel());
    }

    IEnumerator PopulatePanel()
    {
        // Instantiate a button for each language.
        string[] languagePaths = Manager.Files.LanguageFilePaths;

        // A reference to the previous button in the below loop.
        Button previousButton = null;
        for(int i = 0; i < languagePaths.Length; i++)
        {
            string lang = languagePaths[i].Replace('\\', '/');
            string langName = lang.Substring(lang.LastIndexOf('/') + 1).Replace(".xml", string.Empty);

            // Create a language button prefab and manipulat it's text to reflect the language.
            GameObject langButton = Instantiate(languageButtonPrefab, scrollViewContent.transform);
            langButton.GetComponentInChildren<Text>().text = langName;

            // Get reference to the language set button.
            Button buttonScript = langButton.GetComponent<Button>();

            // Set the language to the appropriate one.
            buttonScript.onClick.AddListener(() =>
            {
                Manager.Game.ChangeLanguage(langName);
            });

            // Need to manually add some to navigation because this object has no buttons until after game start.
            Navigation nav = buttonScript.navigation;
            nav.mode = Navigation.Mode.Explicit;

            // Set the last button's selectOnDown variable.
            if(previousButton != null)
            {
                Navigation lastnav = previousButton.navigation;
                lastnav.selectOnDown = buttonScript;
                previousButton.navigation = lastnav;
            }

            nav.selectOnUp = previousButton;

            // Set the back button selectOnUp to the language buttons if this is the last one instantiated.
            if(i == languagePaths.Length - 1)
            {
                nav.selectOnDown = backButton.GetComponent<Button>();

                Navigation backnav = backButton.GetComponent<Button>().navigation;
                backnav.mode = Navigation.Mode.Explicit;
                backnav.selectOnUp = buttonScript;

                backButton.GetComponent<Button>().navigation = backnav;
            }

            buttonScript.navigation = nav;

            // Set the first button as the selected GameObject.
            if(i == 0)
                Manager.UI.EventSystem.SetSelectedGameObject(langButton);

            // Save this button as previousButton.
            previousButton = buttonScript;

            yield return null;
        }
    }
}
