/*
 * Runs the tactical camera as a chain of three transforms. The pivot pans across the level. The
 * parent holds height and tilt. This transform's local z, taken from notFov, acts as zoom. Gesture
 * callbacks pan the pivot directly or leave orbitSpeed and zoomSpeed for Update to apply, clamp
 * and then clear each frame. Transitions, focus moves and the flyby hand-off run through iTween
 * tweens that call methods of this class by their string names. Other views (broCamera, followCam,
 * the flyby camera) take over rendering by flipping the enabled flags on the cameras.
 */
using UnityEngine;

public class GameCamera : MonoBehaviour {
    /// <summary>
    /// Update acts only on OverFreeMovement and OverLocked. Transitions set TransToOver, and
    /// EndFocus or FinishedTransToOver then pick OverLocked while the game is paused and
    /// OverFreeMovement otherwise.
    /// </summary>
    public enum CameraState {
        IsoFreeMovement,
        IsoCentering,
        IsoRotating,
        IsoLocked,
        OverFreeMovement,
        OverLocked,
        TransToOver,
        TransToIso,
        FollowSquad,
        FollowSquadBTS,
        ActionCam
    }

    /// <summary>
    /// While true, one-finger drags do not pan the pivot.
    /// </summary>
    public bool movementClaimed = false;

    //FOLLOW CAM -------
    public LevelFlyby flybyCam;
    public Camera followCam;
    public Camera broCamera;
    /// <summary>
    /// Created in Start. HandleBehindCamera parents it to a character's camera pivot and uses it as
    /// the point broCamera moves toward.
    /// </summary>
    [System.NonSerialized] public Transform broCameraGoto;
    [System.NonSerialized] public ActionCamera actionCam;
    public PlayMakerFSM fadeThing;
    public Vector3 followEndGoal;
    public bool followCamTransitioning = false;
    public Transform followCamTransTarget;
    private Vector3 followCamEndPos;
    private Quaternion followCamEndRot;
    //----

    private Vector2 avgLastDirection = Vector2.zero;
    public float maxMagnitude = 60;
    public float flingDecayRate = 40;

    public Transform pivot;
    public Transform isoTrans;
    public Transform overTrans;
    public Transform rotatedPivot;
    /// <summary>
    /// Only the y components are used for clamping the pivot; x and z limits come from clampX and
    /// clampZ. The gizmo draws the x/z rectangle.
    /// </summary>
    public Vector3 minimumPosition;
    public Vector3 maximumPosition;
    public bool isometricMode = true;
    public bool allowRotation = true;
    public float followHeight = 1.6f;

    public CameraState state = CameraState.IsoCentering;

    private Vector2 lastMousePosition; //debug...
    /// <summary>
    /// Per-axis factor turning a drag delta in pixels into a pivot translation in world units.
    /// </summary>
    public Vector2 worldUnitsPerMousePixel;
    public float cameraZoomSpeed = 2;
    public float cameraRotateSpeed = 15;
    private bool lastFrameHadTwoTouches = false;
    private Vector2 touchdownPosition0 = Vector2.zero;
    private Vector2 touchdownPosition1 = Vector2.zero;
    private Vector2 centerPosition = Vector2.zero;
    private float angle0 = 0; private float angle1 = 0;
    private float angle0Rotated = 0; private float angle1Rotated = 0;
    private bool rotatedThisTouchdown = false;
    private float lastDelta = 0;
    private float touchdownDelta = 0;
    public bool allowCameraMovement = true;
    public bool camMoving = false;
    /// <summary>
    /// A slot whose x equals 10000 is treated as empty by AddLastDirection and
    /// GetAverageLastDirection.
    /// </summary>
    Vector2[] lastDirections = new Vector2[3];
    private float magnitude = 0;
    public iTween.EaseType rotationEaseType = iTween.EaseType.easeOutQuad;
    private bool downLastFrame = false;
    public float rotationTime = 0;

    private Vector2 dragInfoMoveDir = Vector2.zero;
    private Vector2 orbitSpeed = Vector2.zero;
    public float rotXSpeedModifier = .25f;
    public float rotYSpeedModifier = .25f;

