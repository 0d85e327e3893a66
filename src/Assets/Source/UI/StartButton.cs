using UnityEngine;

public class StartButton : ButtonActions
{
    // References to title and the button grouper animators.
    public Animator titleAnim;
    public Animator buttonGrouperAnim;

    void Update()
    {
        if(Input.anyKey)
        {
            titleAnim.SetTrigger("move");
            buttonGrouperAnim.SetTrigger("enter");
            Destroy(gameObject);
        }
    }
}
