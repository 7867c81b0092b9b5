using UnityEngine;

public enum TriggerRefresh
{
    Persistent,
    OnSceneLoad,
    OnScreenChange
}

public class Trigger : MonoBehaviour
{
    public TriggerRefresh refresh;
    public bool isVisual;
    public float range = 1;

    protected Animator interact;
    protected Transform p;

    public virtual void Start()
    {
        p = GameObject.Find("Player").transform;
        if (PlayerStats.FindTrigger(this))
            PlayerStats.AddTrigger(this);
    }

    public virtual void OnEnable()
    {
        p = GameObject.Find("Player").transform;
    }

    public virtual void Update()
    {
        if (!CheckForActivate())
            return;

        Activate();

        if (refresh == TriggerRefresh.Persistent)
        {
            PlayerStats.AddTrigger(this);
        }
        else
        {
            FadeLoader.AddRefreshTrigger(this);
            if (isVisual)
                enabled = false;
            else
                gameObject.SetActive(false);
        }
    }

    protected virtual bool CheckForActivate()
    {
        return ((Vector2)(p.position - transform.position)).sqrMagnitude < range && !PlayerStats.inDialogue;
    }

    protected virtual void Activate()
    {
    }

    protected void SetInteract()
    {
        interact = Instantiate(InputHandler.interactPrefab, transform).GetComponent<Animator>();
    }
}
