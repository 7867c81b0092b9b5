/*
 * Plays step, jump, land and slide sounds for a creature from the preset stepperType picks in the
 * shared StepperLibrary. It also exposes stepActions so other components can run code on each step
 * through TriggerStep. Soundtype values index the volume array built in Start, so their order must
 * match stepVol, jumpVol and landVol.
 */
using UnityEngine;

public class Stepper : MonoBehaviour
{
    //-----Public Vars

    [HideInInspector]
    public int stepperType;

    [HideInInspector]
    public bool slippery;

    [HideInInspector]
    public Transform jumpPoint;

    //Called on feet landing while animation playing (for creatures animations);
    public delegate void StepDelegate();
    public StepDelegate stepActions;

    //-----Private-ish Vars
    
    //Audio
    [SerializeField]
    private float stepVol = 1;
    [SerializeField]
    private float jumpVol = 1;
    [SerializeField]
    private float landVol = 1;

    [HideInInspector]
    float slidePitchMin = 0.75f;
    [HideInInspector]
    float slidePitchMax = 1.2f;

    float[] vols;

    StepperLibrary sl;

    //Pathfinding variables
    [HideInInspector]
    public Vector2 bestJump = Vector2.one;

    // Start is called before the first frame update
    void Start()
    {
        vols = new float[]
        {
            stepVol,
            jumpVol,
            landVol
        };
    }

    public void AdvanceSound(Soundtype t)
    {
        // The library is fetched on first use, so StepperLibrary.sl must be set before any sound
        // plays.
        if (!sl)
            sl = StepperLibrary.sl;
        AudioClip ac;
        if (t.Equals(Soundtype.step))
            ac = sl.stepperPresets[stepperType].RandomStepSound();
        else if (t.Equals(Soundtype.jump))
            ac = sl.stepperPresets[stepperType].RandomJumpSound();
        else if (t.Equals(Soundtype.land))
            ac = sl.stepperPresets[stepperType].RandomLandSound();
        else
            ac = sl.stepperPresets[stepperType].RandomStepSound();

        // (int)t picks the step, jump or land volume at index 0, 1 or 2.
        AudioPool.PlayOneShot(ac, vols[(int)t], Random.Range(0.7f, 1.1f), false);
    }

    public void TriggerStep()
    {
        // Runs every subscribed handler; the null check skips a delegate with no subscribers.
        if (stepActions != null)
            stepActions();
    }

    public void PlaySlideSound(float pitch)
    {
        if (!sl)
            sl = StepperLibrary.sl;
        // Maps pitch from 0..1 onto slidePitchMin..slidePitchMax; 0.5 gives 0.75 + 0.5 × 0.45 =
        // 0.975.
        pitch = slidePitchMin + (pitch * (slidePitchMax - slidePitchMin));
        AudioPool.PlayLoop(sl.stepperPresets[stepperType].slideSound, "Sliding", stepVol, stepVol, stepVol, true, pitch); 
    }
}

public enum Soundtype
{
    step,
    jump,
    land
}
