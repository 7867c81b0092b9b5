/*
 * Switches scenes by keeping them loaded additively, each with a root GameObject found by the
 * scene's name, and by toggling those roots active rather than unloading them. The static state is
 * shared by all calls: sceneGOs holds the loaded roots, sceneLinks the Transitions registered per
 * scene, and loadQueue the scene names waiting to load. TriggerPreloads calls Preload on the
 * active scene's transitions and starts PreloadCoroutine, which destroys roots no longer queued
 * and loads queued scenes as hidden roots. Load fades to black, waits for the target root,
 * teleports the player, swaps the active root, refreshes triggers, restarts preloading and fades
 * back in.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class FadeLoader : MonoBehaviour {
    /// <summary>
    /// A sprite on the camera's "Fader" child; its alpha runs from 0 (scene visible) to 1 (black).
    /// </summary>
    static SpriteRenderer fader;
    /// <summary>
    /// A scene name is present here only after its additive load has finished, which is the
    /// condition LoadCoroutine waits on.
    /// </summary>
    static Dictionary<string, GameObject> sceneGOs = new Dictionary<string, GameObject>();
    static Dictionary<string, List<Transition>> sceneLinks = new Dictionary<string, List<Transition>>();
    static List<string> allLoadedScenes = new List<string>();
    static List<string> loadQueue = new List<string>();

    static Transform p;
    public static FadeLoader fl;
    static string transitionToScene;
    static Vector2 transitionToCoords;
    /// <summary>
    /// start is shared by IntroFade and LoadCoroutine.
    /// </summary>
    static float fadeOutDuration, fadeInDuration, startingAlpha, start;
    public static bool isLoading;
    static bool isPreloading;
    static AsyncOperation async;
    static IEnumerator preloading, loading;
    public static string activeScene;
    public static List<Trigger> SceneRefreshTriggers = new List<Trigger>();
    public static List<Trigger> ScreenRefreshTriggers = new List<Trigger>();
    void Awake() {
        // Only the first instance survives and persists across loads; duplicates destroy
        // themselves and skip the setup below.
        if (fl == null) {
            fl = this;
            DontDestroyOnLoad(this);
        } else {
            Destroy(gameObject);
            return;
        }
        fader = Camera.main.transform.Find("Fader").GetComponent<SpriteRenderer>();
        p = GameObject.Find("Player").transform;
        activeScene = SceneManager.GetActiveScene().name;
        if (!sceneLinks.ContainsKey(activeScene)) {
            sceneLinks.Add(activeScene, new List<Transition>());
        }
        sceneGOs.Add(activeScene, GameObject.Find(activeScene));
        // The first preload pass runs 0.25 s after Awake rather than at once.
        Invoke("InitialPreload",0.25f);
    }

    void InitialPreload() {
        TriggerPreloads();
    }

    public void Start() {
        StartCoroutine(IntroFade());
    }

    public IEnumerator IntroFade() {
        start = Time.time;
        while (Time.time - start < 3f) {
            // Alpha falls linearly from 1 to 0 over three seconds, so it is 0.5 at 1.5 s.
            fader.color = new Color(0, 0, 0, 1f-(Time.time - start)/3f);
            yield return null;
        }
        fader.color = new Color(0, 0, 0, 0);
    }

    static void TriggerPreloads() {
        foreach (Transition t in sceneLinks[activeScene]) {
            t.Preload();
        }

        // isPreloading is set inside PreloadCoroutine, which keeps a second pass from starting
        // while one is running.
        if (!isPreloading) {
            preloading = PreloadCoroutine();
            fl.StartCoroutine(preloading);
        }
    }

    public static void Preload(string scene,int priority) {
        // priority acts as an insertion index: with queue [A, B], Preload(C, 0) gives [C, A, B],
        // and Preload(D, 5) appends D.
        if (loadQueue.Count <= priority) {
            loadQueue.Add(scene);
        } else {
            loadQueue.Insert(priority,scene);
        }

        // Records each scene name ever queued; only RestartAll empties it.
        if (!allLoadedScenes.Contains(scene)) {
            allLoadedScenes.Add(scene);
        }
    }

    static IEnumerator PreloadCoroutine() {
        isPreloading = true;
        // Pruning and loading start only after the rest of the current frame.
        yield return new WaitForEndOfFrame();
        
        // Keys are collected first and removed after the loop, because a dictionary cannot change
        // while its keys are being enumerated.
        List<string> removeKeys = new List<string>();
        foreach (string s in sceneGOs.Keys) {
            // A root survives only if it is the active scene or the new pass queued it again, so
            // scenes not linked from the current scene are dropped.
            if (!loadQueue.Contains(s) && activeScene != s) {
                Destroy(sceneGOs[s]);
                removeKeys.Add(s);
            }
        }
        for (int i = 0; i < removeKeys.Count; i++) {
            sceneGOs.Remove(removeKeys[i]);
        }

        foreach (string s in loadQueue) {
            if (!sceneGOs.ContainsKey(s)) {
                if (!sceneLinks.ContainsKey(s)) {
                    sceneLinks.Add(s, new List<Transition>());
                }
                // Scenes load one at a time, and each load finishes before the next begins.
                async = SceneManager.LoadSceneAsync(s, LoadSceneMode.Additive);
                async.allowSceneActivation = true;
                while (!async.isDone) {
                    yield return null;
                }
                // Deactivating the root keeps the preloaded scene hidden until LoadCoroutine
                // enables it.
                sceneGOs.Add(s, GameObject.Find(s));
                sceneGOs[s].SetActive(false);
            }
        }
        loadQueue = new List<string>();
        isPreloading = false;
    }

    public static void AddTransition(string s, Transition t) {
        // The key s must already exist; Awake creates it for the starting scene and
        // PreloadCoroutine creates it before each load.
        sceneLinks[s].Add(t);
    }

    public static void Load(string scene, Vector2 newPos, float fadeOut, float fadeIn) {
        transitionToScene = scene;
        transitionToCoords = newPos;
        fadeOutDuration = fadeOut;
        fadeInDuration = fadeIn;

        // A second Load during a transition stops the first coroutine and restarts the whole fade
        // toward the new target.
        if (isLoading) {
            fl.StopCoroutine(loading);
        }
        loading = LoadCoroutine();
        fl.StartCoroutine(loading);
    }

    static IEnumerator LoadCoroutine() {
        isLoading = true;

        // trigger fade out
        Camera.main.GetComponent<CameraSettings>().disabled = true;
        p.GetComponent<NewPlayer>().disabled = true;
        start = Time.time;
        while (Time.time - start < fadeOutDuration) {
            fader.color = new Color(0, 0, 0, (Time.time - start)/fadeOutDuration);
            yield return null;
        }
        fader.color = new Color(0, 0, 0, 1);

        yield return new WaitForSeconds(0.5f);

        // wait for preloading to finish
        while (!sceneGOs.ContainsKey(transitionToScene)) {
            yield return null;
        }
        
        p.GetComponent<NewPlayer>().Teleport(
            new Vector3(transitionToCoords.x, transitionToCoords.y, p.position.z)
        );
        Camera.main.GetComponent<CameraSettings>().disabled = false;
        Camera.main.GetComponent<CameraMovement>().SetGlobal();

        sceneGOs[transitionToScene].SetActive(true);
        RefreshScreenTriggers();
        RefreshSceneTriggers();
        // The previous scene's root is only hidden, so a later transition back can reactivate it
        // without reloading.
        GameObject.Find(activeScene).SetActive(false);
        activeScene = transitionToScene;
        p.GetComponent<NewPlayer>().disabled = false;

        // start preloading
        if (isPreloading) {
            fl.StopCoroutine(preloading);
            isPreloading = false;
        }
        TriggerPreloads();

        // trigger fade in
        start = Time.time;
        while (Time.time - start < fadeInDuration) {
            fader.color = new Color(0, 0, 0, 1 - (Time.time - start)/fadeInDuration);
            yield return null;
        }
        fader.color = new Color(0, 0, 0, 0);
        isLoading = false;
    }

    /// <summary>
    /// Fades within the loaded scenes: black out, teleport, hold for blackTime, then fade in.
    /// Callers run it with StartCoroutine.
    /// </summary>
    public static IEnumerator FadeScreens(Vector2 newPos, float fadeTime = 1f, float blackTime = 0.5f) {
        p.GetComponent<NewPlayer>().disabled = true;
        Camera.main.GetComponent<CameraSettings>().disabled = true;
        float screenStart = Time.time;
        Debug.Log("Fading out " + Time.time);
        while (Time.time - screenStart < fadeTime) {
            fader.color = new Color(0, 0, 0, (Time.time - screenStart)/fadeTime);
            yield return null;
        }
        fader.color = new Color(0, 0, 0, 1);

        p.GetComponent<NewPlayer>().Teleport(new Vector3(newPos.x, newPos.y, p.position.z));
        // The camera is re-enabled at the start of the black hold, right after the teleport.
        Camera.main.GetComponent<CameraSettings>().disabled = false;
        
        Debug.Log("Black " + Time.time);
        
        yield return new WaitForSeconds(blackTime);

        screenStart = Time.time;
        // Player control returns as the fade-in begins.
        p.GetComponent<NewPlayer>().disabled = false;
        Debug.Log("Fading in " + Time.time);
        while (Time.time - screenStart < fadeTime) {
            fader.color = new Color(0, 0, 0, 1 - (Time.time - screenStart)/fadeTime);
            yield return null;
        }
        fader.color = new Color(0, 0, 0, 0);
        Debug.Log("Done " + Time.time);
    }

    static void RefreshSceneTriggers() {
        foreach (Trigger t in SceneRefreshTriggers) {
            // The Unity null check skips destroyed triggers; visual triggers also get their
            // component re-enabled.
            if (t && t.isVisual) t.enabled = true;
            if (t) t.gameObject.SetActive(true);
        }
        // Clearing means a trigger is refreshed once per registration and must be added again with
        // AddRefreshTrigger.
        SceneRefreshTriggers.Clear();
    }

    public static void RefreshScreenTriggers() {
        foreach (Trigger t in ScreenRefreshTriggers) {
            if (t && t.isVisual) t.enabled = true;
            if (t) t.gameObject.SetActive(true);
        }
        ScreenRefreshTriggers.Clear();
    }

    public static void AddRefreshTrigger(Trigger t) {
        // Triggers with any other refresh setting are not stored.
        if (t.refresh == TriggerRefresh.OnSceneLoad) {
            SceneRefreshTriggers.Add(t);
        } else if (t.refresh == TriggerRefresh.OnScreenChange){
            ScreenRefreshTriggers.Add(t);
        }
    }

    /// <summary>
    /// Static fields survive scene loads, so they are reset here before every active GameObject is
    /// destroyed and build index 0 is loaded on its own.
    /// </summary>
    public static void RestartAll() {
        sceneGOs.Clear();
        sceneLinks.Clear();
        allLoadedScenes.Clear();
        loadQueue.Clear();
        isLoading = isPreloading = false;
        SceneRefreshTriggers.Clear();
        ScreenRefreshTriggers.Clear();
        GameMaster.frameActivators.Clear();
        CameraMovement.onSceneChange = null;
        PlayerStats.inDialogue = false;
        GameObject[] go = GameObject.FindObjectsOfType<GameObject>();
        for (int i = 0; i < go.Length; i++) Destroy(go[i]);
        SceneManager.LoadScene(0);
    }
}
