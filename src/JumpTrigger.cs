/*
 * Draws a one-unit cyan wire cube at the object when it is selected in the editor.
 */
using UnityEngine;

public class JumpTrigger : MonoBehaviour {
    private void OnDrawGizmosSelected() {
        Gizmos.color = Color.cyan;
        Gizmos.DrawWireCube(this.transform.position, Vector3.one);
    }
}
