/*
 * A text button whose OnSelect and OnDeselect methods take event data, toggle the Animator
 * Selected flag and log. Show clears Hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIButton : MonoBehaviour, ISelectHandler, IDeselectHandler {
  UnityEngine.UI.Button button;
  Animator animator;

  [SerializeField] private Color startColor;

  /// <summary>
  /// Components are fetched again on every enable, and the text color resets to startColor.
  /// </summary>
  void OnEnable () {
    button = GetComponent<UnityEngine.UI.Button> ();
    animator = GetComponent<Animator> ();
    GetComponent<Text> ().color = startColor;
  }

  public void OnSelect (BaseEventData eventData) {
    animator.SetBool ("Selected", true);
    Debug.Log ("Selected: " + gameObject);
  }

  public void OnDeselect (BaseEventData eventData) {
    animator.SetBool ("Selected", false);
    Debug.Log ("Deselected: " + gameObject);
  }

  void Show () {
    animator.SetBool ("Hidden", false);
  }
}