    private bool transitioningToRoomCenter = false;
    private bool transitioningToOverGuy = false;
    private GridCell cellFocusedOn = null;
    public float zoomMin = 9;
    public float zoomMax = 25;
    public Room myRoom;
    private Room currentRoom;

    /// <summary>
    /// Each pair is (min, max) for the pivot's local x or z, read from the LevelManager in Start.
    /// </summary>
    private Vector2 clampX;
    private Vector2 clampZ;

    /// <summary>
    /// Set by OnPinch, decayed in Update and turned into zoom by OverLocked.
    /// </summary>
    private float zoomSpeed = 0;

    /// <summary>
    /// Written to this transform's local z in LateUpdate. OverLocked keeps it within [-zoomMax,
    /// zoomMin].
    /// </summary>
    [System.NonSerialized]
    public float notFov = 0;

    /// <summary>
    /// Snapshot taken when a transition starts, so the lerps in TransToOver and TransToOverNoMoving
    /// always start from the same pose.
    /// </summary>
    private float notFovOnTransitionStart = 0;
    private Vector3 posOnTransitionStart;
    private Quaternion rotOnTransitionStart;
    private float deltaVelocity = 0;
    private bool centerOverSquad = true;

    private Character shoulderChar;

    /// <summary>
    /// broCamera wins whenever it is enabled. Otherwise this object's own camera is returned.
    /// </summary>
    public Camera ActiveCamera {
        get {
            if (broCamera.enabled) {
                return broCamera;
            }
            return camera;
        }
    }

    // Use this for initialization
    void Start() {
        actionCam = broCamera.GetComponent<ActionCamera>();
        actionCam.gameCamera = this;
        broCamera.transform.parent = null;
        broCameraGoto = new GameObject().transform;
        // Only x and z come from the level; the pivot keeps its current height.
        Vector3 pivotInitialPos = GameManager.m.levelManager.initialCameraPosition;
        pivotInitialPos.y = pivot.position.y;

        // During UavReveal, both the level's starting position and its starting rotation are
        // skipped.
        if (GameManager.m.state != GameManager.GameState.UavReveal) {
            pivot.transform.position = pivotInitialPos;
        }

        //camera local position = 0,40,0 Local rotation: 90,0,0

        transform.parent.localPosition = new Vector3(0, 40, 0);
        transform.parent.localEulerAngles = new Vector3(90, 0, 0);

        if (GameManager.m.state != GameManager.GameState.UavReveal && GameManager.m.levelManager.useInitialCamRotation) {
            pivot.localEulerAngles = new Vector3(pivot.localEulerAngles.x, GameManager.m.levelManager.initialCameraRotation.y, pivot.localEulerAngles.z);
        }

        fadeThing.SendEvent("FadeIn");

        clampX = GameManager.m.levelManager.GetClampX();

        clampZ = GameManager.m.levelManager.GetClampZ();

        LevelManager lm = GameManager.m.levelManager;

        // A LevelManager zoom value equal to -1337 leaves this component's own zoomMin or zoomMax
        // in place.
        if (lm.zoomMax != -1337f) {
            zoomMax = lm.zoomMax;
        }
        if (lm.zoomMin != -1337f) {
            zoomMin = lm.zoomMin;
        }

        // A null cell starts the view transition without moving the pivot toward any cell.
        GameManager.m.gameCamera.CenterOverGuy(null);
    }

