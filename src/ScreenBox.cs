/*
 * Defines a rectangular screen region from center, width and height, and makes itself the camera's
 * active region when the player is strictly inside it. Start hides its children, except those with
 * a Transition, and caches the bounds. Update waits until the player is known, then checks every
 * GameMaster frame activator against the bounds. lastCamPos remembers where the camera was while
 * this box was active, so SetActive can restore that view when the player returns.
 */
using UnityEngine;

public class ScreenBox : MonoBehaviour {
    [HideInInspector]
    public float height;

    [HideInInspector]
    public Vector2 center;

    [HideInInspector]
    public CameraSize cameraSize;

    [HideInInspector]
    public float camOrtho;

    [HideInInspector]
    public float width;

    private CameraMovement cam;

    private Transform player;

    [HideInInspector]
    public Vector2 min;

    [HideInInspector]
    public Vector2 max;

    [HideInInspector]
    public BoxSize boundingSize = BoxSize.Custom;

    [HideInInspector]
    public Vector2 focusOffset = Vector2.zero;

    public Vector2 playerOffset = Vector2.zero;

    [HideInInspector]
    public bool moveFocus;
    
    [HideInInspector]
    public bool moveWithTransform = true;

    [HideInInspector]
    public Vector3 lastCamPos;

    private void Start() {
      for (int index = 0; index < this.transform.childCount; ++index) {
        // Children holding a Transition stay active; a non-player activator inside the box
        // reactivates the rest.
        if (!this.transform.GetChild(index).GetComponent<Transition>())
          this.transform.GetChild(index).gameObject.SetActive(false);
      }
      this.cam = Camera.main.GetComponent<CameraMovement>();

      // Bounds are computed once here; only the gizmo methods recompute them, and only in the
      // editor.
      this.min = new Vector2(this.center.x - this.width / 2f, this.center.y - this.height / 2f);
      this.max = new Vector2(this.center.x + this.width / 2f, this.center.y + this.height / 2f);

      // Before the box is first active, the camera returns to the center shifted by focusOffset.
      this.lastCamPos = this.center + this.focusOffset;
    }

    private void Update() {
      if (this.player == null) {
        // The player is fetched lazily, so this does not depend on CameraMovement.Start having run
        // first; checking begins on the next frame.
        this.player = this.cam.player.transform;
      } else
        this.CheckActive();
    }

    private void CheckActive() {
      for (int index = 0; index < GameMaster.frameActivators.Count; ++index) {
        // Bounds are exclusive, so an activator exactly on an edge is in neither of two boxes that
        // share that edge.
        if (GameMaster.frameActivators[index].position.x > this.min.x && GameMaster.frameActivators[index].position.x < this.max.x && GameMaster.frameActivators[index].position.y > this.min.y && GameMaster.frameActivators[index].position.y < this.max.y) {
          if (GameMaster.frameActivators[index] == NewPlayer.p.transform) {
            if (CameraMovement.c.active == this) {
              // While the box is already active, it keeps storing the current camera position for
              // a later return.
              this.lastCamPos = Camera.main.transform.position;
            } else {
              this.cam.SetActive(this);
            }
          } else {
            // Any other activator inside turns on every descendant, inactive ones included, and
            // this object as well.
            Component[] componentsInChildren = this.transform.GetComponentsInChildren(typeof(Transform), true);
            for (int i = 0; i < componentsInChildren.Length; i++)
              componentsInChildren[i].gameObject.SetActive(true);
            }
        }
      }
    }

    private void OnDrawGizmos() {
      if (Application.isEditor) {
        // Recomputing here lets the outline follow edits to center, width and height in the
        // editor.
        this.min = new Vector2(this.center.x - this.width / 2f, this.center.y - this.height / 2f);
        this.max = new Vector2(this.center.x + this.width / 2f, this.center.y + this.height / 2f);
      }
      Gizmos.color = Color.red;
      Gizmos.DrawWireSphere(this.center, 0.25f);
      Gizmos.DrawLine(this.min, new Vector2(this.min.x, this.max.y));
      Gizmos.DrawLine(new Vector2(this.min.x, this.max.y), this.max);
      Gizmos.DrawLine(this.max, new Vector2(this.max.x, this.min.y));
      Gizmos.DrawLine(new Vector2(this.max.x, this.min.y), this.min);
      Gizmos.color = Color.yellow;
      Gizmos.DrawWireSphere (center+focusOffset, 0.25f);
    }

    private void OnDrawGizmosSelected() {
      if (Application.isEditor) {
        this.min = new Vector2(this.center.x - this.width / 2f, this.center.y - this.height / 2f);
        this.max = new Vector2(this.center.x + this.width / 2f, this.center.y + this.height / 2f);
      }
      Gizmos.color = Color.green;
      Gizmos.DrawWireSphere(this.center, 0.25f);
      Gizmos.DrawLine(this.min, new Vector2(this.min.x, this.max.y));
      Gizmos.DrawLine(new Vector2(this.min.x, this.max.y), this.max);
      Gizmos.DrawLine(this.max, new Vector2(this.max.x, this.min.y));
      Gizmos.DrawLine(new Vector2(this.max.x, this.min.y), this.min);
      Gizmos.color = Color.yellow;
      Gizmos.DrawWireSphere(this.center + this.focusOffset, 0.25f);
    }

    public enum CameraSize{
      Default,
      ZoomIn,
      ZoomOut,
      Custom
    }

    public enum BoxSize {
      MatchCameraSize,
      SlightParallax,
      Large,
      Custom
    }
}
