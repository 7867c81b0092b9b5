/*
 * A private Select method that focuses the assigned UI Button.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectButton : MonoBehaviour {
  public UnityEngine.UI.Button button;

  void Select () {
    button.Select ();
  }
}