	// Update is called once per frame
	void Update () {
        // Zoom from pinch and the scroll wheel applies only in the two Over states.
        switch (state) {
            case CameraState.OverFreeMovement:
            case CameraState.OverLocked:
                OverLocked();
                break;
        }

        // Frame-rate-aware decay. At deltaTime 0.0167 the factor is about 0.933, so pinch speed
        // fades within a fraction of a second.
        zoomSpeed *= 1 - (GarnotixTimer.deltaTime * 4);

        if (allowRotation) {
            float xRot = pivot.rotation.eulerAngles.x;
            float yRot = pivot.rotation.eulerAngles.y;
            // For example, a reading of 350 becomes -10, which lets the -45..-15 clamp below work.
            if (xRot > 180) { // we use quaternions now, so the rotation is measured as 360 all the way around the circle instead of 180 + 180 + 180
                xRot -= 360;
            }

            // Orbit and zoom input survive only while two touches are down on a device, or while
            // the right mouse button is held in the editor.
            if ((Input.touchCount != 2 && !Application.isEditor) || (Application.isEditor && !Input.GetMouseButton(1))) {
                orbitSpeed = Vector2.zero;
                zoomSpeed = 0;
            }
            if (float.IsNaN(orbitSpeed.y)) {
                orbitSpeed.y = 0;
            }
            Quaternion pivotAlignment = Quaternion.Euler(0, yRot, 0) * Quaternion.Euler(0, orbitSpeed.y, 0);
            // don't allow orbiting lower than 3hr-9hr
            Quaternion tiltQ = Quaternion.identity;
            if (isometricMode) {

                // Tilt is kept between -45 and -15. If the clamped value lands on one limit while
                // the orbit pushes the other way, it jumps to the opposite limit. For example,
                // xRot -50 with orbit +1 clamps to -45, and because the orbit is positive it
                // becomes -15.
                float newDown = Mathf.Clamp(xRot + orbitSpeed.x, -45, -15);
                if (newDown == -45 && orbitSpeed.x > 0) {
                    newDown = -15;
                } else if (newDown == -15 && orbitSpeed.x < 0) {
                    newDown = -45;
                }

                tiltQ = Quaternion.Euler(newDown, 0, 0);
            } else {
                tiltQ = Quaternion.Euler(-15, 0, 0);
            }



            Quaternion newRot = pivotAlignment * tiltQ;

            // A NaN rotation is logged and dropped, so the pivot keeps its last valid rotation.
            if (float.IsNaN(newRot.x) || float.IsNaN(newRot.y) || float.IsNaN(newRot.z) || float.IsNaN(newRot.w)) {
                ScDebug.Log("NOT A NUMBER");
            } else {
                pivot.rotation = newRot;
            }



            // Orbit input is used up each frame, so the gesture callbacks must supply it again on
            // the next frame.
            orbitSpeed = Vector2.zero;
        }
    }

    /// <summary>
    /// Runs after Update and after tween updates, so the zoom offset set here is the final one for
    /// the frame.
    /// </summary>
    void LateUpdate() {
        transform.localPosition = new Vector3(0, 0, notFov);
    }

    /// <summary>
    /// Subscriptions are paired with OnDisable, so a disabled camera receives no gesture callbacks.
    /// </summary>
    void OnEnable() {
        Gesture.onDraggingE += OnDragging;
        Gesture.onMFDraggingE += OnMFDragging;
        Gesture.onPinchE += OnPinch;
        Gesture.onRotateE += OnRotation;
    }

    void OnDisable() {
        Gesture.onDraggingE -= OnDragging;
        Gesture.onMFDraggingE -= OnMFDragging;
        Gesture.onPinchE -= OnPinch;
        Gesture.onRotateE -= OnRotation;
    }

    void OnDragging(DragInfo dragInfo) {

        // A mouse drag with button index 1 is handled as an orbit. Drags over NGUI widgets, or
        // while movement is locked or claimed, do nothing.
        if (dragInfo.isMouse && dragInfo.index == 1) {
            OnMFDragging(dragInfo);
            return;
        } else if (!allowCameraMovement || movementClaimed || UICamera.hoveredObject) {
            return;
        }
        dragInfoMoveDir = dragInfo.delta;
        if (state == GameCamera.CameraState.OverLocked || state == GameCamera.CameraState.OverFreeMovement) {
            float dragMultiplier = DragMultiplier();
            // When the parent's yaw exceeds 10 degrees, the axes are swapped: screen y drives the
            // pivot's local x and screen x drives its negative z. Translation is in the pivot's
            // own space, so panning follows its yaw.
            if (transform.parent.localEulerAngles.y > 10) {
                pivot.Translate(dragInfoMoveDir.y * worldUnitsPerMousePixel.y * dragMultiplier, 0, -dragInfoMoveDir.x * worldUnitsPerMousePixel.x * dragMultiplier, Space.Self);
            } else {
                pivot.Translate(dragInfoMoveDir.x * worldUnitsPerMousePixel.x * dragMultiplier, 0, dragInfoMoveDir.y * worldUnitsPerMousePixel.y * dragMultiplier, Space.Self);
            }
            // After every pan the pivot is clamped back inside the level bounds.
            pivot.localPosition = new Vector3(Mathf.Clamp(pivot.localPosition.x, clampX.x, clampX.y), Mathf.Clamp(pivot.localPosition.y, minimumPosition.y, maximumPosition.y), Mathf.Clamp(pivot.localPosition.z, clampZ.x, clampZ.y));
        }
    }

