/*
 * A test body on PhysicsBase. The Horizontal2 axis sets pendingVelocity, Jump adds an upward kick,
 * and holding Vertical2 down zeroes friction and slope sticking and turns the sprite blue.
 */
using UnityEngine;

public class TestBox : PhysicsBase {

	public Vector2 move;
  public float jumpVelocity = 15f;

  private float prevJump;
  private bool jumping;

  /// <summary>
  /// These keep the Inspector values from Start so that slide mode can restore them.
  /// </summary>
  private float d_Friction, d_maxSlope, d_fullStickSlope, d_stickRange;

	protected override void Start () {
    d_Friction = friction;
    d_maxSlope = maxSlope;
    d_fullStickSlope = fullStickSlope;
    d_stickRange = stickRange;
    base.Start ();
	}
	
	protected override void Update () {
    base.Update ();
    // Horizontal input is ignored while angle is at or above maxSlope.
    if (angle < maxSlope) {
      move = new Vector2 (Input.GetAxis ("Horizontal2") * Time.fixedDeltaTime, 0);
    }
    else {
      move = Vector2.zero;
    }
    // The jump is edge-triggered: the axis must cross .5 from below, and jumping blocks another
    // jump until ResetJump runs .25 seconds later.
    if (Input.GetAxis ("Jump") > .5f && prevJump <= .5f && !jumping) {
      // A downward velocity is replaced rather than added to, so falling speed does not cancel the
      // jump.
      if (velocity.y < 0)
        velocity.y = jumpVelocity*Time.fixedDeltaTime;
      else
        velocity.y += jumpVelocity*Time.fixedDeltaTime;
      jumping = true;
      Invoke ("ResetJump", .25f);
    }

    if (Input.GetAxis ("Vertical2") < -.5f) {
      friction = 0;
      maxSlope = 0;
      fullStickSlope = 0;
      stickRange = 0;
      GetComponent<SpriteRenderer> ().color = Color.blue;
    }
    else {
      friction = d_Friction;
      maxSlope = d_maxSlope;
      fullStickSlope = d_fullStickSlope;
      stickRange = d_stickRange;
      GetComponent<SpriteRenderer> ().color = new Color (0, .5f, 0);
    }
    // This is stored after the check, so the next frame compares against this frame's value.
    prevJump = Input.GetAxis ("Jump");
    pendingVelocity = move;
	}

  private void ResetJump () {
    jumping = false;
  }
}
