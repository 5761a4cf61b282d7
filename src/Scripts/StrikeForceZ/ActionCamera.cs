/*
 * Drives a kill camera for a death event. Init takes the game camera's pose as the start and
 * computes an end pose by damage type. It then starts an iTween value tween that calls
 * TweeningTime on each update and TweeningDone at the end, which slows the game to 0.1 time scale.
 * While not tweening, LateUpdate runs Tick every frame to keep the camera aimed for its mode. Once
 * GameManager reports all action over, Tick counts tickingTime toward restoring normal speed at 2
 * and showing the mission-end overlay at 5. The shooter, victim, bomb cell, grenade position and
 * linecast origin set by the four DeathCam setters are shared by all these steps.
 */
using UnityEngine;

public class ActionCamera : MonoBehaviour
{
    public GameCamera gameCamera;

    [System.NonSerialized]
    public Character shooter;

    [System.NonSerialized]
    public Character victim;

    [System.NonSerialized]
    public Bomb bomb;

    [System.NonSerialized]
    public GridCell bombCell;

    [System.NonSerialized]
    public Vector3 grenadePosition;

    public ActionCamMode actionCamMode;

    /// <summary>
    /// True during the tween and again after the mission-end step; while it is true, LateUpdate
    /// skips Tick.
    /// </summary>
    [System.NonSerialized]
    public bool tweening = false;
    Vector3 startPos;
    Quaternion startRot;
    Vector3 endPos;
    Quaternion endRot;
    float startFov;
    float endFov;

    Vector3 linecastOrigin;

    /// <summary>
    /// Seconds counted by Tick once all action is over in a non-Idle mode.
    /// </summary>
    public float tickingTime = 0.0f;

    public enum ActionCamMode
    {
        Idle,
        Gunshot,
        Grenade,
        Sniper,
        Defusal
    };

    void LateUpdate()
    {
        if (tweening) return;
        
        Tick();
    }

    void Tick()
    {

		// Runs on every Tick from 2 seconds on, restoring normal speed and stopping the shooter's
		// firing animation. It sits before the increment, so it reacts to the value reached in an
		// earlier Tick.
		if (tickingTime >= 2 && GameManager.m.allActionOver == true)
		{
			Time.timeScale = 1.0f;
			if (shooter != null)
			{
				shooter.isShooting = false;
				shooter.mecanimAnimator.SetBool ("isShooting", false);
			}
		}
		
        // At 5 seconds the main camera takes over again and the mission-end overlay drops time
        // scale to 0.001. The mode returns to Idle, and setting tweening makes LateUpdate stop
        // calling Tick.
        if (tickingTime >= 5 && GameManager.m.allActionOver == true)
        {
            tweening = true;
			GameManager.m.gameCamera.broCamera.enabled = false;
			GameManager.m.gameCamera.camera.enabled = true;
            endMissionStuff();
            GameManager.m.allActionOver = false;
            actionCamMode = ActionCamMode.Idle;
			GameManager.m.hideOverShoulderObjects();
        }
        else if (GameManager.m.allActionOver && actionCamMode != ActionCamMode.Idle)
        {
            tickingTime += GarnotixTimer.deltaTime;
        }

        // Gunshot and Defusal only re-aim at a point 1.7 units above their target and keep the
        // tweened position. Grenade and Sniper also re-place the camera through CheckForCollisions
        // every frame.
        if (actionCamMode == ActionCamMode.Gunshot)
        {
            transform.LookAt(victim.transform.position + new Vector3(0.0f, 1.7f, 0.0f));
        }
        else if (actionCamMode == ActionCamMode.Defusal)
        {
            transform.LookAt(bombCell.position + new Vector3(0.0f, 1.7f, 0.0f));
        }
        else if (actionCamMode == ActionCamMode.Grenade)
        {
            camera.fov = 90;
            CheckForCollisions();
            transform.LookAt(grenadePosition);
        }
        else if (actionCamMode == ActionCamMode.Sniper)
        {
            CheckForCollisions();
            // Sniper holds the end rotation computed in Init instead of aiming at a target.
            transform.rotation = endRot;
        }
    }
    /// <summary>
    /// Sets Time.timeScale to 0.001, which nearly halts time-scaled motion. The replay controls
    /// appear only outside a tutorial, and the upload button only when GameManager has a recording.
    /// </summary>
    public void endMissionStuff()
    {
        if (GameManager.m.doingBombDefusal())
        {
            NGUI_TacOverlay.tacOverlay.timeRemainingStuff.SetActive(false);
        }
        NGUI_TacOverlay.tacOverlay.prePostActionPopup.SetActive(true);        
        NGUI_TacOverlay.tacOverlay.missionCompleteTextHolder.SetActive(true);

        if (TutorialManager.i == null)
        {
            NGUI_TacOverlay.tacOverlay.replayButton.SetActive(true);
            if (GameManager.m.hasRecorded)
            {
                NGUI_TacOverlay.tacOverlay.replayUpload.SetActive(true);
            }
            else
            {
                NGUI_TacOverlay.tacOverlay.replayUpload.SetActive(false);
            }
        }
        Time.timeScale = .001f;
        if (TutorialManager.i != null)
        {
            // Needs a child named AViewAARText that holds a TextMesh. If FindChild finds no such
            // child, GetComponent is called on null and throws.
            NGUI_TacOverlay.tacOverlay.prePostActionPopup.transform.FindChild("AViewAARText").
                GetComponent<TextMesh>().text = LocStrings.strings["tComplete"];
        }
    }