    /// <summary>
    /// Scales panning speed. The base is 1.5, or 7 at 960x640 and 1154x640, and it is halved at 300
    /// dpi or more. It is then multiplied by 0.5 to 1.25 depending on zoom. Example: zoomMin 9,
    /// zoomMax 25, notFov -8 gives InverseLerp 0.5, a factor of 0.875 and a result of 1.3125, so
    /// zoomed-out views pan faster.
    /// </summary>
    private float DragMultiplier() {
        float dragMultiplier = 1.5f;
        if (Screen.width == 960 || Screen.width == 1154) {
            if (Screen.height == 640) {
                dragMultiplier = 7;
            }
        }
        if (Screen.dpi >= 300) {
            dragMultiplier *= 0.5f;
        }

        float inverseLerpValue = Mathf.InverseLerp(zoomMin, -zoomMax, notFov);

        dragMultiplier *= 0.5f + (inverseLerpValue * 0.75f);

        return dragMultiplier;
    }

    void OnPinch(PinchInfo pinchInfo) {
        if (!allowCameraMovement) {
            return;
        }
        // Clamped to ±30 so one pinch event cannot produce a huge zoom. At cameraZoomSpeed 2,
        // zoomSpeed peaks at 60.
        pinchInfo.magnitude = Mathf.Clamp(pinchInfo.magnitude, -30, 30f);
        zoomSpeed = pinchInfo.magnitude * cameraZoomSpeed;
    }

    void OnRotation(RotateInfo RI) {
        if (allowRotation) {
            orbitSpeed.y = RI.magnitude * rotYSpeedModifier;
            // A noticeable twist damps any pinch zoom already in progress, so rotating and zooming
            // together stay gentle.
            if (Mathf.Abs(orbitSpeed.y) > .25f) {
                zoomSpeed *= 0.3f; // pull the camera balls if they rotate to make it less jarring
            }
        }
    }

    void OnMFDragging(DragInfo dragInfo) {
        if (allowRotation) {
            // Mouse orbit is read only in the editor. Vertical drag is inverted to become pitch,
            // and horizontal drag becomes yaw.
            if (Application.isEditor) {
                orbitSpeed.x = -dragInfo.delta.y * rotXSpeedModifier;
                orbitSpeed.y = dragInfo.delta.x * rotYSpeedModifier;
            }
        }
    }

