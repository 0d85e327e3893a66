using UnityEngine;
using UnityEngine.UI;

public class ButtonHint : MonoBehaviour
{
    // The name of the button to display the image of.
    [Tooltip("The name of the button that this button hint hints for.")]
    public string buttonName;

    // The image component.
    private Image image;

    void Awake()
    {
        image = GetComponent<Image>();
    }

    void OnEnable()
    {
        Manager.InputInfo.OnInputMethodChanged += SetSprite;
        SetSprite();
    }

    void OnDisable()
    {
        Manager.InputInfo.OnInputMethodChanged -= SetSprite;
    }

    // Use this for initialization
    void Start()
    {
        SetSprite();
    }

    // Update is called once per frame
    void Update()
    {

    }

    private void SetSprite()
    {
        // Set the sprite to the correct sprite based on the buttonName.
        image.sprite = GetAppropriateSprite();

        // Set the sprite's alpha to 1 if found, otherwise make it invisible.
        image.color = image.sprite != null ? new Color(1, 1, 1, 1) : new Color(0, 0, 0, 0);
    }

    private Sprite GetAppropriateSprite()
    {
        switch(buttonName)
        {
            case "submit":
                if(KBM)
                    return Fabs.submit.mouseAndKeyboard;
                else if(Pad)
                    return Fabs.submit.gamepad;
                break;

            case "cancel":
                if(KBM)
                    return Fabs.cancel.mouseAndKeyboard;
                else if (Pad)
                    return Fabs.cancel.gamepad;
                break;

            case "shoot":
                if(KBM)
                    return Fabs.shoot.mouseAndKeyboard;
                else if (Pad)
                    return Fabs.shoot.gamepad;
                break;

            case "change weapon":
                if(KBM)
                    return Fabs.changeWeapon.mouseAndKeyboard;
                else if (Pad)
                    return Fabs.changeWeapon.gamepad;
                break;
        }

        return null;
    }


    private bool KBM                            { get { return Manager.InputInfo.CurrentInputMethod == InputManager.InputMethod.MouseAndKeyboard; } }
    private bool Pad                            { get { return Manager.InputInfo.CurrentInputMethod == InputManager.InputMethod.Gamepad; } }
    private UIManager.ButtonHintPrefabs Fabs    { get { return Manager.UI.buttonHintPrefabs; } }
}
