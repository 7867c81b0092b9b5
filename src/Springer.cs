/*
 * Moves current toward a target with a damped spring, one implicit step per call, keeping the
 * velocity in v.
 */
using UnityEngine;

public class Springer : MonoBehaviour {

  protected float current;
  protected float v;
  public float frequency = 1f;
  public float reduction = .9f;
  protected float omega;
  protected float zeta;
  protected float oo;

  // Use this for initialization
  protected virtual void Start () {
    UpdateMath();
  }

  /// <summary>
  /// With frequency 1 and reduction .9, omega is about 6.28 and zeta is ln(0.1)/-6.28, about 0.37.
  /// Reduction must stay below 1 for the log to be defined.
  /// </summary>
  protected void UpdateMath () {
    omega = frequency * 2f * Mathf.PI;
    zeta = Mathf.Log(1f - reduction) / -omega;
    oo = omega * omega;
  }

  public void SpringStep(float target, float vClamp = 0f, float cMax = 9999f) {
    float a = 1 + 2 * Time.fixedDeltaTime * zeta * omega;
    float b = Time.fixedDeltaTime * oo;
    float c = Time.fixedDeltaTime * b;
    float d = 1f / (a + c);

    float newCurrent = (a * current) + (Time.fixedDeltaTime * v) + (c * target);
    float newV = v + b * (target - current);

    current = (newCurrent) * d;
    if (vClamp != 0f)
    {
      v = Mathf.Clamp ((newV * d), v - vClamp, v + vClamp);
    }
    else
    {
      v = (newV * d);
    }
    
    // While current is above cMax, it keeps stepping toward the same target, if that lies below.
    if (current > cMax && target < cMax) {
      SpringStep (target, vClamp, cMax);
    }
  }
}
