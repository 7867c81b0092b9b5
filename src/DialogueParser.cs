/*
 * Loads a conversation script as non-blank lines and walks through it with a pointer. A block
 * starts at a line with a label and "::". After it come "//" command lines, the spoken line, and
 * then "//[path] text" choice lines whose path names the label to jump to. Entering picks the
 * "start" block for the player's next talk count with this character, and drops to lower counts
 * when that block is missing or its item requirement fails. Each step runs the commands, reads the
 * line and the choices, and hands them to the shared DialogueHandler, which later calls
 * SelectChoice.
 */
using UnityEngine;
using System.Collections.Generic;

public class DialogueParser : MonoBehaviour
{
    /// <summary>
    /// Choice texts and their target labels are parallel lists that share an index.
    /// </summary>
    public List<string> choices = new List<string>();
    public List<string> choicePaths = new List<string>();
    public string filePath;
    private string[] dialogue;
    public string npcName;
    public string say;
    /// <summary>
    /// Points at the current block label, then at the spoken line once GetSay runs.
    /// </summary>
    private int pointer;

    public bool finished;
    [HideInInspector]
    public bool justExited;
    DialogueTrigger dt;

    void Start()
    {
        dt = GetComponent<DialogueTrigger>();
        TextAsset txt = Resources.Load("Dialogues/" + filePath) as TextAsset;
        char[] splitter = { '\r', '\n' };
        // Splitting on both characters with RemoveEmptyEntries handles CRLF and LF endings and
        // drops blank lines, so indexes never count empty lines.
        dialogue = txt.text.Split(splitter, System.StringSplitOptions.RemoveEmptyEntries);
        if (npcName == string.Empty)
        {
            // Without a set name, the file's first line is the name.
            npcName = dialogue[0];
        }
    }

    public void EnterDialogue(AudioClip enterSound)
    {
        Debug.Log("Starting dialogue");
        bool valid = false;
        for (int i = 0; i < dialogue.Length; i++)
        {
            // Looks for "startN::", where N is one more than the talk count: a count of 2 looks
            // for "start3::".
            if (dialogue[i].StartsWith("start" + (PlayerStats.p.GetTalk(npcName) + 1) + "::"))
            {
                pointer = i;
                if (HasItem())
                {
                    valid = true;
                    // Raising the count makes the next entry look for the following block.
                    PlayerStats.p.IncTalk(npcName, 1);
                    break;
                }
            }
        }

        if (!valid)
        {
            // Otherwise the count is lowered and the search runs again, so the latest earlier
            // block that qualifies is used. When not even start1 qualifies, nothing opens.
            if (PlayerStats.p.GetTalk(npcName) < 1)
            {
                return;
            }
            PlayerStats.p.IncTalk(npcName, -1);
            EnterDialogue(enterSound);
        }
        else
        {
            PlayerStats.inDialogue = true;

            DialogueHandler.currentDialogue = this;
            DialogueHandler.selected = 0;
            DialogueHandler.Enable();

            if (GetComponent<DialogueTrigger>().automatic)
            {
                // Stops an automatic trigger from firing again while this conversation is open.
                GetComponent<DialogueTrigger>().canStart = false;
            }

            NextDialogue(enterSound);
        }
    }

