using UnityEngine;
using UnityEngine.UI;

public class OldInputHandler : MonoBehaviour {
    //function and comparison for each input
    static float deadzone = 0.2f;
    static bool[] lastFrameInputs = new bool[6];

    private static int touchAction;
    private static float touchMove;
    private static int prevTA;
    private static float prevTM;
    static float resetTime;
    static float idleTime = -1;

    void LateUpdate() {
        //restart stuff from old demo version
        if (Input.GetAxis("Start") > 0) {
            if (Time.time - resetTime > 3) {//reset 3 seconds after push
                idleTime = Time.time;
                resetTime = Time.time;
                FadeLoader.RestartAll();
            }
        } else {
            if (Input.GetAxis("B") == 0 && Input.GetAxis("X") == 0 && Input.GetAxis("RightStick") == 0 && Mathf.Abs(Input.GetAxis("Horizontal")) < deadzone && Mathf.Abs(Input.GetAxis("Vertical")) < deadzone && Input.GetAxis("A") == 0 && Input.GetAxis("Y") == 0) {
                if (Time.time - idleTime > 120 && idleTime > -1) {//reset if no input after 2 minutes
                    idleTime = -1;
                    resetTime = Time.time;
                    FadeLoader.RestartAll();
                }
            } else {
                idleTime = Time.time;//dont restart if anything is pressed
            }
            resetTime = Time.time;
        }

        if (Input.GetKeyDown(KeyCode.Escape)) {
            Application.Quit();
        }
        if (Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt)) {
            if (Input.GetKeyDown(KeyCode.Space)) {
                FadeLoader.RestartAll();
            }
        }

        //demostuff
        if (HasJoystick()) {
            lastFrameInputs[0] = Input.GetAxis("A") > 0;//a
            lastFrameInputs[1] = Input.GetAxis("B") > 0;//b
            lastFrameInputs[2] = Input.GetAxis("X") > 0;//x
            lastFrameInputs[3] = Input.GetAxis("Y") > 0;//y
            lastFrameInputs[4] = GetUp();
            lastFrameInputs[5] = GetDown();
        }
    }


    static int moveFinger = -1;//mobile inputs
    static Vector2 movePoint = Vector2.zero;
    static int actionFinger = -1;
    static float actionTime = 0;
    static int jumpThreshold = 20;
    static float holdTime = 0.5f;//min amount of time to hold before giving hold output

    static bool HasJoystick() {
        string[] joysticks = Input.GetJoystickNames();
        return joysticks.Length > 0 && joysticks[0] != string.Empty;//an unplugged pad leaves an empty name
    }

    public static bool GetLeft() {
        if (HasJoystick()) {
            return Input.GetAxis("Horizontal") < -deadzone;//joystick
        }
        return Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.LeftArrow);//keyboard
    }

    public static bool GetRight() {
        if (HasJoystick()) {
            return Input.GetAxis("Horizontal") > deadzone;//joystick
        }
        return Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.RightArrow);//keyboard
    }

    public static bool GetUp() {
        if (HasJoystick()) {//only using xbox a, b, x, y for up, down and interact
            if (PlayerStats.inDialogue) {//dialogue changes control behavior
                return Input.GetAxis("Vertical") < -deadzone;
            } else {
                return Input.GetAxis("A") > 0;
            }
        }
        return Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.UpArrow);
    }

    public static bool GetDown() {
        if (HasJoystick()) {
            return Input.GetAxis("Vertical") > deadzone;
        }
        return Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.DownArrow);
    }

    public static bool GetLeftDown() {
        return Input.GetKeyDown(KeyCode.A) || Input.GetKeyDown(KeyCode.LeftArrow);
    }

    public static bool GetRightDown() {
        return Input.GetKeyDown(KeyCode.D) || Input.GetKeyDown(KeyCode.RightArrow);
    }

    public static bool GetUpDown() {
        if (HasJoystick()) {
            if (PlayerStats.inDialogue) {
                return GetUp() && !lastFrameInputs[4];//difference between this frame and last frame value
            }
            return Input.GetAxis("A") > 0 && !lastFrameInputs[0];
        }
        return Input.GetKeyDown(KeyCode.W) || Input.GetKeyDown(KeyCode.UpArrow);

    }

    public static bool GetDownDown() {
        if (HasJoystick() && PlayerStats.inDialogue) {
            return GetDown() && !lastFrameInputs[5];
        }
        return Input.GetKeyDown(KeyCode.S) || Input.GetKeyDown(KeyCode.DownArrow);
    }

    public static bool GetAttack() {
        return Input.GetKeyDown(KeyCode.X);
    }

    public static bool GetJump() {
        return Input.GetKeyDown(KeyCode.Z);
    }

    public static bool GetActionDown() {
        bool d = false;
        if (HasJoystick()) {
            d = (Input.GetAxis("B") > 0 && !lastFrameInputs[1]) || (Input.GetAxis("X") > 0 && !lastFrameInputs[2]) || (Input.GetAxis("Y") > 0 && !lastFrameInputs[3]);//current frame value and last frame value
            if (PlayerStats.inDialogue) {
                d = d || (Input.GetAxis("A") > 0 && !lastFrameInputs[0]);//dialogue check
            }
        } else {
            d = Input.GetKeyDown(KeyCode.Space);
        }
        return d;
    }

    private float GetTouchMove() {
        for (int i = 0; i < Input.touchCount; i++) {
            if (Input.touches[i].position.x < Screen.width / 2f) {//find touch on left side of screen
                if (moveFinger > -1) {//check for active movement finger
                    if (Input.touches[i].fingerId == moveFinger) {
                        float mod = Screen.width / 32f;//threshold for movement
                        float correctedPos = Mathf.Clamp(Input.touches[i].position.x - movePoint.x, -mod, mod);//position on touch pad
                        return Mathf.Round(correctedPos / mod);//return value between -1 and 1
                    }
                } else {//movement finger not set
                    moveFinger = Input.touches[i].fingerId;//assign movement finger
                    movePoint = Input.touches[i].position;//set origin point. 
                    return 0;
                }
            }
        }
        movePoint = Vector2.zero;//reset stuff of finger isnt found
        moveFinger = -1;
        return 0;
    }

    private int GetTouchAction() {//not used anymore
        for (int i = 0; i < Input.touchCount; i++) {
            if (Input.touches[i].position.x > Screen.width / 2f) {//find finger on right side of screen
                if (actionFinger > -1) {//check for active finger
                    if (Input.touches[i].fingerId == actionFinger) {
                        if (Input.touches[i].deltaPosition.y > jumpThreshold) {
                            return 1;//output for up message
                        } else if (Input.touches[i].deltaPosition.y < -jumpThreshold) {
                            return -1;//down message
                        } else if (Time.time - actionTime > holdTime) {
                            return 2;//hold message
                        } else {
                            return 0;//no output message
                        }
                    }
                } else {
                    //no active finger
                    actionFinger = Input.touches[i].fingerId;
                    actionTime = Time.time;
                    return 0;
                }
            }
        }
        actionFinger = -1;//no fingers found
        return 0;
    }
}
