using UnityEngine;

public class Transition : Trigger
{
    public string targetScene;
    public Vector2 targetPosition;
    public float fadeOutTime = 1;
    public float fadeInTime = 1;
    public int preloadPriority;

    void Awake()
    {
        refresh = TriggerRefresh.OnScreenChange;
        FadeLoader.AddTransition(transform.root.name, this);
    }

    public void Preload()
    {
        FadeLoader.Preload(targetScene, preloadPriority);
    }

    protected override void Activate()
    {
        if (targetScene == FadeLoader.activeScene)
            FadeLoader.fl.StartCoroutine(FadeLoader.FadeScreens(targetPosition));
        else
            FadeLoader.Load(targetScene, targetPosition, fadeOutTime, fadeInTime);
    }
}