    public bool HasItem()
    {
        // Only the line right after the label is checked. "//need " is 7 characters, so "//need
        // key" requires "key".
        if (dialogue[pointer + 1].StartsWith("//need"))
        {
            string item = dialogue[pointer + 1].Substring(7);
            if (PlayerStats.p.inventory.Contains(item))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        return true;
    }
    
    void NextDialogue(AudioClip sound = null)
    {
        // Commands run before the line is read, so "close" can end the conversation before
        // anything is drawn; the return below skips the drawing.
        ParseCommands();

        if (!PlayerStats.inDialogue) { return; }

        if (sound)
        {
            AudioPool.PlayOneShot(sound, 1, 1, false, 0);
        }
        
        say = GetSay();
        GetChoices();
        DrawDialogue();
    }
    
    void ParseCommands()
    {
        string command;
        int offset = 1;
        // Reads consecutive "//" lines after the pointer and stops at the first other line, which
        // is the spoken line.
        while (dialogue[pointer + offset].StartsWith("//"))
        {
            // Strips "//". The offsets 5 and 7 skip "give ", "remove " and "radius ".
            command = dialogue[pointer + offset].Substring(2);
            if (command.StartsWith("give"))
            {
                PlayerStats.p.AddItem(command.Substring(5));
            }
            else if (command.StartsWith("remove"))
            {
                PlayerStats.p.RemoveItem(command.Substring(7));
            }
            else if (command.Equals("close"))
            {
                EndDialogue();
            }
            else if (command.StartsWith("auto"))
            {
                // Any "auto" command containing "true" turns automatic on; any other turns it off.
                dt.automatic = command.Contains("true");
            }
            else if (command.StartsWith("radius"))
            {
                float d;
                float.TryParse(command.Substring(7), out d);
                // Stored squared, so "radius 3" gives 9. A failed parse leaves 0.
                dt.range = d * d;
            }
            else if (command.Equals("end"))
            {
                finished = true;
            }

            offset++;

            if (pointer + offset >= dialogue.Length)
            {
                break;
            }
        }
    }

    string GetSay()
    {
        int lineNumber = pointer;
        for (int i = pointer + 1; i < dialogue.Length; i++)
        {
            if (dialogue[i].StartsWith("//"))
            {
                continue;
            }
            else
            {
                // Moving the pointer to the spoken line lets GetChoices read what follows it.
                pointer = i;
                return dialogue[i];
            }
        }
        Debug.LogError("No dialogue found in " + filePath + " (line " + lineNumber + ").");
        return string.Empty;
    }

    void GetChoices()
    {
        choices = new List<string>();
        choicePaths = new List<string>();
        // Choice lines must follow right away. "//[a2] Sure." gives path "a2" and text "Sure.",
        // because index + 2 skips "] ".
        for (int i = pointer + 1; i < dialogue.Length; i++)
        {
            if (dialogue[i].StartsWith("//["))
            {
                int index = dialogue[i].IndexOf("]");
                choicePaths.Add(dialogue[i].Substring(3, index - 3));
                choices.Add(dialogue[i].Substring(index + 2));
            }
            else
            {
                break;
            }
        }
    }

    void DrawDialogue()
    {
        DialogueHandler.dh.nameBox.text = npcName;
        DialogueHandler.dh.sayBox.text = "\"" + say + "\"";

        // Uses minus half the preferred width, but no further left than half the box: 300
        // preferred in an 800 box gives -150, and 1000 preferred gives -400.
        float x = Mathf.Max(-DialogueHandler.dh.sayBox.preferredWidth / 2, -DialogueHandler.dh.sayBox.rectTransform.rect.width / 2);
        DialogueHandler.dh.sayBox.rectTransform.localPosition = new Vector3(x, DialogueHandler.dh.sayBox.rectTransform.localPosition.y, 0);

        for (int i = 0; i < DialogueHandler.dh.choiceBox.Count; i++)
        {
            if (i < choices.Count) { DialogueHandler.dh.choiceBox[i].text = choices[i]; }
            // Rows beyond the choice count keep their old text, but they are hidden like the rest
            // until typing ends.
            DialogueHandler.dh.choiceBox[i].gameObject.SetActive(false);
            DialogueHandler.dh.selectBox[i].gameObject.SetActive(false);
        }
        DialogueHandler.totalChoices = choices.Count;
        DialogueHandler.StartChoice();
    }

    public void SelectChoice(int c)
    {
        // The first line that begins with the chosen path and "::" wins. Without one, nothing
        // changes.
        for (int i = 0; i < dialogue.Length; i++)
        {
            if (dialogue[i].StartsWith(choicePaths[c] + "::"))
            {
                pointer = i;
                // New choices start highlighted at the top.
                DialogueHandler.selected = 0;
                NextDialogue();
                return;
            }
        }
    }

    void EndDialogue()
    {
        justExited = true;
        DialogueHandler.Disable();
    }
}
