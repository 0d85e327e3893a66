using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Controls a graphic representation of an augment.
/// </summary>
public class AugmentInfo : MonoBehaviour
{
    // The duration slider that will be controlled by the corresponding augment.
    public Slider durationSlider;

    // The icon image that will have its sprite set.
    public Image icon;

    // The augment that this will control.
    private Augment augment;
    public Augment Augment
    {
        get { return augment; }
        
        internal set
        {
            // Set the augment.
            augment = value;

            // Set the icon.
            icon.sprite = augment.Icon;

            // Set the duration.
            durationSlider.maxValue = augment.Duration;

            // So it doesn't get added twice.
            augment.IsDisplayedOnHUD = true;
        }
    }

    void Update()
    {
        // Set the current duration.
        durationSlider.value = Augment.RemainingSeconds;

        // Once the augment is over, destroy this.
        if(Augment.Finished || Augment.List == null)
            Destroy(gameObject);
    }
}
