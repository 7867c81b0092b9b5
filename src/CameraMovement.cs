/*
 * Frames the player inside the active ScreenBox and rebuilds the parallax layer list when the
 * active box changes. ScreenBox calls SetActive when the player enters it. SetActive computes the
 * range the camera center may take, picks the box's children or Global Parallax as layers, snaps
 * the camera to the box's last view and fires onSceneChange. Update then eases the camera toward a
 * target in that range, and CameraSettings shifts the layers by the camera's motion.
 */
using System.Collections.Generic;
using UnityEngine;

public class CameraMovement : MonoBehaviour {
    public delegate void SceneChangeDelegate();

    [SerializeField]
    private float cameraEasing = 0.25f;

    [SerializeField]
    private float offsetCameraEasing = 5;

    public NewPlayer player;

    public ScreenBox active;

    private Vector2 min;

    private Vector2 max;

    private Vector2 playerRange;

    private Vector2 playerOffset = Vector2.zero;

    private Vector2 size;

    private GameObject currentParallax;

    public static CameraMovement c;

    private CameraSettings camset;

    public static SceneChangeDelegate onSceneChange;

    /// <summary>
    /// The first instance persists across scene loads as c; any later one destroys its own
    /// GameObject.
    /// </summary>
    private void Start() {
      if (c == null) {
        DontDestroyOnLoad(this);
        c = this;
      } else
        Destroy(this.gameObject);
      this.player = GameObject.Find("Player").GetComponent<NewPlayer>();
      this.camset = this.GetComponent<CameraSettings>();
      // orthographicSize is half the view height, so size holds the full view in world units.
      this.size.y = Camera.main.orthographicSize * 2f;
      this.size.x = this.size.y * Camera.main.aspect;
      this.SetGlobal();
    }

    public void SetGlobal() {
      if (!GameObject.Find("Global Parallax"))
        return;
      // Groups are flattened as SetParallax flattens them, so each layer has its origin.
      List<Transform> globalLayers = new List<Transform>();
      foreach (Transform layer in GameObject.Find("Global Parallax").transform) {
        if (layer.tag == "ParallaxGroup" && layer.position.z >= this.camset.orthoZero)
          this.RecursiveAdd(layer, globalLayers);
        else
          globalLayers.Add(layer);
      }
      foreach (Transform layer in globalLayers)
        this.GetComponent<CameraSettings>().layerOrigins.Add(new Vector3(layer.position.x, layer.position.y, 0.0f));
    }

    private void Update() {
      if (!this.active)
        return;
      this.MoveCamera(true);
    }

    public void SetActive(ScreenBox sb) {
      if (this.active == sb)
        return;
      FadeLoader.RefreshScreenTriggers();
      this.active = sb;

      this.playerOffset = sb.playerOffset;

      this.playerRange = new Vector2(this.active.max.x - this.active.min.x, this.active.max.y - this.active.min.y);
      // The camera center may move half the surplus of box over view either way: center.x 0, width
      // 40 and view width 20 give min.x -10 and max.x 10. A box narrower than the view makes Min
      // and Max both return the center, which locks that axis.
      this.min = new Vector2(Mathf.Min(this.active.center.x - (this.active.width - this.size.x) / 2f, this.active.center.x), Mathf.Min(this.active.center.y - (this.active.height - this.size.y) / 2f, this.active.center.y));
      this.max = new Vector2(Mathf.Max(this.active.center.x + (this.active.width - this.size.x) / 2f, this.active.center.x), Mathf.Max(this.active.center.y + (this.active.height - this.size.y) / 2f, this.active.center.y));
      if (sb.transform.childCount > 0)
        this.SetParallax(sb.gameObject);
      else {
        this.SetParallax(GameObject.Find("Global Parallax"));
        this.SetCamPos(active.lastCamPos);
        this.camset.UpdateParallax();
      }
      Debug.Log("Setting to " + (this.active.center + this.active.focusOffset));
      // Calling SkipParallax after the jump makes it count as no motion, so OrthoParallax does not
      // slide the layers by the jump distance; MoveCamera(false) then snaps to the exact target.
      this.SetCamPos(active.lastCamPos);
      this.camset.SkipParallax();
      this.MoveCamera(false);
      if (onSceneChange != null)
        onSceneChange();
    }

    private void SetCamPos(Vector3 pos) {
      Camera.main.transform.position = new Vector3(pos.x, pos.y, Camera.main.transform.position.z);
    }


