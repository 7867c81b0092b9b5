/*
 * A breakable crate that shows more damage with each hit.
 */
using UnityEngine;
using System.Collections.Generic;

public class WoodenBox : Breakable {
  [SerializeField] private List<Sprite> states = new List<Sprite>();

  protected override void GetHit (PhysicsBase pb) {
    if (health > 1) {
      // The sprite is swapped before base.GetHit runs: health 3 shows states[1] and health 2 shows
      // states[0].
      GetComponent<SpriteRenderer> ().sprite = states[health - 2];
    }
    base.GetHit (pb);
  }
}
