/*
 * A debug tool for tethers. Left click tethers pb to the clicked world point with 5f, right click
 * removes all tethers, and a green gizmo marks the latest point.
 */
using UnityEngine;

public class CreateTether : MonoBehaviour {

  public PhysicsBase pb;

  private Vector2 point;
  private bool tether;

	// Update is called once per frame
	void Update () {
		if (Input.GetMouseButtonDown (0)) {
      point = Camera.main.ScreenToWorldPoint(Input.mousePosition);
      pb.AddTether (point, 5f);
      tether = true;
    }
    if (Input.GetMouseButtonDown (1)) {
      pb.RemoveAllTethers ();
      tether = false;
    }
	}

  private void OnDrawGizmos () {
    Gizmos.color = Color.green;
    if (tether) {
      // Only the most recent click is drawn, with the same 5f radius.
      Gizmos.DrawWireSphere (point, 5f);
    }
  }
}