    void HandleBehindCamera() {
        // An index of -1 means no portrait is selected for the shoulder view.
        if (NGUI_TacOverlay.tacOverlay.behindShoulderMode && NGUI_TacOverlay.tacOverlay.lastPortraitPressedInAction != -1) {
            Character shoulderChar = null;
            shoulderChar = GameManager.m.playerCharacters[NGUI_TacOverlay.tacOverlay.lastPortraitPressedInAction];
            // Once the character has been dead for more than 1.5 seconds, shoulder mode ends.
            if (shoulderChar.isDead() && Time.time - shoulderChar.deathTime > 1.5f) {
                NGUI_TacOverlay.tacOverlay.lastPortraitPressedInAction = -1;
                NGUI_TacOverlay.tacOverlay.turnOffBehindShoulderMode();
                return;
            }

            broCamera.enabled = true;
            camera.enabled = false;

            // The pivot's parent is turned to the character's view direction before its pose is
            // copied into broCameraGoto.
            shoulderChar.internalCameraPivot.parent.eulerAngles = new Vector3(0, shoulderChar.directionOfView, 0);

            broCameraGoto.parent = shoulderChar.internalCameraPivot;
            broCameraGoto.position = shoulderChar.internalCameraPivot.position;
            broCameraGoto.rotation = shoulderChar.internalCameraPivot.rotation;

            // Leaning shifts the goal 1.15 units sideways and 0.65 units down. Crouching lowers it
            // another 0.65, so a crouched lean sits 1.3 units lower.
            if (shoulderChar.isLeaning) {
                if (shoulderChar.isLeaningLeft) {
                    broCameraGoto.transform.Translate(Vector3.left * 1.15f, Space.Self);
                    broCameraGoto.transform.Translate(Vector3.down * .65f, Space.Self);
                }
                else {
                    broCameraGoto.transform.Translate(Vector3.right * 1.15f, Space.Self);
                    broCameraGoto.transform.Translate(Vector3.down * .65f, Space.Self);
                }
            }
            if (shoulderChar.isCrouching) {
                broCameraGoto.transform.Translate(Vector3.down * .65f, Space.Self);
            }

            RaycastHit rh;
            // Line from two units above the character to the goal. If grid geometry is in between,
            // the camera snaps to the hit point and moves 0.2 units forward. Otherwise it eases
            // toward the goal, with times divided by timeScale so the ease keeps its real-time
            // pace; at timeScale 0.5 a 1 s ease becomes 2 s.
            if (Physics.Linecast(shoulderChar.transform.position + new Vector3(0, 2, 0), broCameraGoto.position, out rh, LayerMasks.allGrid)) {
                broCamera.transform.position = rh.point;
                broCamera.transform.Translate(Vector3.forward * .2f, Space.Self);
            } else {
                iTween.MoveUpdate(broCamera.gameObject, broCameraGoto.position, 1 * (1f / Time.timeScale));
                iTween.RotateUpdate(broCamera.gameObject, broCameraGoto.eulerAngles, 1.25f * (1f / Time.timeScale));
            }
        } else {
            // During door selection and the breaching cutscene, whatever camera is active is left
            // untouched.
            if (GameManager.m.state != GameManager.GameState.SelectingDoors && GameManager.m.state != GameManager.GameState.BreachingCutscene) {
                broCamera.enabled = false;
                camera.enabled = true;
            }
        }
    }



    /// <summary>
    /// Rotates a screen delta by the parent's yaw while keeping its length. Example: (0,-1)
    /// measures 90 degrees, becomes 270 because y is negative, and with a yaw of 90 gives 360,
    /// which is (1,0).
    /// </summary>
    Vector2 RotatedMouseDelta(Vector2 rawMouseDelta) {
        float rawMagnitude = rawMouseDelta.magnitude;
        rawMouseDelta.Normalize();
        float angle = Vector2.Angle(rawMouseDelta, Vector2.right);
        if (rawMouseDelta.y < 0) {
            angle = 360 - angle;
        }
        angle += transform.parent.eulerAngles.y;

        Vector2 theOut = new Vector2(Mathf.Cos((Mathf.PI / 180) * angle), Mathf.Sin((Mathf.PI / 180) * angle)) * rawMagnitude;
        return theOut;

    }

    /// <summary>
    /// Fills the first empty slot. When all three slots are full, it drops the oldest and appends
    /// at the end.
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
    /// Snapshots the current pose, aligns rotatedPivot's yaw with the pivot, and runs a 0.5 s eased
    /// 0-to-1 tween. The tween calls TransToOver on each update and FinishedTransToOver at the end.
    /// Because it ignores timeScale, it also runs while the game is paused.
    /// </summary>
    public void CenterOverGuy(GridCell guyCell) {
        camMoving = false;
        state = CameraState.TransToOver;

        transitioningToOverGuy = true;
        transitioningToRoomCenter = false;

        cellFocusedOn = guyCell;

        notFovOnTransitionStart = notFov;
        posOnTransitionStart = transform.parent.localPosition;
        rotOnTransitionStart = transform.parent.localRotation;

        rotatedPivot.eulerAngles = new Vector3(rotatedPivot.eulerAngles.x, pivot.eulerAngles.y, 0);
        iTween.ValueTo(this.gameObject, iTween.Hash("time", .5f, "onupdate", "TransToOver", "oncomplete", "FinishedTransToOver", "from", 0, "to", 1, "easetype", iTween.EaseType.easeOutQuad, "ignoretimescale", true));

    }

