using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Corrects font based on language then gets text from files.
/// </summary>
public class LocalizedText : Text
{
    public UIManager.FontType fontType;
    public UIManager.FontSize fontPointSize;

    private string startingText;

    protected override void Awake()
    {
        base.Awake();

        // Make sure this is in playmode before executing the below.
        if(Application.isPlaying)
        {
            // Set the appropriate font.
            switch(fontType)
            {
                case UIManager.FontType.Primary:    font = Manager.UI.primaryFont; break;
                case UIManager.FontType.Secondary:  font = Manager.UI.secondaryFont; break;
                case UIManager.FontType.Title:      font = Manager.UI.titleFont; break;
            }

            // Set the font point size.
            fontSize = Manager.UI.GetFontSize(fontPointSize);
        }
    }
    protected override void OnEnable()
    {
        base.OnEnable();

        if(Application.isPlaying)
        {
            Manager.Game.OnLanguageChanged += SetText;
            if(startingText != null) SetText();
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        if(Application.isPlaying)
            Manager.Game.OnLanguageChanged -= SetText;
    }

    protected override void Start()
    {
        base.Start();

        // Make sure this is in playmode before executing the below.
        if(Application.isPlaying)
        {
            // Save the text in the Unity text box as it came.
            startingText = text;
            SetText();
        }
    }

    private void SetText()
    {
        // Set text to the given language if this is not in edit mode.
        if (startingText.IsLocalizedString())
        {
            text = Manager.Files.GetLocalizedString(startingText);
        }
    }
}
