using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InputHandler : MonoBehaviour {
    public static float deadzone = 0.2f;
    public enum ControlType { Xbox, PS4, PC, Switch }
    public static ControlType control { get; private set; }
    static List<string> fieldNames = new List<string>();
    static System.Reflection.FieldInfo[] gamepadVals = new System.Reflection.FieldInfo[0];

    private static int touchAction;
    private static float touchMove;
    private static int prevTA;
    private static float prevTM;
    static float resetTime;
    static float idleTime;

    class GamepadState {//class for input values
        public bool A, B, X, Y, start, select, LB, RB, LT, RT, L3, R3;//buttons
        public float LSx, LSy, RSx, RSy, Dx, Dy;//analogue input
    }

    //Dictionarys for translating output
    static Dictionary<string, string> xboxBindings = new Dictionary<string, string>();
    static Dictionary<string, string> ps4Bindings = new Dictionary<string, string>();
    static Dictionary<string, string> switchBindings = new Dictionary<string, string>();
    static GamepadState currentGamepad = new GamepadState();
    static GamepadState prevGamepad = new GamepadState();
    static Dictionary<Button, string> buttonBindings = new Dictionary<Button, string>();
    static Dictionary<Axis, string> axisBindings = new Dictionary<Axis, string>();



    static Dictionary<Button, KeyCode> keyboardButtons = new Dictionary<Button, KeyCode>();
    static Dictionary<Axis, string> keyboardAxes = new Dictionary<Axis, string>();//different set of analogues
    static Dictionary<Axis, float> prevKeyboardAxes = new Dictionary<Axis, float>();


    void Start() {
        control = ControlType.PC;//set default control
        if (xboxBindings.Count == 0) SetupDictionaries();//create the output translation dictionarys once, they are static
        gamepadVals = typeof(GamepadState).GetFields();//get input values to translate
        for (int i = 0; i < gamepadVals.Length; i++) {
            fieldNames.Add(gamepadVals[i].Name);//add input names to list
        }
        CheckInputType();//get input
        interactPrefab = Resources.Load<Transform>("Prefabs/Interact Icon");
        string skin = "Action - ";//update the interact icon prefab
        if (control == ControlType.Switch) {
            skin += ControlType.Xbox;
        } else {
            skin += control;
        }
        interactPrefab.GetComponent<Spine.Unity.SkeletonAnimator>().initialSkinName = skin;
    }

    void SetupDictionaries() {
        //populate gamepad translation dictionarys, xbox is standard
        xboxBindings.Add("A", "b0");
        xboxBindings.Add("B", "b1");
        xboxBindings.Add("X", "b2");
        xboxBindings.Add("Y", "b3");
        xboxBindings.Add("start", "b7");
        xboxBindings.Add("select", "b6");
        xboxBindings.Add("LB", "b4");
        xboxBindings.Add("RB", "b5");
        xboxBindings.Add("LT", "a9");
        xboxBindings.Add("RT", "a10");
        xboxBindings.Add("L3", "b8");
        xboxBindings.Add("R3", "b9");
        xboxBindings.Add("LSx", "a1");
        xboxBindings.Add("LSy", "a2");
        xboxBindings.Add("RSx", "a4");
        xboxBindings.Add("RSy", "a5");
        xboxBindings.Add("Dx", "a6");
        xboxBindings.Add("Dy", "a7");

        //playstation has different axis layout
        ps4Bindings.Add("A", "b1");
        ps4Bindings.Add("B", "b2");
        ps4Bindings.Add("X", "b0");
        ps4Bindings.Add("Y", "b3");
        ps4Bindings.Add("start", "b9");
        ps4Bindings.Add("select", "b8");
        ps4Bindings.Add("LB", "b4");
        ps4Bindings.Add("RB", "b5");
        ps4Bindings.Add("LT", "b6");
        ps4Bindings.Add("RT", "b7");
        ps4Bindings.Add("L3", "b10");
        ps4Bindings.Add("R3", "b11");
        ps4Bindings.Add("LSx", "a1");
        ps4Bindings.Add("LSy", "a2");
        ps4Bindings.Add("RSx", "a3");
        ps4Bindings.Add("RSy", "a6");
        ps4Bindings.Add("Dx", "a7");
        ps4Bindings.Add("Dy", "a8");

        //definitally not made up but somewhat arbitrary
        switchBindings.Add("A", "b1");
        switchBindings.Add("B", "b0");
        switchBindings.Add("X", "b3");
        switchBindings.Add("Y", "b2");
        switchBindings.Add("start", "b7");
        switchBindings.Add("select", "b6");
        switchBindings.Add("LB", "b4");
        switchBindings.Add("RB", "b5");
        switchBindings.Add("LT", "b10");
        switchBindings.Add("RT", "b11");
        switchBindings.Add("L3", "b8");
        switchBindings.Add("R3", "b9");
        switchBindings.Add("LSx", "a1");
        switchBindings.Add("LSy", "a2");
        switchBindings.Add("RSx", "a4");
        switchBindings.Add("RSy", "a5");
        switchBindings.Add("Dx", "a6");
        switchBindings.Add("Dy", "a7");

        //set inputs for cross platform buttons
        buttonBindings.Add(Button.Action, "Y");
        buttonBindings.Add(Button.Jump, "A");
        buttonBindings.Add(Button.Attack, "X");

        //set axis translation domains
        axisBindings.Add(Axis.Horizontal, "LSx");
        axisBindings.Add(Axis.Vertical, "LSy");

        //same for keyboard
        keyboardButtons.Add(Button.Action, KeyCode.Space);
        keyboardButtons.Add(Button.Jump, KeyCode.Z);
        keyboardButtons.Add(Button.Attack, KeyCode.X);

        keyboardAxes.Add(Axis.Horizontal, "Horizontal");
        keyboardAxes.Add(Axis.Vertical, "Vertical");
    }

    void Update() {
        CheckInputType();//update control type
    }

    void CheckInputType() {
        string[] joysticks = Input.GetJoystickNames();//get joystick names
        if (joysticks.Length > 0 && joysticks[0] != string.Empty) {
            if (joysticks[0].ToLower().Contains("xbox")) {
                control = ControlType.Xbox;
            } else {
                control = ControlType.PS4;
            }
        } else {
            control = ControlType.PC;
        }
    }

    static bool IsKeyboard() {
        return control == ControlType.PC;
    }

    void LateUpdate() {
        if (!IsKeyboard()) {//update gamepad stuff
            UpdateStates();
        } else {
            UpdateKeyboardAxes();
        }
    }

    void UpdateStates() {
        SetPrevious();//save state of previous frames inputs (dirty way)
        for (int i = 0; i < gamepadVals.Length; i++) {
            //get gamepad value using dictionary
            float val = 0;//dictionary wont contain missing inputs for other controllers
            switch (control) {
                case ControlType.Xbox:
                    val = Input.GetAxis(xboxBindings[fieldNames[i]]);
                    break;
                case ControlType.PS4:
                    val = Input.GetAxis(ps4Bindings[fieldNames[i]]);
                    break;
                case ControlType.Switch:
                    val = Input.GetAxis(switchBindings[fieldNames[i]]);
                    break;
            }
            //check if current value of gamepadVals is float or bool
            if (gamepadVals[i].FieldType == typeof(float)) {
                gamepadVals[i].SetValue(currentGamepad, val);//set analog values
            } else {
                gamepadVals[i].SetValue(currentGamepad, val > deadzone);//convert bool values to boolean
            }
            //check against deadzone
        }
    }

    void SetPrevious() {
        for (int i = 0; i < gamepadVals.Length; i++) {
            gamepadVals[i].SetValue(prevGamepad, gamepadVals[i].GetValue(currentGamepad));
        }
    }

    void UpdateKeyboardAxes() {
        for (int i = 0; i < 2; i++) {
            prevKeyboardAxes[(Axis)i] = Input.GetAxis(keyboardAxes[(Axis)i]);//simple enum to dictionary call
        }
    }

    public static bool GetButton(Button b, ButtonState s = ButtonState.State) {//for buttons
        if (IsKeyboard()) {
            switch (s) {
                case ButtonState.State:
                    return Input.GetKey(keyboardButtons[b]);
                case ButtonState.Up:
                    return Input.GetKeyUp(keyboardButtons[b]);
                case ButtonState.Down:
                    return Input.GetKeyDown(keyboardButtons[b]);
            }
        } else {
            System.Reflection.FieldInfo field = typeof(GamepadState).GetField(buttonBindings[b]);//name of button as string
            bool curr = (bool)field.GetValue(currentGamepad);//get this frame value
            bool prev = (bool)field.GetValue(prevGamepad);//get last frame value
            switch (s) {
                case ButtonState.State:
                    return curr;//self explanatory
                case ButtonState.Up:
                    return prev && !curr;//previous frame was true and this frame is false
                case ButtonState.Down:
                    return curr && !prev;//previous frame was false and this frame is true
            }
        }
        return false;
    }

    public static float GetAxis(Axis a, AxisState s = AxisState.State) {
        if (IsKeyboard()) {
            float val = Input.GetAxis(keyboardAxes[a]);
            switch (s) {
                case AxisState.State:
                    return Mathf.Abs(val) > deadzone ? val : 0;
                case AxisState.Positive:
                    return val > deadzone && prevKeyboardAxes[a] <= deadzone ? 1 : 0;
                case AxisState.Negative:
                    return val < -deadzone && prevKeyboardAxes[a] >= -deadzone ? 1 : 0;
            }
        } else {
            //function for positive or negative of axis
            int mult = a == Axis.Horizontal ? -1 : 1;
            if (mult < 0) {
                //switches positive and negative for horizontal stick axis
                if (s == AxisState.Positive) {
                    s = AxisState.Negative;
                } else if (s == AxisState.Negative) {
                    s = AxisState.Positive;
                }
            }
            System.Reflection.FieldInfo field = typeof(GamepadState).GetField(axisBindings[a]);
            float curr = (float)field.GetValue(currentGamepad);
            float prev = (float)field.GetValue(prevGamepad);
            switch (s) {
                case AxisState.State:
                    return Mathf.Abs(curr) > deadzone ? curr * mult : 0;//dont account for direction in normal state
                case AxisState.Positive:
                    return curr > deadzone && prev <= deadzone ? 1 : 0;
                case AxisState.Negative:
                    return curr < -deadzone && prev >= -deadzone ? 1 : 0;
            }
        }
        return 0;
    }

    public static bool GetButtonRaw(string input, ButtonState state = ButtonState.State) {
        System.Reflection.FieldInfo field = gamepadVals[fieldNames.IndexOf(input)];
        if (field.FieldType != typeof(bool)) {//cant fetch false or true
            return false;
        }
        bool curr = (bool)field.GetValue(currentGamepad);//return unity value of string defined button
        bool prev = (bool)field.GetValue(prevGamepad);
        switch (state) {//no fancy stuff here
            case ButtonState.State:
                return curr;
            case ButtonState.Up:
                return prev && !curr;
            case ButtonState.Down:
                return curr && !prev;
        }
        return false;
    }

    public static float GetAxisRaw(string input, AxisState state = AxisState.State) {
        System.Reflection.FieldInfo field = gamepadVals[fieldNames.IndexOf(input)];
        if (field.FieldType != typeof(float)) {
            return 0;
        }
        float curr = (float)field.GetValue(currentGamepad);
        float prev = (float)field.GetValue(prevGamepad);
        switch (state) {
            case AxisState.State:
                return curr;
            case AxisState.Positive:
                return curr > deadzone && prev <= deadzone ? 1 : 0;
            case AxisState.Negative:
                return curr < -deadzone && prev >= -deadzone ? 1 : 0;
        }
        return 0;
    }

    #region Mobile
    static int moveFinger = -1;//mobile controls
    private float GetTouchMove() {//old
        for (int i = 0; i < Input.touchCount; i++) {
            if (Input.touches[i].position.x < Screen.width / 2f) {//find touch on left side of screen
                if (moveFinger > -1) {//check for active movement finger
                    if (Input.touches[i].fingerId == moveFinger) {
                        float mod = Screen.width / 32f;//threshold for movement
                        float correctedPos = Mathf.Min(mod, Input.touches[i].position.x - movePoint.x);//position on touch pad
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

    static Vector2 movePoint = Vector2.zero;
    static int actionFinger = -1;
    static float actionTime = 0;
    static int jumpThreshold = 20;
    static float holdTime = 0.5f;//min amount of time to hold before giving hold output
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

    #endregion

    public static Transform interactPrefab;
}

public enum Button { Action, Jump, Attack }
public enum ButtonState { State, Up, Down }
public enum Axis { Horizontal, Vertical }
public enum AxisState { State, Positive, Negative }
