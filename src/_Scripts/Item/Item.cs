/*
 * A pickup the player collects by standing within half a unit of it and pressing the Interact
 * button. Collecting it raises OnInteract for any listeners and then destroys the item.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class Item : MonoBehaviour, IInteractable
{
    [Serializable]
    public class ItemData
    {
        [Tooltip("The unique ID of this item.")]
        public string id;
        [Tooltip("The non-unique name of the item.")]
        public string itemName;
        public bool isQuestItem;
        [Tooltip("The sprite that represents this item, both in the game world and in any UI representation.")]
        public Sprite itemSprite;
        [Tooltip("How many credits the player would get for selling this item.")]
        public float creditsValue;
        [Tooltip("How much metal the player would get for selling this item.")]
        public float metalValue;

        public ItemData() 
        {
        }
    }

    public ItemData data;

    public event InputManager.InteractAction OnInteract;

	private void Update()
	{
		if (Vector3.Distance(Manager.Game.Player.transform.position, transform.position) < 0.5 && Manager.InputInfo.GetButtonDown("Interact"))
		{
			Interact(Manager.Game.Player);
		}
	}

	/// <summary>
	/// Raises the event before requesting the destroy, so handlers run while the item still exists.
	/// </summary>
	public void Interact(Actor interactor)
	{
		Interact();

		Destroy(gameObject);
	}

    public void Interact()
    {
        // An event with no subscribers is null, so it is checked before it is invoked.
        if (OnInteract == null) { return; }
        OnInteract();
    }
}
