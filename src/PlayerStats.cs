/*
 * Holds the player's progress: an inventory of item strings, per-NPC talk counters and a list of
 * triggers already activated. The first instance to Start becomes the static p that other scripts
 * use. Adding an item can set off scene effects through AddAnim. The static AddTrigger and
 * FindTrigger record and look up triggers by scene name plus position.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PlayerStats : MonoBehaviour
{
    //static Vars
    public static bool inDialogue;

    public static PlayerStats p;

    //Instanced Vars
    public List<string> inventory = new List<string>();
    public Dictionary<string, int> npcTalk = new Dictionary<string, int>();
    List<string> activatedSceneTriggers = new List<string>();  

    // Start is called before the first frame update
    void Start()
    {
        // Later instances leave p unchanged, so the first one stays the shared one.
        if(p == null)
            p = this;
    }

    /// <summary>
    /// Reading the count for an unknown name also inserts it at zero.
    /// </summary>
    public int GetTalk(string name)
    {
        if (!npcTalk.ContainsKey(name))
            npcTalk.Add(name, 0);
        return npcTalk[name];
    }
    public void IncTalk(string name, int i)
    {
        if (!npcTalk.ContainsKey(name))
            npcTalk.Add(name, 0);
        npcTalk[name] += i;
    }
    
    public void AddItem(string item)
    {
        bool quiet = false;
        // A "quiet" prefix stores the item without effects; Substring(6) drops the prefix plus one
        // separator character, so "quiet_bird" becomes "bird".
        if (item.StartsWith("quiet"))
        {
            quiet = true;
            item = item.Substring(6);
        }

        // Duplicate items are ignored, so their effects fire only the first time an item is added.
        if (!inventory.Contains(item))
        {
            inventory.Add(item);
            if(!quiet)
                AddAnim(item);
        }
    }

    public void RemoveItem(string item)
    {
        if (inventory.Contains(item))
        {
            inventory.Remove(item);
            RemoveAnim(item);
        }
    }

    public bool GetItem(string item)
    {
        return inventory.Contains(item);
    }

    /// <summary>
    /// Each branch finds scene objects by name and expects them to exist when that item is gained.
    /// </summary>
    void AddAnim(string item)
    {
        if (item.Equals("bird"))
            Bird.b.FreeBird();
        if (item.Equals("foundSimeon"))
        { }
        if (item.Equals("insulin"))
        {
            Bird.b.SetHook(true);
            Insulin i = GameObject.Find("Insulin").GetComponent<Insulin>();
            AudioPool.PlayOneShot(i.birdFlutter);
            AudioPool.PlayOneShot(i.itemGet);        
        }
        if (item.Equals("popped"))
        {
            Bird.b.SetHook(false);
            GameObject.Find("Fatty Fat Cakes").GetComponent<Animator>().SetBool("Stuck", false);
        }
        if (item.Equals("OpenSwordDoor"))
        {
            GameObject.Find("Secret Room 1").GetComponent<AnimationTrigger>().TriggerAnimation();
        }
                
        Debug.Log("You got the <" + item + "> !");
    }

    void RemoveAnim(string item)
    {
        
    }

    public static void AddTrigger(Trigger t)
    {
        if (!p)
            return;

        // The key joins scene name, x and y with |, so two triggers at the same position in one
        // scene share a record.
        string key = SceneManager.GetActiveScene().name + "|" + t.transform.position.x + "|" + t.transform.position.y;
        // A trigger already recorded is deactivated on a later call, unless it is visual.
        if(!p.activatedSceneTriggers.Contains(key))
            p.activatedSceneTriggers.Add(key);
        else if(!t.isVisual)
            t.gameObject.SetActive(false);
    }

    public static bool FindTrigger(Trigger t)
    {
        if (!p)
            return false;
        if (p.activatedSceneTriggers.Count < 1)
            return false;

        string key = SceneManager.GetActiveScene().name + "|" + t.transform.position.x + "|" + t.transform.position.y;
        return p.activatedSceneTriggers.Contains(key);        
    }
}
