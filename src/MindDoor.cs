/*
 * Door buttons whose letters, pressed in order, build the shared static openedDoors string toward
 * sequence; a wrong letter restarts or clears the progress.
 */
using UnityEngine;

public class MindDoor : Trigger
{
    public static string openedDoors = string.Empty;

    public static string sequence = "debab";

    [SerializeField]
    string letter;

    [SerializeField]
    Animator parentDoor;

    [SerializeField]
    AnimValue triggerAnim;

    Animator anim;
    // Start is called before the first frame update
    public override void Start()
    {
        SetInteract();

        anim = GetComponent<Animator>();
        refresh = TriggerRefresh.Persistent;
        isVisual = true;

        base.Start();
    }

    protected override bool CheckForActivate()
    {
        bool a = base.CheckForActivate();
        interact.SetBool("Hidden", !a);
        if (!InputHandler.GetButton(Button.Action, ButtonState.Down))
            return false;
        return a;
    }

    protected override void Activate()
    {
        interact.SetTrigger("Press");
        triggerAnim.SetValue(anim);
        // Trace with debab: from "deb", pressing a extends it to "deba"; pressing d restarts at
        // "d" because d is the first letter; pressing e clears it. Once complete, more presses
        // leave it as it is.
        if (openedDoors != MindDoor.sequence)
        {
            if (MindDoor.sequence.IndexOf(openedDoors + letter) == 0)
            {
                openedDoors += letter;
            }
            else if (MindDoor.sequence[0] == letter[0])
            {
                openedDoors = letter;
            }
            else
            {
                openedDoors = string.Empty;
            }
        }
        // This fires on every press once the sequence is complete, not only on the completing
        // press.
        if(openedDoors == MindDoor.sequence)
            { parentDoor.SetTrigger("Peak"); }
    }
}
