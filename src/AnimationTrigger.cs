/*
 * A trigger that sets Animator values once. The player can set it off with Action while the base
 * check passes, if allowPlayerActivation is true. A TriggerAnimation call sets it off on the next
 * check. On enable, a trigger with refresh below OnScreenChange that PlayerStats already records jumps to
 * the end of its animation and stays spent.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnimationTrigger : Trigger {

  private Animator anim;

  public bool allowPlayerActivation;
  public List<AnimValue> triggerValues = new List<AnimValue>();
  private bool isTriggered;
  private bool hasBeenTriggered;

	public override void Start () {
    if (allowPlayerActivation) {
      SetInteract ();
    }
    anim = GetComponent<Animator> ();
    isVisual = true;
    base.Start ();
	}

  public override void OnEnable () {
    p = GameObject.Find("Player").transform;
    anim = GetComponent<Animator> ();
    hasBeenTriggered = false;
    if (refresh < TriggerRefresh.OnScreenChange && PlayerStats.FindTrigger(this)) {
      // Normalized time 1 puts layer 0 at the last frame of the clip.
      anim.Play ("Animation", 0, 1);
      hasBeenTriggered = true;
    }
  }
	
  protected override bool CheckForActivate () {
    if (hasBeenTriggered)
      return false;

    bool b = base.CheckForActivate ();
    if (isTriggered) {
      isTriggered = false;
      if (allowPlayerActivation) {
        interact.SetBool ("Hidden", true);
      }
      return true;
    }
    if (allowPlayerActivation) {
      // The interact prompt is hidden whenever the base check fails.
      interact.SetBool ("Hidden", !b);
    }
    
    return InputHandler.GetButton (Button.Action, ButtonState.Down) && allowPlayerActivation && b;
  }

  protected override void Activate () {
    // With no triggerValues, it falls back to setting Active true.
    if (triggerValues.Count < 1) {
      anim.SetBool ("Active",true);
    }
    else {
      for (int i = 0; i < triggerValues.Count; i++) {
        triggerValues[i].SetValue (anim);
      }
    }

    hasBeenTriggered = true;

    if (interact) {
      interact.SetTrigger ("Press");
      interact.SetBool ("Hidden", true);
    }
  }

  public void TriggerAnimation () {
    isTriggered = true;
  }
}
