using UnityEngine;

public class Lever : Trigger
{
    public bool isElevator;

    public override void Start()
    {
        SetInteract();

        refresh = TriggerRefresh.Persistent;
        isVisual = true;

        base.Start();
    }

    protected override bool CheckForActivate()
    {
        bool a = base.CheckForActivate();
        interact.SetBool("Hidden", !a);
        return a && InputHandler.GetButton(Button.Action, ButtonState.Down);
    }

    protected override void Activate()
    {
        interact.SetTrigger("Press");
        if (isElevator)
            GetComponentInParent<MovingPlatform>().Release();
    }
}
