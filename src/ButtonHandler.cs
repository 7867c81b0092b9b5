/*
 * A menu entry driven by MenuHandler. It sorts top to bottom, toggles the Animator Selected flag,
 * and runs onClick when triggered.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ButtonHandler : MonoBehaviour, System.IComparable<ButtonHandler> {

  private Animator animator;

  [SerializeField] private Color startColor;
  [SerializeField] private bool startEnabled;

  public UnityEvent onClick;

  /// <summary>
  /// A higher y sorts first, so List.Sort orders buttons from top to bottom. Equal heights compare
  /// as 0.
  /// </summary>
  public int CompareTo (ButtonHandler other) {
    if (transform.position.y > other.transform.position.y)
      return -1;
    else if (transform.position.y < other.transform.position.y)
      return 1;
    return 0;
  }

  /// <summary>
  /// Each enable resets the text to startColor and sets Selected from startEnabled.
  /// </summary>
  void OnEnable () {
    animator = GetComponent<Animator> ();
    GetComponent<Text> ().color = startColor;
    animator.SetBool ("Selected", startEnabled);
  }

  public void TriggerButton () {
    // The null check skips invoking when onClick is not set.
    if (onClick != null) {
      onClick.Invoke ();
    }
  }

  public void Select () {
    animator.SetBool ("Selected", true);
    Debug.Log ("Selected: " + gameObject);
  }

  public void Deselect () {
    animator.SetBool ("Selected", false);
    Debug.Log ("Deselected: " + gameObject);
  }

  void Show () {
    animator.SetBool ("Hidden", false);
  }
}
