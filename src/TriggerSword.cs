/*
 * Shows the sword overlay with the pickup image and the attack icon indexed by
 * InputHandler.control, then gives the player the sword.
 */
using UnityEngine;

public class TriggerSword : MonoBehaviour {
  [SerializeField] Sprite image;
  [SerializeField] Sprite[] attackIcons;
  public void StartOverlay () {
    SwordOverlay so = GetComponent<SwordOverlay> ();
    so.overlay.sprite = image;
    so.icon = attackIcons[(int) InputHandler.control];
    so.FadeIn ();
    NewPlayer.p.hasSword = true;
  }
}