    /// <summary>
    /// Same transition as CenterOverGuy, but it calls TransToOverNoMoving, so the pivot never moves
    /// toward a cell.
    /// </summary>
    public void TransitionCameraView() {
        camMoving = false;
        state = CameraState.TransToOver;

        transitioningToOverGuy = false;
        transitioningToRoomCenter = false;

        cellFocusedOn = null;

        notFovOnTransitionStart = notFov;
        posOnTransitionStart = transform.parent.localPosition;
        rotOnTransitionStart = transform.parent.localRotation;

        rotatedPivot.eulerAngles = new Vector3(rotatedPivot.eulerAngles.x, pivot.eulerAngles.y, 0);
        iTween.ValueTo(this.gameObject, iTween.Hash("time", .5f, "onupdate", "TransToOverNoMoving", "oncomplete", "FinishedTransToOver", "from", 0, "to", 1, "easetype", iTween.EaseType.easeOutQuad, "ignoretimescale", true));
    }

    public void IsoFocus(Vector3 position) {
        IsoFocus(position, notFov);
    }

    /// <summary>
    /// The pivot moves in 0.3 s at its current height, and zoom changes in 0.2 s. EndFocus runs
    /// when the move finishes.
    /// </summary>
    public void IsoFocus(Vector3 position, float zoomLevel) {
        position.y = pivot.position.y;

        iTween.MoveTo(pivot.gameObject, iTween.Hash("position", position, "time", .3f, "easetype", iTween.EaseType.easeOutQuad, "oncomplete", "EndFocus", "oncompletetarget", this.gameObject, "ignoretimescale", true));
        iTween.ValueTo(this.gameObject, iTween.Hash("from", notFov, "to", zoomLevel, "easetype", iTween.EaseType.easeOutQuad, "time", .2f, "onupdate", "UpdateFocus", "ignoretimescale", true));
    }

    /// <summary>
    /// MoveUpdate moves one step per call, so this has to be called every frame to reach the
    /// position.
    /// </summary>
    public void IsoFocusConstant(Vector3 position, float time) {
        position.y = pivot.position.y;

        iTween.MoveUpdate(pivot.gameObject, position, time, true);
    }

    public void UpdateFocus(float val) {
        notFov = val;
    }

    public void EndFocus() {
        camMoving = false;
        state = ((GameManager.m.state != GameManager.GameState.Paused) ? CameraState.OverFreeMovement : CameraState.OverLocked);
    }

    /// <summary>
    /// Averages only the non-empty slots.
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

    /// <summary>
    /// Enabling puts followCam at the door's pose and locks panning and rotation. Disabling
    /// restores the main camera and both permissions.
    /// </summary>
    public void ToggleOutsideDoor(Transform doorPos, bool enable) {
		if (enable) {
            allowCameraMovement = false;
            allowRotation = false;
			followCam.transform.position = doorPos.position;
			followCam.transform.rotation = doorPos.rotation;
            followCam.enabled = true;
            camera.enabled = false;
            GameManager.m.showOverShoulderObjects();
		} else {
            followCam.enabled = false;
            camera.enabled = true;
            allowCameraMovement = true;
            allowRotation = true;
            GameManager.m.hideOverShoulderObjects();
		}
	}

    /// <summary>
    /// val runs eased from 0 to 1. Parent position and rotation lerp from the snapshot. The pivot's
    /// rotation lerps from its current value, so each step covers that fraction of the remaining
    /// gap and it settles before the tween ends. With a focus cell, the pivot is also steered
    /// toward that cell.
    /// </summary>
    void TransToOver(float val) {
        if (isometricMode) {
            pivot.rotation = Quaternion.Lerp(pivot.rotation, rotatedPivot.rotation, val);
            transform.parent.localPosition = Vector3.Lerp(posOnTransitionStart, isoTrans.localPosition, val);
            transform.parent.localRotation = Quaternion.Lerp(rotOnTransitionStart, isoTrans.localRotation, val);

            if (cellFocusedOn != null) {
                Vector3 pos = cellFocusedOn.position;
                pos.y = pivot.transform.position.y;
                iTween.MoveUpdate(pivot.gameObject, pos, 1, true);
            }

        } else {
            pivot.rotation = Quaternion.Lerp(pivot.rotation, rotatedPivot.rotation, val);
            transform.parent.localPosition = Vector3.Lerp(posOnTransitionStart, overTrans.localPosition, val);
            transform.parent.localRotation = Quaternion.Lerp(rotOnTransitionStart, overTrans.localRotation, val);

            if (cellFocusedOn != null) {
                Vector3 pos = cellFocusedOn.position;
                pos.y = pivot.transform.position.y;
                iTween.MoveUpdate(pivot.gameObject, pos, 1, true);
            }
        }
    }

