using UnityEngine;
using UnityEngine.UI;

public class SwordOverlay : MonoBehaviour
{
    public Image overlay;
    public Sprite icon;
    [SerializeField]
    Image iconImage;

    public static bool overlayActive;

    public void FadeIn()
    {
        iconImage.sprite = icon;
        overlay.enabled = true;
        iconImage.enabled = true;
        overlayActive = true;
    }

    void Update()
    {
        if (overlayActive && (InputHandler.GetButton(Button.Action, ButtonState.Down) || InputHandler.GetButton(Button.Attack, ButtonState.Down) || InputHandler.GetButton(Button.Jump, ButtonState.Down)))
        {
            overlay.enabled = false;
            iconImage.enabled = false;
            overlayActive = false;
        }
    }
}
