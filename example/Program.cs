// The start: plays the host's part for the example scene. Each line of standard input names the
// keys to hold (KeyCode names) and a frame count, default 1, e.g. "RightArrow 30", "Z", "40".
// After each line it prints the player's position, what the dialogue box shows and the health of
// the wooden box and the spider. End of input, or the game quitting, ends it.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static void Main()
    {
        bool quit = false;
        Application.quitting += () => quit = true;
        ExampleScene.Register();
        SceneManager.LoadScene(0);
        Engine.Step(25);
        Console.WriteLine(Describe());
        string line;
        while (!quit && (line = Console.ReadLine()) != null)
        {
            List<KeyCode> keys = new List<KeyCode>();
            int frames = 1;
            foreach (string word in line.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                if (int.TryParse(word, out int n))
                {
                    frames = n;
                }
                else if (Enum.TryParse(word, out KeyCode key))
                {
                    keys.Add(key);
                }
                else
                {
                    Console.WriteLine("unknown key: " + word);
                }
            }
            Input.SetKeys(keys);
            Engine.Step(frames);
            Console.WriteLine(quit ? "quit" : Describe());
        }
    }

    static string Describe()
    {
        NewPlayer p = NewPlayer.p;
        string text = p ? "player " + (Vector2)p.transform.position + (p.jumping || !p.OnGround() ? " in the air" : " on the ground") : "no player";
        DialogueHandler dh = DialogueHandler.dh;
        if (dh && dh.sayBox.gameObject.activeSelf)
        {
            text += " | " + dh.nameBox.text + ": " + dh.sayBox.text;
            for (int i = 0; i < dh.choiceBox.Count; i++)
            {
                if (dh.choiceBox[i].gameObject.activeSelf)
                {
                    text += (i == DialogueHandler.selected ? " [>" : " [") + dh.choiceBox[i].text + "]";
                }
            }
        }
        text += " | box " + Health(UnityEngine.Object.FindObjectsOfType<WoodenBox>()) + " | spider " + Health(UnityEngine.Object.FindObjectsOfType<Spider>());
        return text;
    }

    static string Health(Breakable[] found)
    {
        return found.Length > 0 ? found[0].health + "/" + found[0].maxHealth : "gone";
    }
}
