/*
 * Runs a controller menu. At Start it gathers every ButtonHandler in the scene, sorts them top to
 * bottom and highlights index 0. Each frame while enabled, the vertical axis moves the selection
 * at most once per repeatTime, and Action, Attack or Jump triggers the selected button.
 */
using UnityEngine;
using System.Collections.Generic;

public class MenuHandler : MonoBehaviour {
	public List<ButtonHandler> buttons = new List<ButtonHandler>();

  [SerializeField] private bool loopMenu;
  [SerializeField] private bool menuEnabled;
  [SerializeField] private float repeatTime = .25f;
  
  private float lastMoveTime;
  private int p_index;

  public int index {
    get { return p_index; }
    set {
      // The highlight only changes when the index changes, so setting the same value does nothing
      // visible.
      if (value != p_index) {
        buttons [p_index].Deselect ();
        buttons [value].Select ();
      }
      p_index = value;
    }
  }

	// Use this for initialization
	void Start () {
    // This replaces any list assigned in the Inspector.
    buttons = new List<ButtonHandler> (FindObjectsOfType<ButtonHandler> ());
    buttons.Sort ();
    for (int i = 0; i < buttons.Count; i++) {
      buttons [i].GetComponent<Animator> ().SetBool ("Selected", i == index);
    }
	}

	// Update is called once per frame
	void Update () {
    if (!menuEnabled)
      return;

    if (InputHandler.GetButton(Button.Action, ButtonState.Down) || 
        InputHandler.GetButton(Button.Attack, ButtonState.Down) || 
        InputHandler.GetButton(Button.Jump, ButtonState.Down)) {
      Select ();
    }

    float val = InputHandler.GetAxis (Axis.Vertical, AxisState.State);
    if (val == 0) {
      // Releasing the axis resets the timer, so the next press moves at once.
      lastMoveTime = 0;
    } else {
      if ((Time.time - lastMoveTime) >= repeatTime) {
        if (val > 0) {
          MoveUp ();
        } else if (val < 0) {
          MoveDown ();
        }
        lastMoveTime = Time.time;
      }
    }
	}

  public void EnableMenu () {
    menuEnabled = true;
  }

  public void DisableMenu () {
    menuEnabled = false;
  }
	
	void MoveUp () {
    if (loopMenu) {
      // Adding Count - 1 steps back one place without a negative modulo: with 4 buttons, index 0
      // becomes 3.
      index = (index + (buttons.Count - 1)) % buttons.Count;
    } else {
      index = Mathf.Max(0, index - 1);
    }
  }

  void MoveDown () {
    if (loopMenu) {
      index = (index + 1) % buttons.Count;
    } else {
      // Without looping, the index clamps to the last button.
      index = Mathf.Min(buttons.Count - 1, index + 1);
    }
  }

  void Select () {
    buttons[index].TriggerButton ();
  }
}
