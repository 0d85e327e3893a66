using UnityEngine;
using UnityEngine.UI;

public class DialoguePanel : Panel
{
    public Image portraitImage;
    public Text messageArea;
    public Text nameText;
    public TypeText typeText;

    private DialogueManager.Dialogue Target   { get { return Manager.Dialogue.ActiveDialogue; } }
    private DialogueManager.Dialogue.Message Message
    {
        get
        {
            DialogueManager.Dialogue target = Target;
            return target == null ? null : target.CurrentMessage;
        }
    }

    public void Initialize(NPC npc)
    {
        portraitImage.sprite = npc.Renderer.sprite;
        nameText.text = npc.ActorName;
    }

    // Update is called once per frame
    void Update()
    {
        if(Target != null && Message != null)
        {
            // Set the portrait images.
            portraitImage.sprite = Message.Speaker.Renderer.sprite;

            // Set the name.
            nameText.text = Message.Speaker.ActorName;

            // Set the dialogue text in the message area if it's not done typing.
            if(Message.Words != messageArea.text && !typeText.IsTyping)
                messageArea.text = Message.Words;
        }
    }
}
