/*
 * A persistent, visible trigger button that checks whether the MindDoor sequence is complete.
 * Pressing Action while the base trigger allows it does one of two things: it opens the mega door
 * and freezes the player, or it drops a platform ten units. The platform returns to its start
 * position on the next scene change, through CameraMovement.onSceneChange.
 */
using UnityEngine;

public class MegaDoorButton : Trigger
{
    [SerializeField]
    Animator megaDoorAnim;
    [SerializeField]
    Transform platform;
    [SerializeField]
    AudioClip platformDropSound;

    bool movingPlatform;

    Vector3 defaultPlatformPos;

    bool correct;

    // Start is called before the first frame update
    public override void Start()
    {
        SetInteract();

        defaultPlatformPos = platform.position;
        refresh = TriggerRefresh.Persistent;
        isVisual = true;

        base.Start();
    }

    protected override bool CheckForActivate()
    {
        // Once correct is set, the button stays hidden and can never activate again; Hidden is
        // updated before the input test, so the prompt follows the player even without a press.
        bool a = (!correct) && base.CheckForActivate();
        interact.SetBool("Hidden", !a);
        if (!InputHandler.GetButton(Button.Action, ButtonState.Down))
            return false;
        return a;
    }

    protected override void Activate()
    {
        interact.SetTrigger("Press");
        // The whole string is compared, so only the full sequence entered in order opens the door.
        if (MindDoor.openedDoors == MindDoor.sequence)
        {
            GetComponent<Animator>().SetTrigger("Doorbell");
            OpenMegaDoor();
        }
        else
        {
            GetComponent<Animator>().SetTrigger("Wrong");
            DropPlatform();
        }
    }

    public override void Update()
    {
        if (movingPlatform)
        {
            platform.position = Vector3.MoveTowards(platform.position, defaultPlatformPos + Vector3.down * 10, Time.deltaTime * 10);
        }
        base.Update();
    }

    void OpenMegaDoor()
    {
        megaDoorAnim.SetTrigger("Open");
        NewPlayer.p.disabled = true;
        correct = true;
    }

    void DropPlatform()
    {
        movingPlatform = true;
        if (platformDropSound)
        AudioPool.PlayOneShot(platformDropSound);
        // ResetPlatform unsubscribes itself, so each drop's subscription is removed after it
        // fires.
        CameraMovement.onSceneChange += ResetPlatform;
    }

    public void ResetPlatform()
    {
        movingPlatform = false;
        platform.position = defaultPlatformPos;
        CameraMovement.onSceneChange -= ResetPlatform;
    }
}