    private void MoveCamera(bool lerp = true) {
      Vector2 focusPos = (Vector2) this.player.transform.position + playerOffset;
      Vector2 relative = new Vector2((focusPos.x - this.active.min.x) / this.playerRange.x, (focusPos.y - this.active.min.y) / this.playerRange.y);
      // The outer 10% on each side pins the camera at its limit: a fraction of 0.1 gives 0, 0.5
      // stays 0.5 and 0.9 gives 1.
      relative.x = Mathf.Clamp((relative.x - 0.1f) / 0.8f, 0.0f, 1f);
      relative.y = Mathf.Clamp((relative.y - 0.1f) / 0.8f, 0.0f, 1f);
      Vector2 camTarget = Vector2.zero;
      if (this.playerOffset == Vector2.zero)
          camTarget = new Vector2(relative.x * (this.max.x - this.min.x) + this.min.x, relative.y * (this.max.y - this.min.y) + this.min.y);
      else
          camTarget = new Vector2(Mathf.Clamp(focusPos.x, this.min.x, this.max.x), Mathf.Clamp(focusPos.y, this.min.y, this.max.y));
      // The factor is a per-frame share of the remaining distance: at 60 fps, an easing of 0.25
      // gives about 0.004 and an easing of 5 gives about 0.08.
      if (lerp)
          camTarget = Vector2.Lerp(Camera.main.transform.position, camTarget, Time.deltaTime * (this.playerOffset != Vector2.zero ? this.offsetCameraEasing : this.cameraEasing));
      this.SetCamPos(camTarget);
    }

    private void SetParallax(GameObject go) {
      if (this.currentParallax != null && this.currentParallax.Equals(go))
        return;
      if (this.currentParallax != null) {
        foreach (Transform child in this.currentParallax.transform)
          child.gameObject.SetActive(false);
      }
      this.currentParallax = go;
      this.camset.layers = new List<Transform>();
      if (go == null)
        return;
      // Children are copied first because the loop reparents some of them, which changes go's
      // child list.
      List<Transform> children = new List<Transform>();
      foreach (Transform t in go.transform)
          children.Add(t);
      foreach (Transform layer in children) {
        layer.gameObject.SetActive(true);
        // Layers in front of orthoZero get a scaled container; the name check stops an existing
        // container from being wrapped again when the box is revisited.
        if (layer.position.z < this.camset.orthoZero && layer.name != "ProceduralForegroundContainer") {
          // With orthoZero 0, orthoBack 30 and z -6, depth is 0.2; for a box 60 wide and a view 20
          // wide, extraWidth is 8 and the scale is 1 + 8/60, about 1.13.
          float depth = (this.camset.orthoZero - layer.position.z) / (this.camset.orthoBack - this.camset.orthoZero);
          float extraWidth = depth * (this.active.width - this.size.x);
          float extraHeight = depth * (this.active.height - this.size.y);
          bool widthDominant = extraWidth > extraHeight;
          GameObject container = new GameObject("ProceduralForegroundContainer");
          container.transform.SetParent(go.transform);
          container.transform.localPosition = new Vector3(0.0f, 0.0f, layer.position.z);
          container.transform.localPosition += widthDominant ? new Vector3(0.0f, layer.localPosition.y, 0.0f) : new Vector3(layer.localPosition.x, 0.0f, 0.0f);
          layer.SetParent(container.transform);
          float scale = widthDominant ? extraWidth / this.active.width : extraHeight / this.active.height;
          container.transform.localScale = Vector3.one * (1f + scale);
          this.camset.layers.Add(container.transform);
        } else if (layer.tag == "ParallaxGroup")
          this.RecursiveAdd(layer, this.camset.layers);
        else
          this.camset.layers.Add(layer);
      }
    }

    /// <summary>
    /// Flattens nested ParallaxGroup children into layers; a tagged child with no children is added
    /// as a layer itself.
    /// </summary>
    private void RecursiveAdd(Transform t, List<Transform> layers) {
      foreach (Transform child in t) {
        if (child.childCount > 0 && child.tag == "ParallaxGroup")
          this.RecursiveAdd(child, layers);
        else
          layers.Add(child);
      }
    }

    public Vector2 GetSize() {
      float height = Camera.main.orthographicSize * 2f;
      return new Vector2(height * Camera.main.aspect, height);
    }
}
