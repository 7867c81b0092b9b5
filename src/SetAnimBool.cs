/*
 * Each time the object is enabled, sets the named Animator bool to the configured value and logs
 * it.
 */
using UnityEngine;

public class SetAnimBool : MonoBehaviour {
  [SerializeField] private string whichBool;
  [SerializeField] private bool trueOrFalse;

  // Use this for initialization
  void OnEnable () {
    GetComponent<Animator> ().SetBool (whichBool, trueOrFalse);
    Debug.Log (GetComponent<Animator> ().GetBool (whichBool));
  }
}