    /// <summary>
    /// Same as TransToOver, except the pivot is never moved.
    /// </summary>
    void TransToOverNoMoving(float val) {

        if (isometricMode) {
            pivot.rotation = Quaternion.Lerp(pivot.rotation, rotatedPivot.rotation, val);
            transform.parent.localPosition = Vector3.Lerp(posOnTransitionStart, isoTrans.localPosition, val);
            transform.parent.localRotation = Quaternion.Lerp(rotOnTransitionStart, isoTrans.localRotation, val);
        } else {
            pivot.rotation = Quaternion.Lerp(pivot.rotation, rotatedPivot.rotation, val);
            transform.parent.localPosition = Vector3.Lerp(posOnTransitionStart, overTrans.localPosition, val);
            transform.parent.localRotation = Quaternion.Lerp(rotOnTransitionStart, overTrans.localRotation, val);
        }
    }

    /// <summary>
    /// Clears leftover fling and orbit values so the new state starts still.
    /// </summary>
    void FinishedTransToOver() {
        state = ((GameManager.m.state != GameManager.GameState.Paused) ? CameraState.OverFreeMovement : CameraState.OverLocked);
        magnitude = 0;
        orbitSpeed = Vector2.zero;
    }

    /// <summary>
    /// Positive zoomSpeed lowers notFov, and each scroll-wheel unit adds 40. Example: zoomSpeed 60
    /// at deltaTime 0.02 subtracts 2.7. The result is then clamped to [-zoomMax, zoomMin].
    /// </summary>
    void OverLocked() {
        notFov -= (GarnotixTimer.deltaTime * zoomSpeed * 2.25f);
        notFov += Input.GetAxis("Mouse ScrollWheel") * 40;
        notFov = Mathf.Clamp(notFov, -zoomMax, zoomMin);
    }

    public void allowCameraMove() {
        allowCameraMovement = true;
        lastMousePosition = Input.mousePosition;
    }

    public bool isCameraMoving() {
        return camMoving;
    }

    /// <summary>
    /// A 0.9 s tween that calls TweenFlybyUpdate on each step and TweenFlybyDone at the end,
    /// ignoring timeScale.
    /// </summary>
    public void TweenFlybyCam() {
        iTween.ValueTo(this.gameObject, iTween.Hash("from", 0, "to", 1, "time", .9f, "onupdatetarget", this.gameObject, "onupdate", "TweenFlybyUpdate", "oncompletetarget", this.gameObject, "oncomplete", "TweenFlybyDone", "ignoretimescale", true));
    }

    public void TweenFlybyUpdate(float val) {
        // Blends from the last flyby node to this camera's pose, field of view from 60 to this
        // camera's, and near clip from 0.1 to 20. The node array must not be empty.
        flybyCam.cam.transform.position = Vector3.Lerp(flybyCam.nodes[flybyCam.nodes.Length - 1].position, transform.position, val * 1f);
        flybyCam.cam.transform.rotation = Quaternion.Lerp(flybyCam.nodes[flybyCam.nodes.Length - 1].rotation, transform.rotation, val * 1f);
        flybyCam.cam.fov = Mathf.Lerp(60, camera.fov, val * 1f);
        flybyCam.cam.nearClipPlane = Mathf.Lerp(.1f, 20, val);
    }

    public void TweenFlybyDone() {
        flybyCam.cam.enabled = false;
        camera.enabled = true;
        centerOverSquad = false;
    }

