/*
 * Drives the conversation box through one shared instance. A parser fills in the name, the line
 * and the choice texts, then StartChoice types the line out one character per tick with a blip
 * sound. Pressing jump or action while typing shows the whole line at once. After that the choice
 * rows appear, vertical input moves a clamped selection, and confirming passes the index back to
 * the current parser. Each change of selection stretches the highlighted row with a short
 * overshoot before it settles, and Disable hides every child and clears the player's dialogue
 * flag.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class DialogueHandler : MonoBehaviour
{
    /// <summary>
    /// The shared instance that every static member uses; the first handler to start claims it.
    /// </summary>
    public static DialogueHandler dh;
    /// <summary>
    /// Seconds between typed characters, used as the repeat interval, so 0.025 gives 40 characters
    /// per second.
    /// </summary>
    private static float typeSpeed = 0.025f;
    [SerializeField]
    AudioClip talkIteration;
    [SerializeField]
    AudioClip switchSelection;
    [SerializeField]
    AudioClip confirmSelection;

    public Text nameBox;
    public Text sayBox;
    public List<Text> choiceBox = new List<Text>();
    public List<Image> selectBox = new List<Image>();
    public Transform gradient;
    public static DialogueParser currentDialogue;
    public static int selected;
    public static int totalChoices;

    /// <summary>
    /// The fraction of overshoot on the highlight: with targetMax 1.1 the row first heads toward
    /// 1.1 × 1.075 = 1.1825 wide.
    /// </summary>
    private float bounce = 0.075f;
    /// <summary>
    /// Length in seconds of each of the two animation phases in Change.
    /// </summary>
    private float speed = 0.075f;
    private float targetMax = 1.1f;

    [SerializeField]
    private Sprite selectedSprite;
    [SerializeField]
    private Sprite defaultSprite;
    private Transform sselect;
    private Transform lselect;
    private bool small;
    private static bool typing;
    private bool changing;
    private float start;
    private Transform sel;
    private int typePointer;

    void Start()
    {
        if (dh == null)
        {
            dh = this;
        }
        else
        {
            // A later copy destroys its parent object, so only one conversation box stays alive.
            Destroy(transform.parent.gameObject);
        }

        nameBox = transform.Find("Name").GetComponent<Text>();
        sayBox = transform.Find("DialogueBox").GetComponent<Text>();
        gradient = transform.Find("Gradient");
        // Looks up to three option and sprite children, indexed 0 to 2. Missing children are
        // skipped, and choiceBox and selectBox are paired by position.
        for (int i = 0; i < 3; i++)
        {
            Transform choiceTrans = transform.Find("TextOption" + i);
            if (choiceTrans)
            {
                choiceBox.Add(choiceTrans.GetComponent<Text>());
            }
            Transform selectTrans = transform.Find("TextSprite" + i);
            if (selectTrans)
            {
                selectBox.Add(selectTrans.GetComponent<Image>());
            }
        }
    }

    public static void Enable()
    {
        dh.gradient.gameObject.SetActive(true);
        dh.nameBox.gameObject.SetActive(true);
        dh.sayBox.gameObject.SetActive(true);
    }

    public static void StartChoice()
    {
        // Shows empty quotes until the first tick.
        dh.sayBox.text = "\"\"";
        typing = true;
        // Type runs at once and then every typeSpeed seconds until EndTyping cancels it.
        dh.InvokeRepeating("Type", 0, typeSpeed);
    }

    public static void Disable()
    {
        // Hides every child, including the choice rows. Enable brings back only the gradient, name
        // and line.
        for (int i = 0; i < dh.transform.childCount; i++)
        {
            dh.transform.GetChild(i).gameObject.SetActive(false);
        }
        PlayerStats.inDialogue = false;
    }

    void Update()
    {
        // Input is ignored outside dialogue or while the piano or sword overlay is open.
        if (!PlayerStats.inDialogue || PianoHandler.pianoActive || SwordOverlay.overlayActive)
        {
            return;
        }

        // Up moves to a lower index. Both directions are blocked while typing, because the choices
        // are not yet visible.
        if (InputHandler.GetAxis(Axis.Vertical, AxisState.Positive) == 1 && !typing)
        {
            Select(-1);
        }
        else if (InputHandler.GetAxis(Axis.Vertical, AxisState.Negative) == 1 && !typing)
        {
            Select(+1);
        }
        else if (InputHandler.GetButton(Button.Jump, ButtonState.Down) || InputHandler.GetButton(Button.Action, ButtonState.Down))
        {
            // The same button either skips the typing or confirms. Confirming makes the parser
            // advance, which starts typing again.
            if (typing)
            {
                EndTyping();
            }
            else
            {
                AudioPool.PlayOneShot(confirmSelection, 1, 1, false, 0);
                currentDialogue.SelectChoice(selected);
            }
        }

        if (changing)
        {
            Change();
        }
    }
    
    void Select(int dir)
    {
        AudioPool.PlayOneShot(switchSelection, 1, 1, false, 0);
        // Keeps the index within the shown choices: with 3 choices, up at 0 stays 0 and down at 2
        // stays 2.
        selected = Mathf.Clamp(selected + dir, 0, totalChoices - 1);
        for (int i = 0; i < choiceBox.Count; i++)
        {
            if (i == selected)
            {
                SetSprite(selectBox[i], choiceBox[i], selectedSprite);
                sel = selectBox[i].transform;
            }
            else
            {
                SetSprite(selectBox[i], choiceBox[i], defaultSprite);
                selectBox[i].transform.localScale = Vector3.one;
            }
        }
        changing = true;
        // Marks the start time for the scale animation that Change runs.
        start = Time.time;
    }

    private void SetSprite(Image i, Text t, Sprite s)
    {
        i.sprite = s;
        // The width fits the text plus 400 units of padding and never goes below 1000.
        i.rectTransform.sizeDelta = new Vector2(Mathf.Max(1000, t.preferredWidth + 400), i.rectTransform.sizeDelta.y);
    }

    void Type()
    {
        // Shows the first typePointer characters, so the first tick shows none. For "Hi", the
        // ticks show "" and then "H", and then EndTyping shows "Hi".
        dh.sayBox.text = "\"" + currentDialogue.say.Substring(0, typePointer) + "\"";
        AudioPool.PlayOneShot(talkIteration, 1, Random.Range(0.7f, 1.1f), false, 0);
        typePointer++;
        if (typePointer >= currentDialogue.say.Length)
        {
            EndTyping();
        }
    }

    void EndTyping()
    {
        // Stops the repeating Type call. Resetting the pointer makes the next line start from its
        // first character.
        CancelInvoke();
        typing = false;
        typePointer = 0;
        dh.sayBox.text = "\"" + currentDialogue.say +"\"";
        // Only the first totalChoices rows are shown; DrawDialogue hid all of them.
        for (int i = 0; i < totalChoices; i++)
        {
            dh.choiceBox[i].gameObject.SetActive(true);
            dh.selectBox[i].gameObject.SetActive(true);
        }
        // The parser has set selected to 0, so -1 clamps back to 0, highlights the first row and
        // plays the switch sound.
        dh.Select(-1);
    }

    void Change()
    {
        // For speed 0.075, the width heads toward the overshoot for 0.075 s, then toward targetMax
        // until 0.15 s, and then it snaps to targetMax.
        if (Time.time - start > speed * 2)
        {
            sel.localScale = new Vector3(targetMax, 1, 1);
            changing = false;
        }
        else if (Time.time - start > speed && Time.time - start < speed * 2)
        {
            float newState = Mathf.Lerp(sel.localScale.x, targetMax , Time.deltaTime * 30);
            sel.localScale = new Vector3(newState, 1, 1);
        }
        else if (Time.time - start < speed)
        {
            float newState = Mathf.Lerp(sel.localScale.x, targetMax * (1 + bounce), Time.deltaTime * 30);
            sel.localScale = new Vector3(newState, 1, 1);
        }
    }
}