    /// <summary>
    /// Casts from linecastOrigin, 2.2 units above the tracked character, to the end position
    /// against grid layers. On a hit, the camera sits at the hit point moved 0.2 units along its
    /// own forward axis, which still uses the rotation from before this frame's re-aim. With no
    /// hit, it sits at the end position.
    /// </summary>
    void CheckForCollisions()
    {
        RaycastHit collisionHit;
        if (Physics.Linecast(linecastOrigin, endPos, out collisionHit, LayerMasks.allGrid))
        {
            transform.position = collisionHit.point;
            transform.Translate(Vector3.forward * .2f, Space.Self);
        }
        else
        {
            transform.position = endPos;
        }
    }

    /// <summary>
    /// Called by iTween with the tweened value. Init tweens from 1 to 1, so val is 1 on every call
    /// and each Lerp lands on the end pose and end field of view. Grenade gets no rotation here;
    /// its aim comes from Tick.
    /// </summary>
    void TweeningTime(float val)
    {
        transform.position = Vector3.Lerp(startPos, endPos, val);

        if (actionCamMode == ActionCamMode.Sniper)
        {
            transform.rotation = Quaternion.Lerp(startRot, endRot, val);
        }
        else if (actionCamMode == ActionCamMode.Gunshot)
        {
            transform.LookAt(victim.transform.position + new Vector3(0.0f, 1.7f, 0.0f));
        }
        else if (actionCamMode == ActionCamMode.Defusal)
        {
            transform.LookAt(bombCell.position + new Vector3(0.0f, 1.7f, 0.0f));
        }
        else if (actionCamMode == ActionCamMode.Grenade)
        {

        }
        camera.fov = Mathf.Lerp(startFov, endFov, val);
    }

    /// <summary>
    /// Resumes iTween on the GameManager object and slows the game to a tenth of normal speed.
    /// Clearing tweening lets LateUpdate start calling Tick.
    /// </summary>
    void TweeningDone()
    {
        tweening = false;
        iTween.Resume(GameManager.m.gameObject);
        Time.timeScale = .1f;
    }

