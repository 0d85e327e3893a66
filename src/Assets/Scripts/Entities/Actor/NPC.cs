/*
 * Lets the player start this NPC's dialogue by pressing Interact within one unit of it, while
 * input is gathered and no dialogue is open or just closed.
 */
using UnityEngine;

public class NPC : Actor { 
    public string dialogueFileName;

    protected override void Update()
    {
        base.Update();

        if (Manager.InputInfo.ShouldGatherInput && 
            Manager.InputInfo.GetButtonDown("Interact") && 
            Vector2.Distance(transform.position, Manager.Game.Player.transform.position) < 1f &&
            Manager.Dialogue.ActiveDialogue == null &&
            !Manager.Dialogue.DialogueJustClosed)
        {
            Manager.Dialogue.StartDialogue(this);
        }
    }
}
