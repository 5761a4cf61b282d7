/*
 * Eases this camera over 1.25 seconds to tweenHere's position and rotation, while the field of
 * view narrows from 60 to 25 through the ZoomIn callback. It also keeps a three-slot history of
 * recent directions.
 */
using UnityEngine;

public class ZoomAndPinchCamera : MonoBehaviour {
    public Transform tweenHere;

    private Vector2 avgLastDirection = Vector2.zero;
    public float maxMagnitude = 60;
    public float flingDecayRate = 40;
    public Vector3 minimumPosition;
    public Vector3 maximumPosition;

    private Vector2 lastMousePosition; //debug...
    public Vector2 worldUnitsPerMousePixel;
    public float cameraZoomSpeed = 2;
    private bool lastFrameHadTwoTouches = false;
    private float lastDelta = 0;
    private float touchdownDelta = 0;

    /// <summary>
    /// Start sets every slot to x = 10000, which marks it as empty.
    /// </summary>
    Vector2[] lastDirections = new Vector2[3];
    private float magnitude = 0;
    private bool downLastFrame = false;

	// Use this for initialization
	void Start () {
        for (int i = 0; i < 3; i++) {
            lastDirections[i] = new Vector2(10000, 10000);
        }

        iTween.MoveTo(this.gameObject, tweenHere.position, 1.25f);
        iTween.RotateTo(this.gameObject, tweenHere.eulerAngles, 1.25f);
        // iTween calls ZoomIn by name on each update with the eased field of view.
        iTween.ValueTo(this.gameObject, iTween.Hash("time", 1.25f, "from", 60, "to", 25, "onupdate", "ZoomIn", "easetype", iTween.EaseType.easeOutQuad));
	}

    void ZoomIn(float val) {
        camera.fov = val;
        ScDebug.Log(Time.time);
    }

    /// <summary>
    /// Fills the first empty slot, or shifts out the oldest entry once all three are full.
    /// </summary>
    void AddLastDirection(Vector2 last) {
        if (lastDirections[0].x == 10000) {
            lastDirections[0] = last;
        }
        else if (lastDirections[1].x == 10000) {
            lastDirections[1] = last;
        }
        else if (lastDirections[2].x == 10000) {
            lastDirections[2] = last;
        }
        else {
            lastDirections[0] = lastDirections[1];
            lastDirections[1] = lastDirections[2];
            lastDirections[2] = last;
        }
    }

    /// <summary>
    /// Averages only the slots not marked empty.
    /// </summary>
    Vector2 GetAverageLastDirection() {
        Vector2 dirSum = Vector2.zero;
        int dirCount = 0;
        for (int i = 0; i < 3; i++) {
            if (lastDirections[i].x != 10000) {
                dirSum += lastDirections[i];
                dirCount++;
            }
        }

        return dirSum / dirCount;
    }
}