    /// <summary>
    /// Does nothing while another mode is active, so only the first death starts the camera until
    /// Tick returns the mode to Idle. Each branch calls its DeathCam setter first, because the pose
    /// code after it reads shooter or victim from that call.
    /// </summary>
    public void Init(Character.DeathAction deathAction)
    {
        if (actionCamMode != ActionCamMode.Idle)
            return;

		//hide the pins
		if (GameManager.m.doingBombDefusal())
        {
            foreach (Bomb bomb in GameManager.m.bombs)
            {
                bomb.hideMyPin();
            }
        }
		
		foreach (Character player in GameManager.m.playerCharacters)
        {
            player.myName.GetComponent <UILabel>().enabled = false;
        }

        if (NGUI_TacOverlay.tacOverlay.behindShoulderMode)
        {
            NGUI_TacOverlay.tacOverlay.turnOffBehindShoulderMode();
        }
		
		// Set before choosing a branch so LateUpdate skips Tick until TweeningDone. The 0.01
		// second tweens ignore time scale.
		tweening = true;
        if (deathAction.damType == Character.damageType.bullet
            || deathAction.damType == Character.damageType.shotgun
            )
        {
            GunshotDeathCam(deathAction.shooter, deathAction.victim);
            startPos = gameCamera.transform.position;
            startRot = gameCamera.transform.rotation;

            // Without leaning, or with no cell to lean into, the end pose is the shooter's pivot.
            // A crouching shooter first gets a fixed pivot offset.
            if (shooter.cellLeaningInto == null || !shooter.isLeaning)
            {
                if (shooter.isCrouching)
                {
                    // Each offset used when localScale.x exceeds 0.5 is the other offset times
                    // 0.4. For example, 0.31 × 0.4 = 0.124 and 1.8 × 0.4 = 0.72. The same ratio
                    // holds for both leaning offsets and the defusal offsets.
                    if (shooter.transform.localScale.x > .5f)
                        shooter.internalCameraPivot.localPosition = new Vector3(.124f, .72f, -.54f);
                    else
                        shooter.internalCameraPivot.localPosition = new Vector3(.31f, 1.8f, -1.35f);
                    endPos = shooter.internalCameraPivot.position;
                    endRot = shooter.internalCameraPivot.rotation;
                }
                else
                {
                    endPos = shooter.internalCameraPivot.position;
                    endRot = shooter.internalCameraPivot.rotation;
                }
            }
            else
            {
                if (shooter.isLeaningLeft)
                {
                    if (shooter.transform.localScale.x > .5f)
                        shooter.internalCameraPivot.localPosition = new Vector3(-.248f, .748f, -.336f);
                    else
                        shooter.internalCameraPivot.localPosition = new Vector3(-.62f, 1.87f, -.84f);
                    shooter.internalCameraPivot.localEulerAngles = new Vector3(3, 2.0f, 0);
                }
                else
                {
                    if (shooter.transform.localScale.x > .5f)
                        shooter.internalCameraPivot.localPosition = new Vector3(.4f, .68f, -.28f);
                    else
                        shooter.internalCameraPivot.localPosition = new Vector3(1.0f, 1.7f, -.7f);
                    shooter.internalCameraPivot.localEulerAngles = new Vector3(6, 354, 0);
                }
                // Leaning shots also set the near clip plane to 0.6.
                camera.nearClipPlane = .6f;
                endPos = shooter.internalCameraPivot.position;
                endRot = shooter.internalCameraPivot.rotation;
            }

            transform.position = startPos;
            transform.rotation = startRot;
            camera.fov = startFov = gameCamera.camera.fov;
            endFov = 60;
            iTween.ValueTo(gameObject, iTween.Hash(
                "from", 1,
                "to", 1,
                "time", 0.01f,
                "easetype", iTween.EaseType.linear,
                "ignoretimescale", true,
                "onupdate", "TweeningTime",
                "onupdatetarget", this.gameObject,
                "oncomplete", "TweeningDone",
                "oncompletetarget", this.gameObject
                ));
        }
        else if (deathAction.damType == Character.damageType.defusal)
        {
            BombDefusalDeathCam(deathAction.shooter, deathAction.bomb);
            startPos = gameCamera.transform.position;
            startRot = gameCamera.transform.rotation;

            if (shooter.transform.localScale.x > .5f)
                shooter.internalCameraPivot.localPosition = new Vector3(.124f, .72f, -.54f);
            else
                shooter.internalCameraPivot.localPosition = new Vector3(.31f, 1.8f, -1.35f);

            endPos = shooter.internalCameraPivot.position;
            endRot = shooter.internalCameraPivot.rotation;

            transform.position = startPos;
            transform.rotation = startRot;
            camera.fov = startFov = gameCamera.camera.fov;
            endFov = 60;
            iTween.ValueTo(gameObject, iTween.Hash(
                "from", 1,
                "to", 1,
                "time", 0.01f,
                "easetype", iTween.EaseType.linear,
                "ignoretimescale", true,
                "onupdate", "TweeningTime",
                "onupdatetarget", this.gameObject,
                "oncomplete", "TweeningDone",
                "oncompletetarget", this.gameObject
                ));
        }
        else if (deathAction.damType == Character.damageType.grenade ||
            deathAction.damType == Character.damageType.breach)
        {
            GrenadeDeathCam(deathAction.victim, deathAction.grenadePos);

            startPos = gameCamera.transform.position;
            startRot = gameCamera.transform.rotation;

            // Builds the end pose by moving this transform. It starts 2 units above the victim,
            // aims at the grenade, shifts 0.5 along world x and −1.5 along world z, then re-aims.
            // The start pose is then restored so the tween begins from the game camera.
            transform.position = victim.transform.position + new Vector3(0, 2, 0);
            transform.LookAt(deathAction.grenadePos);
            transform.Translate(.5f, 0, -1.5f, Space.World);
            transform.LookAt(deathAction.grenadePos);
            endPos = transform.position;
            endRot = transform.rotation;
            transform.position = startPos;
            transform.rotation = startRot;
            camera.fov = startFov = gameCamera.camera.fov;
            endFov = 90;
            iTween.ValueTo(gameObject, iTween.Hash(
                "from", 1,
                "to", 1,
                "time", 0.01f,
                "easetype", iTween.EaseType.linear,
                "ignoretimescale", true,
                "onupdate", "TweeningTime",
                "onupdatetarget", this.gameObject,
                "oncomplete", "TweeningDone",
                "oncompletetarget", this.gameObject
                ));
        }
        else if (deathAction.damType == Character.damageType.sniper)
        {
            SniperDeathCam(deathAction.victim);
            startPos = gameCamera.transform.position;
            startRot = gameCamera.transform.rotation;

            // Starts 0.6 above the victim with the victim's pivot rotation, turns 180 degrees,
            // then moves 2.5 units backward along the new facing. That leaves the camera 2.5 units
            // out along the direction the pivot faced, looking back at the victim.
            transform.position = victim.transform.position + new Vector3(0, .6f, 0);
            transform.rotation = victim.internalCameraPivot.rotation;

            transform.Rotate(0, 180, 0, Space.Self);
            transform.Translate(0, 0, -2.5f, Space.Self);
            endPos = transform.position;
            endRot = transform.rotation;
            transform.position = startPos;
            transform.rotation = startRot;
            camera.fov = startFov = gameCamera.camera.fov;
            endFov = 60;
            iTween.ValueTo(gameObject, iTween.Hash(
                "from", 1,
                "to", 1,
                "time", 0.01f,
                "easetype", iTween.EaseType.linear,
                "ignoretimescale", true,
                "onupdate", "TweeningTime",
                "onupdatetarget", this.gameObject,
                "oncomplete", "TweeningDone",
                "oncompletetarget", this.gameObject
                ));
        }
    }

