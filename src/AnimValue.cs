/*
 * Holds a serializable parameter name, type and value, and writes them to an Animator.
 */
using UnityEngine;

[System.Serializable]
public class AnimValue {
  public string valueName;
  public enum valueType { Float, Int, Bool, Trigger };
  public valueType type;
  public float fValue;
  public int iValue;
  public bool bValue;

  public void SetValue (Animator target) {
    // Only the field that matches type is used, and Trigger uses none of the value fields.
    switch (type) {
      case valueType.Bool:
        target.SetBool (valueName, bValue);
        break;
      case valueType.Float:
        target.SetFloat (valueName, fValue);
        break;
      case valueType.Int:
        target.SetInteger (valueName, iValue);
        break;
      case valueType.Trigger:
        target.SetTrigger (valueName);
        break;
    }
  }
}
