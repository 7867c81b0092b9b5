/*
 * Shifts the registered parallax layers each frame in proportion to how far the camera moved and
 * to each layer's depth between orthoZero and orthoBack. CameraMovement fills layers and calls
 * SkipParallax or UpdateParallax when it switches boxes. LateUpdate runs the shift after the
 * camera has moved in Update, then records the camera position for the next frame.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CameraSettings : MonoBehaviour {
    private static CameraSettings cam;

    [SerializeField]
    public float orthoFront = -10f;

    [SerializeField]
    public float orthoBack = 30f;

    [SerializeField]
    public float orthoZero;

    [SerializeField]
    public float xScaling = 1f;

    [SerializeField]
    public float yScaling = 1f;

    public bool disabled;

    public static float defaultOrtho;
    public List<Transform> layers = new List<Transform>();
    public List<Vector3> layerOrigins = new List<Vector3>();
    private Vector3 prevCamPos;

    private void Start() {
        if (!cam)
            cam = this;
        defaultOrtho = Camera.main.orthographicSize;
        // The camera is placed at z orthoFront - orthoZero, which is -10 with the defaults.
        Camera.main.transform.position = new Vector3(Camera.main.transform.position.x, Camera.main.transform.position.y, this.orthoFront - this.orthoZero);
       
        CameraSettings.SetCamZoom(defaultOrtho);

        prevCamPos = Camera.main.transform.position;
    }

    private void TestFrame(Scene s, LoadSceneMode m) {
        var v = GameObject.Find("startingFrame").GetComponent<ScreenBox>().center;
        this.GetComponent<CameraMovement> ().player.transform.position = new Vector3 (v.x, v.y, this.GetComponent<CameraMovement> ().player.transform.position.z);
        // The handler removes itself, so the player is placed on startingFrame's center after one
        // scene load only.
        SceneManager.sceneLoaded -= TestFrame;
    }

    public static void SetCamZoom(float oSize) {
        Camera.main.orthographicSize = oSize;
    }

    private void LateUpdate() {
        this.OrthoParallax();

        this.prevCamPos = Camera.main.transform.position;
    }

    public void OrthoParallax() {
        if (this.disabled)
            return;
        Vector3 delta = Camera.main.transform.position - this.prevCamPos;
        Vector3 planarDelta = new Vector3(delta.x, delta.y, 0.0f);
        for (int index = 0; index < this.layers.Count; ++index) {
            if (!this.layers[index])
                continue;
            // With the defaults, z 15 gives 0.5, so the layer follows half the camera motion and
            // appears to scroll at half speed; z 30 gives 1 and the layer stays fixed on screen;
            // negative z moves against the camera.
            float depthFactor = (this.layers[index].position.z - this.orthoZero) / (this.orthoBack - this.orthoZero);
            this.layers[index].position = this.layers[index].position + Vector3.Scale(planarDelta, new Vector2(depthFactor * this.xScaling, depthFactor * this.yScaling));
        }
    }

    public void SkipParallax() {
        this.prevCamPos = Camera.main.transform.position;
    }

    public void SetPrev(Vector3 pos) {
        this.prevCamPos = pos;
    }

    public void UpdateParallax() {
        for (int index = 0; index < this.layers.Count; ++index) {
            // Unlike OrthoParallax, this sets absolute positions from layerOrigins, so
            // layerOrigins needs an entry for every index of layers; z comes from the layer
            // itself.
            Vector3 camPos = Vector3.Scale(Camera.main.transform.position, new Vector3(1f, 1f, 0.0f));
            float depthFactor = (this.layers[index].position.z - this.orthoZero) / (this.orthoBack - this.orthoZero);
            Vector3 offset = new Vector3(camPos.x * depthFactor * this.xScaling, camPos.y * depthFactor * this.yScaling, this.layers[index].position.z);
            this.layers[index].position = offset + this.layerOrigins[index];
        }
    }
}