    public void GunshotDeathCam(Character _shooter, Character _victim)
    {
        this.shooter = _shooter;
        this.victim = _victim;
        this.actionCamMode = ActionCamMode.Gunshot;
        // The origin for CheckForCollisions is 2.2 units above the shooter here and in the defusal
        // setter, and above the victim in the grenade and sniper setters.
        linecastOrigin = shooter.transform.position + new Vector3(0, 2.2f, 0);
    }

    public void BombDefusalDeathCam(Character _shooter, Bomb b)
    {
        this.shooter = _shooter;
        this.bomb = b;
        // Needs at least one entry in myGridCells. Picks the bomb cell nearest the shooter's cell;
        // on equal distance the earlier cell stays, because the test is strictly less-than.
        bombCell = b.myGridCells[0];
        float closest = GridCell.LinearDistanceBetweenCells(bombCell, shooter.MyGridCell);
        for (int i=1;i<b.myGridCells.Count;++i)
        {
            float curr = GridCell.LinearDistanceBetweenCells(b.myGridCells[i], shooter.MyGridCell);
            if ( curr < closest)
            {
                closest = curr;
                bombCell = b.myGridCells[i];
            }
        }
        this.actionCamMode = ActionCamMode.Defusal;
        linecastOrigin = shooter.transform.position + new Vector3(0, 2.2f, 0);
    }

    public void GrenadeDeathCam(Character _victim, Vector3 _grenadePosition)
    {
        this.victim = _victim;
        this.grenadePosition = _grenadePosition;
        this.actionCamMode = ActionCamMode.Grenade;
        linecastOrigin = victim.transform.position + new Vector3(0, 2.2f, 0);
    }

    public void SniperDeathCam(Character _victim)
    {
        this.victim = _victim;
        this.actionCamMode = ActionCamMode.Sniper;
        linecastOrigin = victim.transform.position + new Vector3(0, 2.2f, 0);
    }
}
