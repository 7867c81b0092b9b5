using UnityEngine;

public class DialogueTrigger : Trigger
{
    public bool automatic;
    public bool canStart = true;
    public AudioClip enterSound;

    DialogueParser parser;

    public override void Start()
    {
        parser = GetComponent<DialogueParser>();
        refresh = TriggerRefresh.Persistent;
        isVisual = true;

        base.Start();
    }

    protected override bool CheckForActivate()
    {
        bool a = base.CheckForActivate();
        if (parser.justExited)
        {
            parser.justExited = false;
            return false;
        }
        if (!a && !PlayerStats.inDialogue)
            canStart = true;
        return a && ((automatic && canStart) || InputHandler.GetButton(Button.Action, ButtonState.Down));
    }

    protected override void Activate()
    {
        parser.EnterDialogue(enterSound);
    }
}
