/*
 * Destroys this object's grandparent, which also removes this object and its siblings.
 */
using UnityEngine;

public class DestroyTitle : MonoBehaviour
{
    public void Destroy()
    {
        // Needs two parent levels; without a grandparent this throws NullReferenceException.
        Destroy(transform.parent.parent.gameObject);
    }
}
