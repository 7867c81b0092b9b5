/*
 * Applies the configured sorting layer name and order on Start to the object's Renderer and, when
 * present, to its SkinnedMeshRenderer.
 */
using UnityEngine;

public class ChangeSortingLayer : MonoBehaviour {
    [SerializeField]
    private string sortingLayer;

    [SerializeField]
    private int sortingOrder;

    private void Start() {
      if (this.GetComponent<Renderer>() != null) {
        this.GetComponent<Renderer>().sortingLayerName = this.sortingLayer;
        this.GetComponent<Renderer>().sortingOrder = this.sortingOrder;
      }
      if (this.GetComponent<SkinnedMeshRenderer>() == null)
        return;
      this.GetComponent<SkinnedMeshRenderer>().sortingLayerName = this.sortingLayer;
      this.GetComponent<SkinnedMeshRenderer>().sortingOrder = this.sortingOrder;
    }
}