    /// <summary>
    /// Only angles of exactly 0, 90, 180 or 270 pick a direction (-x, +z, +x, -z). Returns true
    /// when the cells one and two steps away are each passable or of height 1 and have no
    /// occupants. Example: angle 90 checks (x, z+1), then (x, z+2).
    /// </summary>
    bool CheckNeighboringCells(float angle) {
        int gridX = shoulderChar.gridX;
        int gridZ = shoulderChar.gridZ;
        int xDiff = 0;
        int zDiff = 0;

        if (angle == 0) {
            xDiff = -1;
        } else if (angle == 90) {
            zDiff = 1;
        } else if (angle == 180) {
            xDiff = 1;
        } else if (angle == 270) {
            zDiff = -1;
        }

        GridManager.Grid grid0 = GridManager.gridManager.grids[0];

        if (grid0[gridX + xDiff, gridZ + zDiff].isPassable() || grid0[gridX + xDiff, gridZ + zDiff].height == 1) {
            if (grid0[gridX + xDiff, gridZ + zDiff].occupants.Count == 0) {
                //FURTHER - -------------------------------

                xDiff *= 2;
                zDiff *= 2;

                if (grid0[gridX + xDiff, gridZ + zDiff].isPassable() || grid0[gridX + xDiff, gridZ + zDiff].height == 1) {
                    if (grid0[gridX + xDiff, gridZ + zDiff].occupants.Count == 0) {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Nearly stops time, then uses tweens that ignore timeScale. The move takes 0.3 s and the
    /// rotation 0.25 s, so the turn finishes first, and BehindShoulderComplete runs when the move
    /// ends. With toShoulder false, only the character is stored and time stays slowed.
    /// </summary>
    public void GoBehindShoulder(Character _shoulderChar, bool toShoulder) {
        shoulderChar = _shoulderChar;
        Time.timeScale = .00001f;
        if (toShoulder) {
            GameManager.m.behindManCam.transform.parent = shoulderChar.transform;
            GameManager.m.behindManCam.transform.localPosition = new Vector3(.05f, 2.1f, -.8f);
            GameManager.m.behindManCam.transform.localEulerAngles = new Vector3(10, 10, 0);

            iTween.MoveTo(actionCam.gameObject, iTween.Hash("position", GameManager.m.behindManCam.transform.position, "time", .3f, "easetype", iTween.EaseType.linear, "ignoretimescale", true, "oncompletetarget", this.gameObject, "oncomplete", "BehindShoulderComplete"));
            iTween.RotateTo(actionCam.gameObject, iTween.Hash("rotation", GameManager.m.behindManCam.transform.eulerAngles, "time", .25f, "easetype", iTween.EaseType.linear, "ignoretimescale", true));
        }
    }

    /// <summary>
    /// Parents the action camera to the character so it follows, then sets time to the saved
    /// slowdown amount.
    /// </summary>
    public void BehindShoulderComplete() {
        actionCam.gameObject.transform.parent = shoulderChar.transform;
        
        Time.timeScale = SaveGame.slowdownAmount;
    }

    public void BackToActionComplete() {
        actionCam.gameObject.transform.parent = null;
    }

    /// <summary>
    /// Scales maximum zoom with the longest grid side. Example: 40 cells gives 0.889 × 40 - 17.86 =
    /// 17.7. The value is also stored on the first LevelManager found in the scene.
    /// </summary>
    public void fitZoomMaxToGrid(GridManager gridMan){
        int biggestSide = gridMan.grids[0].cellsLong;
        if (gridMan.grids[0].cellsWide > biggestSide) {
            biggestSide = gridMan.grids[0].cellsWide;
        }
		zoomMax = .889f * biggestSide - 17.86f;
		LevelManager lm = GameObject.FindObjectOfType(typeof(LevelManager)) as LevelManager;
		lm.zoomMax = zoomMax;

    }

    /// <summary>
    /// Editor-only outline at y = 0 of the x/z box formed by minimumPosition and maximumPosition.
    /// </summary>
    void OnDrawGizmosSelected() {
        Gizmos.color = Color.red;

        Gizmos.DrawLine(new Vector3(minimumPosition.x, 0, minimumPosition.z), new Vector3(minimumPosition.x, 0, maximumPosition.z));
        Gizmos.DrawLine(new Vector3(minimumPosition.x, 0, minimumPosition.z), new Vector3(maximumPosition.x, 0, minimumPosition.z));
        Gizmos.DrawLine(new Vector3(minimumPosition.x, 0, maximumPosition.z), new Vector3(maximumPosition.x, 0, maximumPosition.z));
        Gizmos.DrawLine(new Vector3(maximumPosition.x, 0, minimumPosition.z), new Vector3(maximumPosition.x, 0, maximumPosition.z));
    }
}
