/*
 * Holds the shared state and behaviour of the soldiers, enemies and hostages on the tactical grid,
 * with two copies of each man. The simulated copy is virtuaMan, gridX/gridZ and health: the turn
 * simulation advances it through shootGun, runFrameTick and the Modified* stat methods. The
 * visible copy is the transform, visualHealth, the animator and the renderers: playback drives it
 * through the *Visual methods, handleLegAnimation and AvoidDeathClipping. Grid coordinates are
 * always taken from virtuaMan, and setupGridCoordinates keeps each cell's occupant list in step.
 * Targeting runs from acquireTarget and the rotation helpers into shootGun, which waits out the
 * acquire time before firing through myGun. Damage and death are recorded as events for playback,
 * and gear loading derives maxHealth, weight and move distance from the pieces worn.
 */
using Sage;
using UnityEngine;
using System.Collections.Generic;

public class Character : MonoBehaviour {
	
	/// <summary>
	/// defeat sets dead, and healDamage or revive set good again; isDead also treats a pooled
	/// character as dead whatever this value is.
	/// </summary>
	public enum condition {good,dead};
	public enum alignment {player,enemy,hostage};
	public enum damageType {bullet,grenade,breach,sniper,defusal,shotgun};
	public enum shotHitType {miss,graze,hit,crit};
	
	public enum TacticVariation {Unassigned,Move,HalfSpeed,HoldPosition,UseConsumable,UseGrenade,ThrowAndGo,Stabilize,Suppression,Reload,Sprint,WedgeDoor,MoveMoraleBoost,BetweenTheEyes,PassItOn,KillShot,Surprise,FirstShot,Ghost,DrawFire,Regeneration,CatchTactic};
	
	public bool isPooled=false;
	
    /// <summary>
    /// Half-width of the view cone in degrees: isAngleOutOfView accepts angles up to this many
    /// degrees either side of directionOfView, so 30 gives a 60-degree cone.
    /// </summary>
    public int angleOfView = 30;	
	public int rigidVisionConeAngle=10;
	/// <summary>
	/// LoadGun and LoadGunFromMetroDatabase overwrite this with the gun's range; shotAt and
	/// couldSeeTargetCellByTurning ignore anything farther away.
	/// </summary>
	public float maxVisionDistance=50;

	public CharacterInfo myInfo;
	
	public float directionOfMove;
	public float directionOfView;
	public float desiredDirectionOfView;
	public float maxPathDistance;
	
	/// <summary>
	/// Indices into grid 0, computed from virtuaMan's position by setupGridCoordinates; MyGridCell
	/// looks up the cell from these.
	/// </summary>
	public int gridX,gridZ;
	/// <summary>
	/// Cell leaned into for cover; canSeeTargetCell looks from here while isLeaning is set, and
	/// stopLeaning clears it.
	/// </summary>
	public GridCell cellLeaningInto;
	/// <summary>
	/// Saved by startLeaning so that stopLeaning can restore directionOfView.
	/// </summary>
	public float directionWhenStartedLeaning;
	
	[System.NonSerialized]
	public int placeInStack;
	[System.NonSerialized]
	public GameManager.InsertionPoint insertionPoint;
	
	public bool isMoving=false;
	public bool isSprinting=false;
	public bool isHalfSpeed=false;
	public bool isShooting=false;
	public bool playShotgun = false;
	public bool playShotgunPump = false;
	public bool isCrouching=false;
	public bool isLeaning=false;
	public bool isLeaningLeft=false;
	public bool isCrouchLeaning=false;
	public bool isSuppressedAnim=false;
	public bool isFiddling=false;
	public bool isFlashed=false;
	public bool isDefusing=false;
	public bool rotateOverride=false;
	public bool isGhost=false;
	public bool isDrawingFire=false;
	
	[System.NonSerialized]
	public bool layer3On=true;
	public int numKills;
	public int maxHealth;
	/// <summary>
	/// Simulated health, changed at once by takeDamage and healDamage; visualHealth follows
	/// separately for what playback shows.
	/// </summary>
	public int health;
	public GridCell entryDoor;
	
	/// <summary>
	/// Floor on acquireTime applied in acquireTarget, so even an instant reaction leaves 0.08
	/// seconds before the first shot.
	/// </summary>
	public float minimumAcquireTime=0.08f;
	
	[System.NonSerialized]
	public int totalDamageTaken;
	/// <summary>
	/// Health as displayed: takeDamageVisual lowers it and never below 0, while LoadGear and
	/// instantRevive copy health into it.
	/// </summary>
	public int visualHealth;
	
	public condition myCondition=condition.good;
	[System.NonSerialized]
	public float deathTime;

	public alignment myAlignment=alignment.enemy;
	
	public Tactic personalTactic;
	public CharacterAI myAI;
	[System.NonSerialized]
	public bool shotAtInCoverThisRound=false;
	
	public TacticVariation tacticVariation=TacticVariation.Unassigned;
	
	public Loadout myLoadout;
	
	public Transform internalCameraPivot;
	[System.NonSerialized]
	public Vector3 internalCameraLocPos;
	
	public Transform grenadeHandle;

	public Transform gunHandle,gunHolster;
	public string defaultGun;
	public Gun myGun;
	
	public EquipmentPiece itemOne,itemTwo;
	
	public EquipmentPiece backupOne,backupTwo;
	
	public int currItemSlot;
	
	public Transform elbowNeck;
	public IKLimb ikLimb;
    [System.Serializable]
    public class IKLimbSetup
    {
        public Vector3 breachOnePos;
        public Vector3 breachTwoPos;
        public Vector3 breachFourPos;
        public Vector3 standingPos;
        public Vector3 shotgunStandingPos;
        public Vector3 crouchingPos;
        public Vector3 leanLeftPos;
        public Vector3 leanRightPos;
        public Vector3 crouchFireOverCoverPos;
    }
    public IKLimbSetup ikLimbSetup;
    protected float layer3Weight;
	
	[System.NonSerialized]
	public float timeDiedVisual=-1;
	
	public virtual GridCell MyGridCell
	{
		get
		{
			// Reads grid 0 at the stored coordinates and nothing else, so the cell only changes
			// when setupGridCoordinates recomputes gridX and gridZ.
			return GridManager.gridManager.grids[0][gridX,gridZ];
		}
	}
	public string defaultUniform;
	public string defaultVest;
	public string defaultHelmet;
	
	public TorsoWear myUniform;
	public TorsoWear myVest;
	public Helmet myHelmet;
	public HelmetAttachment[] helmetAttachments;
	
	[System.NonSerialized]
	public Squad mySquad;
	[System.NonSerialized]
	public int indexInSquad;
	
	/// <summary>
	/// canSeeTargetCell falls back to membership in this list, and for marksman enemies this list
	/// is the only test.
	/// </summary>
	public List<GridCell> visibleCells;
	
    /// <summary>
    /// Current target: acquireTarget sets it, and shootGun clears it when the character cannot
    /// shoot or finds no one to shoot.
    /// </summary>
    public Character personShootingAt = null;
    /// <summary>
    /// Written as a side effect of canSeeTargetGuy: true when a leaning target was seen only
    /// through its lean cell.
    /// </summary>
    public bool isTargetInCover = false;
    /// <summary>
    /// Seconds after timeAcquired before shootGun may fire, computed in acquireTarget; the
    /// first-shot logic in shootGun may shorten it.
    /// </summary>
    public float acquireTime = 0.0f;
    public float timeAcquired = 0.0f;
    public float timeSinceAcquired = 0.0f;
    [System.NonSerialized]
    public float angleWhenAcquired = 0.0f;

    public Renderer[] bodyRenderers;
    public Renderer[] myRenderers;
	[System.NonSerialized]
	public List<Material[]> allMaterials;

    public OutlineFix overlayOutline;
    public bool isHidden=false;
    public ParticleSystem confusedParticle;

    [System.NonSerialized]
    public Vector3 lastPosition;
    [System.NonSerialized]
    public bool initialized;
    public List<StatusEffect> statusEffects = new List<StatusEffect>();

    [System.NonSerialized]
    public Animator mecanimAnimator;
    [System.NonSerialized]
    public Transform bloodPosition;
	
	protected GridCell cellLastRecalculatedAt;
	protected float lastDirectionOfView = -1000f;
	
	public Transform headCenter;
	public Transform torsoCenter;
	
	[System.NonSerialized]
	public Transform virtuaMan;
	
	
	[System.NonSerialized]
	public HealthBar personalHealthBar; //this is just a reference to the healthBar overlayed on the man in game
	[System.NonSerialized]
	public OverlayElement myName;

    // Rotaton stuff
    public bool rotatingToFaceGuy = false;
    [HideInInspector]
    public float angleToFace = 0.0f;
    [HideInInspector]
    public float timeStartedRotating = 0.0f;
    [HideInInspector]
    public bool startedRotating = false;
    [HideInInspector]
    public float angleWasFacing = 0.0f;
    /// <summary>
    /// Countdown before the turn really begins, set only when waitToRotate is true; shootGun lowers
    /// it by one recording tick per call.
    /// </summary>
    [HideInInspector]
    public float timeWaitingToStartRotating = 0.0f;
    public float timeBeforeCanAcquire = 0.0f;

    [HideInInspector]
    public float timeToCompleteRotate = 0.0f;
    /// <summary>
    /// ModifiedAccuracy gives direct-action players of level 5 or more +5 for each opponent counted
    /// here.
    /// </summary>
    [HideInInspector]
    public int numOpponentsCanSee = 0;
    /// <summary>
    /// Cell the turn aims at; once the turn has finished, canSeeTargetCell treats this cell as
    /// visible for a player.
    /// </summary>
    [HideInInspector]
    public GridCell cellRotatingToFace = null;
    // -------------

    [System.NonSerialized]
    public bool markForCellRollback = false;

    public string voiceType = "john"; //used for placing guys in the playfield
    public bool considerOutOfView = false; //used for placing guys in the playfield
    public shotHitType missesTreatedAs = shotHitType.miss;
    public shotHitType grazesTreatedAs = shotHitType.graze;
    public shotHitType hitsTreatedAs = shotHitType.hit;
    public shotHitType critsTreatedAs = shotHitType.crit;

    public bool immuneToCrits = false;

    [System.NonSerialized]
    public int deathAnimType = 0;
	
    /// <summary>
    /// Called per frame while a death animation plays, to keep the falling body from passing into
    /// walls. The curve for the chosen animation gives, for the time since timeDiedVisual, how far
    /// the body reaches forward (positive) or backward (negative); a ray of that length is cast
    /// from half a unit above the feet, and any overlap with environment, obstruction or impassable
    /// geometry is undone by moving the body the opposite way.
    /// </summary>
    public void AvoidDeathClipping()
    {
        AnimationCurve curve;

        // Animations 1 and 2 use the two fall-forward curves and 3 the fall-backward curve;
        // anything else, 4 and 0 included, uses the fall-on-butt curve.
        if (this.deathAnimType == 1)
        {
            curve = GameManager.m.deathAnimCurves.fallForward;
        }
        else if (this.deathAnimType == 2)
        {
            curve = GameManager.m.deathAnimCurves.fallForward2;
        }
        else if (this.deathAnimType == 3)
        {
            curve = GameManager.m.deathAnimCurves.fallBackward;
        }
        else 
            curve = GameManager.m.deathAnimCurves.fallOnButt;

        float current_time = Time.time - this.timeDiedVisual;

        float curveValue;

        if(current_time <= curve.length)
            curveValue = curve.Evaluate(current_time);
        else
        {
            //done with the animation
            curveValue = curve.Evaluate(curve.length);
            // Past the end of the curve its last value is still applied this once, then the timer
            // is set back to -1.
            this.timeDiedVisual = -1;
        }
        
        // A value of zero means the body reaches nowhere outside its footprint, so there is
        // nothing to test.
        if(Mathf.Abs(curveValue) <= 0)
            return;
        
        Debug.DrawRay(this.transform.position + new Vector3(0, 0.5f, 0), (curveValue > 0 ? this.transform.forward : -this.transform.forward) * Mathf.Abs(curveValue), Color.red);

        RaycastHit hitInfo;
        if (Physics.Raycast(this.transform.position + new Vector3(0, 0.5f, 0), (curveValue > 0 ? this.transform.forward : -this.transform.forward),out hitInfo, Mathf.Abs(curveValue), LayerMasks.environmentAndObstructionsAndImpassable))
        {
            // The first hit of this death becomes the reference point (defeatVisual resets it to
            // zero beforehand); a later hit more than 0.3 units from it is ignored, so every push
            // is measured against that one surface.
            if (this.deathRayHitPointThing == Vector3.zero)
                this.deathRayHitPointThing = hitInfo.point;

            if (Vector3.Distance(deathRayHitPointThing,hitInfo.point) > 0.3f)
                return;
        

            //get distance to blocker object;
            float toMove = Mathf.Abs(curveValue) - hitInfo.distance;

            // Example: a curve value of 1.2 with the wall hit at 0.8 gives toMove 0.4; a positive
            // value moves the body 0.4 backward along its own axes, a negative value 0.4 forward.
            if(toMove > 0)
                this.transform.Translate(Vector3.back * toMove * (curveValue > 0 ? 1 : -1),Space.Self);

        }
    }

    /// <summary>
    /// Vector3.zero means no reference hit has been taken yet for the current death.
    /// </summary>
    protected Vector3 deathRayHitPointThing = Vector3.zero;

	/// <summary>
	/// Only reparents the gun, leaving its local pose as it was; UpdateGunPosition then eases it
	/// onto the new parent's origin.
	/// </summary>
	public void GunSling(bool toSling)
	{
        if (toSling)
        {
            this.myGun.transform.parent = this.gunHolster;
        }
        else
        {
            this.myGun.transform.parent = this.gunHandle;
        }
	}

    /// <summary>
    /// Moves the gun toward zero local position and identity local rotation by at most 0.1 units
    /// and 15 degrees per call, snapping once it is within 0.1 units or 5 degrees, so it has to run
    /// every frame until the gun has settled.
    /// </summary>
    public void UpdateGunPosition()
    {
        if (Vector3.Distance(this.myGun.transform.localPosition, Vector3.zero) > 0)
        {
            this.myGun.transform.localPosition = Vector3.MoveTowards(this.myGun.transform.localPosition, Vector3.zero, 0.1f);
            if (Vector3.Distance(this.myGun.transform.localPosition, Vector3.zero) < 0.1f)
                this.myGun.transform.localPosition = Vector3.zero;
        }

        if (Vector3.Distance(this.myGun.transform.localEulerAngles, Vector3.zero) > 0)
        {
            this.myGun.transform.localRotation = Quaternion.RotateTowards(this.myGun.transform.localRotation, Quaternion.identity, 15f);
            if (Quaternion.Angle(this.myGun.transform.localRotation, Quaternion.identity) < 5f)
                this.myGun.transform.localEulerAngles = Vector3.zero;

        }
    }
	
	/// <summary>
	/// Applies simulated damage only; takeDamageVisual handles the playback side. The shooter is
	/// dereferenced whenever the victim is an enemy, and it is passed on to defeat, which
	/// dereferences it too.
	/// </summary>
	public void takeDamage(int amount,damageType damType,Vector3 grenadePos,Character _shooter)
	{	
        if (GameManager.m.invincibleMans)
            return;

        // Records an assist by this shooter on this enemy, indexed by recordingId; defeat turns
        // the killer's assist into a kill.
        if (myAlignment == alignment.enemy)
            if (_shooter.myAlignment == alignment.player)
                ((PlayerCharacter)_shooter).enemyAssists[this.recordingId] = true;

        // Example: a medic of level 15 or more below a quarter of max health who takes 25 loses
        // ceil(2.5) = 3 of it and takes 22.
        if (this.myInfo.isMedic() && this.myInfo.level >= 15 && this.health < (this.maxHealth * 0.25f))
        {
            //medics take less damage when badly hurt
            amount -= Mathf.CeilToInt(0.1f*amount);
        }
        
        // Every hit does at least 1 damage, even when it was passed in as 0 or less.
        if (amount < 1)
            amount = 1;

		health-=amount;
        totalDamageTaken += amount;
		ScDebug.Log("Damaging "+this.name+" for "+amount);
		ScDebug.Log("Health now "+health);
		
		if(health > maxHealth)
			health = maxHealth;
		
		// The isDead check keeps a second lethal hit from running defeat again.
		if(health <= 0 && !isDead()){
			defeat(damType,grenadePos,_shooter);
        }
	}
    /// <summary>
    /// Playback counterpart of takeDamage: starts the hit reaction for bullet and shotgun damage
    /// only, lowers visualHealth no lower than 0 and refreshes the health overlays for players.
    /// </summary>
    public void takeDamageVisual(int amount, damageType damType)
    {
        if (damType == damageType.bullet || damType == damageType.shotgun)
        {
            mecanimAnimator.SetInteger("wasShot", 1);
        }

        this.visualHealth -= amount;
        if (this.visualHealth < 0)
            this.visualHealth = 0;

        if (this.myAlignment == Character.alignment.player)
            NGUI_TacOverlay.tacOverlay.UpdateSoldierHealthOverlays();
    }
	
	/// <summary>
	/// Caps health at maxHealth and always sets the condition to good; if the character was dead,
	/// revive puts it back into its cell's occupant list, which defeat had removed it from.
	/// </summary>
	public void healDamage(int amount)
	{
        bool wasDead = isDead();
		health+=amount;
		
		if(health > maxHealth)
			health = maxHealth;
		
		myCondition = condition.good;
		
		if(wasDead)
			this.revive();
	}
	
	/// <summary>
	/// Runs the simulated death: picks the death animation from the space around virtuaMan, records
	/// a death event for playback, marks the character dead, informs the game manager and sends an
	/// analytics event. It then stops the AI, destroys iTween components, leaves the cell's
	/// occupant list and disables the CharacterController. The shooter is dereferenced on every
	/// branch that sends analytics.
	/// </summary>
	public void defeat(damageType damType,Vector3 grenadePos,Character shooter)
	{
        DeathAction deathAction = new DeathAction(damType, shooter, this, grenadePos, this.deathAnimation(damType));
        GameManager.m.gameRecording.AddEvent(new RecEventDeath(this,deathAction));
		myCondition = condition.dead;

        EnemyCharacter dyingGuy = this as EnemyCharacter;

        if (dyingGuy != null)
        {
            GameManager.m.addADeadEnemy(dyingGuy);
        }

		if(this.isEnemy())
            GameManager.m.enemyDied(deathAction);
		// For an enemy killed by a player, the killer's assist becomes a kill, then each player
		// still holding an assist on this enemy triggers one assist achievement call.
		if(this.isEnemy() && shooter.isPlayer())
        {

            ((PlayerCharacter)shooter).enemyAssists[this.recordingId] = false;
            ((PlayerCharacter)shooter).enemyKills[this.recordingId] = true;

            foreach (PlayerCharacter dude in GameManager.m.playerCharacters)
            {
                if (dude.enemyAssists[this.recordingId])
                {
                    AchievementManager.assisted();
                }
            }

            //apsalar event data stuff
            string myLocationString = "terr_" + PlayerValues.currMissionLocationShort() + "_";
            // The event name joins "terr_", the short mission location, "_" and the mission name,
            // and the payload holds both men's grid coordinates as "x,z" strings.
            myLocationString += PlayerValues.currentMissionName;
            
            Dictionary<string, System.Object> eventArgs = new Dictionary<string, System.Object>();
            eventArgs.Add("player_soldier_position", shooter.myCoordinateString());
            eventArgs.Add("enemy_soldier_position", this.myCoordinateString());
            Apsalar.SendEvent(eventArgs, "killed_enemy_" + myLocationString);
        }
        else if(!this.isEnemy())
        {
            // Player and hostage deaths both take this branch, since it only tests for not being
            // an enemy; an enemy killed by a non-player takes neither branch.
            GameManager.m.playerDied(deathAction);

            //apsalar event data stuff
            string myLocationString = "terr_" + PlayerValues.currMissionLocationShort() + "_";
            myLocationString += PlayerValues.currentMissionName;
            
            Dictionary<string, System.Object> eventArgs = new Dictionary<string, System.Object>();
            eventArgs.Add("enemy_soldier_position", shooter.myCoordinateString());
            eventArgs.Add("player_soldier_position", this.myCoordinateString());
            Apsalar.SendEvent(eventArgs, "killed_player_" + myLocationString);
        }

		this.isShooting = false;
		// Health is set to 0 so that overkill leaves no negative value.
		this.health = 0;

        if (this.myAI != null)
        {
            this.myAI.onDeath();
        }
        
        // Tweens are destroyed at once so none keeps moving the body after this point.
        Component[] iTweenComponents = this.GetComponents(typeof(iTween));
        if(iTweenComponents != null)
        {
            foreach(iTween tween in iTweenComponents)
                DestroyImmediate(tween);
        }
		
        // Frees the cell for others; revive and healDamage add the character back.
        this.MyGridCell.occupants.Remove(this);
        
        if (this.GetComponent<CharacterController>())
            this.GetComponent<CharacterController>().enabled = false;
        
        this.deathTime = Time.time;
	}
	
	/// <summary>
	/// Playback side of defeat: hides the confusion effect, the player's name tag and the outline,
	/// puts animator layer 3 at full weight and stops the player's locomotion parameters. The
	/// recorded death animation plays through overrideMode, and the timer and reference point used
	/// by AvoidDeathClipping are reset here.
	/// </summary>
	public void defeatVisual(DeathAction deathAction)
	{
        mecanimAnimator.SetBool("isShooting", false);
        
        if (confusedParticle)
        {
            confusedParticle.renderer.enabled = false;
            if(confusedParticle.isPlaying)
                confusedParticle.Stop();
        }

        if (this.myAlignment == alignment.player)
            this.myName.isActive = false;


        if(overlayOutline)
		    overlayOutline.DisableOverlay();

        mecanimAnimator.SetLayerWeight(3, 1);
        
        if(this.myAlignment == Character.alignment.enemy)
            this.layer3On = true;
         
        if (this.myAlignment == Character.alignment.player)
        {
            mecanimAnimator.SetBool("isMoving", false);
            mecanimAnimator.SetFloat("direction", 0);
            mecanimAnimator.SetFloat("moveDir", 0);
            mecanimAnimator.SetBool("isShooting", false);
        }
         
        mecanimAnimator.SetInteger("overrideMode", deathAction.deathAnim);
            
        this.timeDiedVisual = Time.time;
        this.deathRayHitPointThing = Vector3.zero;

        EnemyCharacter dyingGuy = this as EnemyCharacter;
        if (dyingGuy != null && dyingGuy.mySightLine != null)
        {
            dyingGuy.mySightLine.enabled = false;
        }
	}

    /// <summary>
    /// Undoes the death pose: restores the player's name tag or a marksman enemy's sight line, and
    /// sets overrideMode back to 0.
    /// </summary>
    public void unDefeatVisual()
    {
        if (this.myAlignment == alignment.player)
            this.myName.isActive = true;
        else
        {
            EnemyCharacter resavedEnemy = this as EnemyCharacter;
            if (resavedEnemy != null && resavedEnemy.mySightLine != null)
            {
                if(resavedEnemy.isMarksman)
                    resavedEnemy.mySightLine.enabled = true;
            }
        }
        mecanimAnimator.SetInteger("overrideMode", 0);
    }

    /// <summary>
    /// Ends the flashed state: stops the particles without clearing them (clearConfusedParticles
    /// does that), releases an enemy's animator layer 3 and shows a marksman's sight line again.
    /// </summary>
    public void unshowConfused()
    {
        mecanimAnimator.SetBool("flashed", false);
        this.confusedParticle.Stop();

        EnemyCharacter resavedEnemy = this as EnemyCharacter;

        if (resavedEnemy != null)
        {
            resavedEnemy.layer3On = false;
            if (resavedEnemy.mySightLine != null)
            {
                if (resavedEnemy.isMarksman)
                    resavedEnemy.mySightLine.enabled = true;
            }
        }
    }
    

    public void clearConfusedParticles()
    {
        this.confusedParticle.Clear();
    }

    /// <summary>
    /// Starts the flashed animation and particles; an enemy gets animator layer 3 and a marksman
    /// hides its sight line until unshowConfused.
    /// </summary>
    public void showConfused()
    {
        mecanimAnimator.SetBool("flashed", true);
        this.confusedParticle.renderer.enabled = true;
        this.confusedParticle.Play();
        

        EnemyCharacter resavedEnemy = this as EnemyCharacter;

        if (resavedEnemy != null)
        {
            resavedEnemy.layer3On = true;
            if (resavedEnemy.mySightLine != null)
            {
                //hide sightline when confused
                if (resavedEnemy.isMarksman)
                    resavedEnemy.mySightLine.enabled = false;
                
            }
        }
    }
	
	/// <summary>
	/// Changes condition and occupancy only; health and visuals are left to the caller, as
	/// healDamage does.
	/// </summary>
	public void revive()
	{
		myCondition = condition.good;
		
		MyGridCell.occupants.Add(this);
	}

    /// <summary>
    /// When rewinding in recording playback, this function is called to fix char state.
    /// </summary>
    public void reviveAfterReplay()
    {
        // Restores the visual pose and puts both the simulated and the visible body back on the
        // stored cell; condition and health are not changed here.
        this.unDefeatVisual();

        this.placeOnCell(this.MyGridCell);
        this.placeActualOnCell(this.MyGridCell);
        

        NGUI_TacOverlay.tacOverlay.UpdateSoldierHealthOverlays();
    }

    // use when an item is used on a character to revive them

	public void instantRevive(float healthAmount)
	{
        // Acts only on a dead character: heals by the rounded amount, syncs visualHealth, restores
        // visuals and clears AI, tactic and tactic variation, so the soldier needs new orders.
        if (isDead())
        {
            healDamage(Mathf.RoundToInt(healthAmount));
            this.visualHealth = this.health;


            this.unDefeatVisual();

            this.tacticVariation = TacticVariation.Unassigned;
            this.myAI = null;
            this.personalTactic = null;

            NGUI_TacOverlay.tacOverlay.UpdateSoldierHealthOverlays();
            if (GameManager.m.isPlanningPhase())
                NGUI_TacOverlay.tacOverlay.UpdateManBarTactics();


            // If another man occupies the body's cell, both bodies move to the nearest free cell,
            // which also updates the occupant lists.
            GridCell nearestFreeCell = this.MyGridCell.nearestUnoccupiedCell();
            if (nearestFreeCell != this.MyGridCell)
            {
                this.placeOnCell(nearestFreeCell);
                this.placeActualOnCell(nearestFreeCell);
            }
            

            //stabilize possibly from dead mode recovery - remove the wall of blood and get rid of stuff
            for (int i = 0; i < GameManager.m.playerCharacters.Length; i++)
            {
                // Every player currently set to stabilize is reconsidered, because the revived man
                // may have been the one they were going to treat.
                PlayerCharacter pc = GameManager.m.playerCharacters[i];

                if (pc.tacticVariation == Character.TacticVariation.Stabilize)
                {
                    //cancel the stabilizing, if they are the current one we need to switch to something else
                    if (GameManager.m.currentlyFocusedOnSoldier == pc)
                    {
                        // The focused soldier restarts stabilize selection if someone can still be
                        // stabilized; otherwise the soldier is switched to a plain move, both in
                        // the overlay and in tacticVariation.
                        if (TacticHelper.isStabilizeAvailable(pc))
                        {
                            //if their tactic has a cancel thing, cancel it
                            if (GameManager.m.currentTactic != null)
                                GameManager.m.currentTactic.cancel();

                            //restart the stabilize process for the next closest guy
                            GameManager.m.startChoosingForStabilize();
                        }
                        else
                        {
                            //set guy to move, if no one is hurt
                            NGUI_TacOverlay.tacOverlay.soldierCurrMoves[i] = NGUI_TacOverlay.MoveType.move;

                            GameManager.m.startChoosingForMoveIndividual();

                            pc.tacticVariation = TacticVariation.Move;

                            NGUI_TacOverlay.tacOverlay.ToggleActiveTacticVariation(i);

                            NGUI_TacOverlay.tacOverlay.updateCommandPanelText();



                            NGUI_TacOverlay.tacOverlay.UpdateManBarTactics();

                        }
                    }
                    else
                    {
                        //reset this guy's tactic to nothing, ignore this guy's stabilize
                        UseStabilize stabilizeTactic = pc.personalTactic as UseStabilize;
                        // A soldier whose stabilize targets someone else keeps it; only one whose
                        // target is this revived man loses tactic and AI and becomes unassigned.
                        if (stabilizeTactic != null)
                        {
                            if (stabilizeTactic.useSpecial != null)
                            {
                                if (stabilizeTactic.useSpecial.targetCharacter == this)
                                {
                                    pc.myAI = null;
                                    pc.personalTactic = null;
                                    pc.tacticVariation = Character.TacticVariation.Unassigned;

                                    NGUI_TacOverlay.tacOverlay.UpdateManBarTactics();
                                    NGUI_TacOverlay.tacOverlay.checkBreachButtonActive();
                                }
                            }
                        }
                    }
                }
            }
        }
	}
	
	/// <summary>
	/// Chooses the death animation from the open space around the simulated body and stores it in
	/// deathAnimType.
	/// </summary>
	public int deathAnimation(damageType damType)
	{
		int deathAnim = 0;
		
		int spaceAreaType = 0;
        //calculate spaceAreaType from leftspace,rightspace,backspace,etc

        RaycastHit hitInfo;
        // Two sphere casts of radius 0.3 reach 1.5 units ahead and behind against impassable grid
        // geometry; a miss is recorded as 999.
        Physics.SphereCast(virtuaMan.position + new Vector3(0, 0.5f, 0), 0.3f, virtuaMan.forward, out hitInfo, 1.5f, LayerMasks.onlyImpassableGrid);
        float frontSurfaceDistance = hitInfo.collider == null ? 999f : hitInfo.distance;

        Physics.SphereCast(virtuaMan.position + new Vector3(0, 0.5f, 0), 0.3f, -virtuaMan.forward, out hitInfo, 1.5f, LayerMasks.onlyImpassableGrid);
        float backSurfaceDistance = hitInfo.collider == null ? 999f : hitInfo.distance;

        ScDebug.Log(frontSurfaceDistance + " " + backSurfaceDistance);

        // Space types: 1 open both ways, 3 blocked only behind, 2 blocked both ways, 0 blocked
        // only in front. The front > back test only adds cases where the front missed and the back
        // hit, which type 3 has already taken.
        if (frontSurfaceDistance == 999f && backSurfaceDistance == 999f)
        {
            spaceAreaType = 1;
        }
        else if (backSurfaceDistance != 999f && frontSurfaceDistance == 999f)
        {
            spaceAreaType = 3;
        }
        else if (frontSurfaceDistance > backSurfaceDistance || (frontSurfaceDistance != 999f && backSurfaceDistance != 999f))
        {
            spaceAreaType = 2;
        }
        else
        {
            spaceAreaType = 0;
        }


		// Bullet, grenade and breach follow the same rules as shotgun: open space picks 1 to 3
		// (integer Random.Range excludes its upper bound), a wall behind gives 4 or 1 to 2 at even
		// odds, walls both ways give 4, and a wall in front gives 1 or 2. Sniper keeps 0, and
		// defusal falls to the default 0.
		switch(damType)
		{
		case damageType.bullet :  // blood always shoots out behind
		case damageType.grenade :
		case damageType.breach:
			if(spaceAreaType == 1)
			{
				deathAnim = Random.Range(1,4);
			}
			else if(spaceAreaType == 3)
			{
				bool range1OK = Random.Range(0,2)==1 ?  true : false;
				
				if(range1OK)
					deathAnim = 4;
				else
					deathAnim = Random.Range(1,3);
			}
			else if(spaceAreaType == 2)
			{ 
				deathAnim = 4;
			}
			else
			{       
                deathAnim = Random.Range(1, 3);
			}
			break;
		case damageType.sniper:
			break;
        case damageType.shotgun:
            if (spaceAreaType == 1)
            {
                deathAnim = Random.Range(1, 4);
            }
            else if (spaceAreaType == 3)
            {
                bool range1OK = Random.Range(0, 2) == 1 ? true : false;

                if (range1OK)
                    deathAnim = 4;
                else
                    deathAnim = Random.Range(1, 3);
            }
            else if (spaceAreaType == 2)
            { 
                deathAnim = 4;
            }
            else
            {
                deathAnim = Random.Range(1, 3);
            }
            break;
		default:
			deathAnim = 0;
        break;
        
		}
        this.deathAnimType = deathAnim;
		return deathAnim;

	}
	
	//this is also where the blood emission direction is calculated
	public Vector3 ParticleSpawnPoint(bool isTorso,Vector3 shootPosition)
	{
		// Reuses the one bloodPosition transform: it is moved to the torso or head centre, aimed
		// at the shot's origin, tilted by up to 30 degrees on two axes, then stepped 0.35 units
		// (torso) or 0.25 (head) along that aim. The returned point therefore lies toward the
		// shooter, and the transform keeps this rotation afterwards.
		if(isTorso)
			bloodPosition.position = torsoCenter.position;
		else
			bloodPosition.position = headCenter.position;
		
		bloodPosition.LookAt(shootPosition);
		bloodPosition.Rotate(new Vector3(Random.Range(-30f,30f),Random.Range(-30f,30f),0));
		
		float _translateAmount = 0;
		if(isTorso)
            _translateAmount = 0.35f;
		else
            _translateAmount = 0.25f;
		
		
		bloodPosition.Translate(Vector3.forward * _translateAmount,Space.Self);
		
		return bloodPosition.position;
	}
	
	/// <summary>
	/// True with no personal tactic at all, or when the tactic is a move whose waypoint path is in
	/// hold-position mode and not suppressing; any other tactic gives false.
	/// </summary>
	public bool holdPositionMode()
	{
		if(this.personalTactic != null)
        {
            MoveIndividual cwpTactic = this.personalTactic as MoveIndividual;

            if (cwpTactic != null)
            {
                ChooseWaypointPath cwp = cwpTactic.cwp;

                if (cwp != null)
                {
                    if (cwp.holdPositionMode && !cwp.isSuppressing)
                        return true;
                }
            }
        }
        else
            return true;
		
		return false;
	}
	
	/// <summary>
	/// Like holdPositionMode, but a path that reports it is already holding position also counts.
	/// </summary>
	public bool isHoldingPosition(){
		if(this.personalTactic != null)
		{
            MoveIndividual cwpTactic = this.personalTactic as MoveIndividual;

            if (cwpTactic != null)
            {
                ChooseWaypointPath cwpTacticCWP = cwpTactic.cwp;
				
                if (cwpTacticCWP != null)
                {
                    if (cwpTacticCWP.holdingPosition || cwpTacticCWP.holdPositionMode)
                    {
                        if (!cwpTacticCWP.isSuppressing)
                            return true;
                    }
                }
            }
		}
		else
			return true;
		
		return false;
	}
	
  public bool isDead(){
		// A pooled character counts as dead whatever its condition.
		return isPooled || (myCondition == condition.dead);
	}
	
	public bool isInjured(){
		
		return (health < maxHealth);
	}
	
	public bool isEnemy(){
		return (myAlignment == alignment.enemy);
	}
	public bool isPlayer(){
		return (myAlignment == alignment.player);
	}
    /// <summary>
    /// True only for player medics of level 10 or above.
    /// </summary>
    public bool isInnocuous()
    {
        return this.isPlayer() && this.myInfo.isMedic() && (this.myInfo.level >= 10);
    }
	
	/// <summary>
	/// Moves only the simulated body, at height -0.5; placeActualOnCell does the same for the
	/// visible model. Both end in setupGridCoordinates, which reads virtuaMan, so placeActualOnCell
	/// alone leaves the grid cell wherever virtuaMan is.
	/// </summary>
	public void placeOnCell(GridCell cell)
	{		
		virtuaMan.position = cell.position;
		virtuaMan.position = new Vector3(virtuaMan.position.x,-0.5f,virtuaMan.position.z);
		
		setupGridCoordinates();
	}
	
	public void placeActualOnCell(GridCell cell)
	{
		this.transform.position = cell.position;
		this.transform.position = new Vector3(this.transform.position.x,-0.5f,this.transform.position.z);
		
		setupGridCoordinates();
	}
	
	/// <summary>
	/// Moves the visible model onto the current cell without touching coordinates or occupants.
	/// </summary>
	public void snapToCurrCell()
	{
		this.transform.position = this.MyGridCell.position;
		this.transform.position = new Vector3(this.transform.position.x,-0.5f,this.transform.position.z);
	}
	
	//This is virtual man coordinates, GridCell will always
	//be location of virtual man
	public virtual void onNewCell(GridCell cell)
	{
		//open doors
		if(cell.isDoor && cell.myDoorState != GridCell.doorState.Open && cell.myDoorState != GridCell.doorState.Broken)
		{
			// Entering a door cell that is neither open nor broken opens it, with the side chosen
			// from the move direction and a sound volume of 5.
			int doorSoundVolume = 5;
			cell.openDoor(LineHelper.isSecondaryDoorDirection(this.directionOfMove),doorSoundVolume,this);
		}

		
	}
	
	//this function calculates the view cone and sets the cells visible
	//to this character
	public virtual void recalculateVisibleCells()
	{

	}

	/// <summary>
	/// Returns the 3 by 3 block around the current cell, the cell itself included, dropping
	/// positions where getCell returns null, so at most 9 cells.
	/// </summary>
	public List<GridCell> adjacentCells()
	{
		List<GridCell> returnList = new List<GridCell>();
		
		int minX = MyGridCell.xCoordinate-1;
		int maxX = minX+2;
		int minZ = MyGridCell.zCoordinate-1;
		int maxZ = minZ+2;
		
		for(int xIter = minX; xIter <= maxX; xIter++)
		{
			for(int zIter = minZ; zIter <= maxZ; zIter++)
			{
				GridCell cell = GridManager.gridManager.getCell(xIter,zIter);
				if(cell != null)
					returnList.Add(cell);
			}
		}
		return returnList;
	}

    /// <summary>
    /// While leaning, sight is taken from the lean cell; if none is set it is worked out from the
    /// view direction, and if none exists the lean ends and the own cell is used. A marksman enemy
    /// sees exactly what visibleCells holds.
    /// </summary>
    public bool canSeeTargetCell(GridCell target)
    {
        GridCell gridCell = this.MyGridCell;
        if (isLeaning)
        {
            if (cellLeaningInto == null)
                this.cellLeaningInto = this.MyGridCell.cellLeaningIntoForCover(this.directionOfView, out this.isLeaningLeft);
            if (cellLeaningInto == null)
                this.stopLeaning();
            else gridCell = cellLeaningInto;
        }

        EnemyCharacter marksmanGuy = this as EnemyCharacter;
        if (marksmanGuy != null && marksmanGuy.isMarksman)
        {

            return visibleCells.Contains(target);
        }
        // Others always see cells under 1.5 units away, which covers the eight neighbours since a
        // diagonal is about 1.41; a player whose turn has finished also sees the cell it turned
        // toward.
        if (GridCell.LinearDistanceBetweenCells(gridCell, target) < 1.5f)
            return true;
        else if (!this.rotatingToFaceGuy && this.isPlayer() && target == this.cellRotatingToFace)
            return true;
        else
            return visibleCells.Contains(target);
    }

    /// <summary>
    /// True only when the target is within maxVisionDistance, lies outside the current view cone so
    /// a turn is needed, and the shot line from the current or lean cell is not blocked; a target
    /// already in view gives false.
    /// </summary>
    public bool couldSeeTargetCellByTurning(GridCell target)
    {
        float directDistance = GridCell.LinearDistanceBetweenCells(target, this.MyGridCell);
        
        // return false if target is not within maxVisionDist
        if (directDistance > this.maxVisionDistance)
            return false;

        GridCell currCell = this.MyGridCell;
        if (this.isLeaning)
            currCell = this.cellLeaningInto;

                

        float angleToFaceCell = currCell.angleToFaceCell(target); // angle we need to turn to face target

        float bounds1 = this.directionOfView - this.angleOfView; // angle we would be turned to for bounds 1
        if (bounds1 < 0)
            bounds1 += 360;

        float bounds2 = (this.directionOfView + this.angleOfView)%360; // angle we would be turned to for bounds 2

        if (isAngleOutOfView(angleToFaceCell))
        {
            return !LineHelper.shotBlocked(currCell, target);
        }
        
        return false;
    }

    public bool isAngleOutOfView(float angle)
	{
		return isAngleOutOfView(angle, this.directionOfView);
	}

    public bool isAngleOutOfView(float testedAngle, float directOfView)
    {
        return isAngleOutOfView(testedAngle, directOfView, this.angleOfView);
    }

    /// <summary>
    /// Negative inputs are raised once by 360. Example: view 10 with half-width 30 gives bounds 340
    /// and 40; since the cone wraps past 0, only angles strictly between 40 and 340 are out, so 350
    /// is in view. Without a wrap, view 90 gives 60 and 120, and 130 is out; angles equal to a
    /// bound count as in view.
    /// </summary>
    public bool isAngleOutOfView(float testedAngle, float directOfView, float customAngleOfView)
    {
        //this takes relative values, so they do no be less than 0 or more than 360
        if (testedAngle < 0)
            testedAngle += 360;
        if (directOfView < 0)
            directOfView += 360;


        float bounds1 = directOfView - customAngleOfView;
        if (bounds1 < 0)
            bounds1 += 360;
        float bounds2 = (directOfView + customAngleOfView) % 360;

        if (bounds1 > bounds2)
        {
            //two cases for wraps in overlap
            if (testedAngle < bounds1 && testedAngle > bounds2)
            {
                return true;
            }
        }
        else
        {
            //standard no touchy
            if (testedAngle < bounds1 || testedAngle > bounds2)
            {
                return true;
            }
        }

        return false;
    }
	
	/// <summary>
	/// A ghosted target is never seen. For a leaning target its own cell is tried first, then its
	/// lean cell, and isTargetInCover records which one worked, so every call overwrites that flag.
	/// </summary>
	public bool canSeeTargetGuy(Character guy)
	{
        if (guy.isGhost)
            return false;

		if(guy.isLeaning)
		{
			if(canSeeTargetCell(guy.MyGridCell))
			{
				isTargetInCover = false;
				return true;
			}
			else if(canSeeTargetCell(guy.cellLeaningInto))
			{
				isTargetInCover = true;
				return true;
			}
			else
				return false;
		}
		else
		{
			isTargetInCover = false;
		
			return canSeeTargetCell(guy.MyGridCell);
		}
	}
	
	public float chanceToHit(Character guy)
	{
		return this.myGun.chanceToHit(guy);
	}

    /// <summary>
    /// The base version finds no one, so for a plain Character shootGun only advances a pending
    /// turn.
    /// </summary>
    public virtual bool findSomeoneToShoot()
    {
        // here we look around until we find someone we can see, returning false if there is no one so that
        // we know we should start rotating, if we are trying to rotate
        return false;
    }

    /// <summary>
    /// Runs one simulation tick of shooting and returns true while a target is held. A Suppression
    /// tactic returns at once; being unable to shoot, blind, defusing or in a suppressed cell drops
    /// the target. With no target found, a pending turn advances; with a target, the character
    /// turns toward it until acquireTime has passed since timeAcquired, then fires.
    /// </summary>
    public virtual bool shootGun()
    {
        if (this.tacticVariation == TacticVariation.Suppression)
            return false;

        if((this.myAI != null && !this.myAI.ableToShoot) || this.isBlind() || this.isDefusing){
            this.personShootingAt = null;
            this.isShooting = false;
            return false;
        }

        if (this.MyGridCell.isSuppressed)
        {
            this.personShootingAt = null;
            this.isShooting = false;
            return false;
        }
        
        // Find someone to shoot if nessacary, rotate if nessacary, etc, but return false and finish if no one is in sight
		if (!this.findSomeoneToShoot())
        {
            this.personShootingAt = null;

            if (this.rotatingToFaceGuy)
            {
                // The wait counts down in recording ticks; when it runs out, and rotation is not
                // overridden, the start time is taken once and directionOfView follows a lerp from
                // angleWasFacing to angleToFace over timeToCompleteRotate.
                this.timeWaitingToStartRotating -= GameRecording.recordingDeltaTime;
                if (this.timeWaitingToStartRotating <= 0 && !this.rotateOverride)
                {
                    if (!this.startedRotating)
                    {
                        this.timeStartedRotating = GameManager.m.gameRecording.VirtualTotalTime;
                        this.startedRotating = true;
                    }

                    this.timeWaitingToStartRotating = 0;
                    
                    if (GameManager.m.gameRecording.VirtualTotalTime - this.timeStartedRotating >= this.timeToCompleteRotate)
                    {
                        this.rotatingToFaceGuy = false;
                    }
                    else
                    {

                        float thisAngle = this.angleToFace;
                        // Example: turning from 0 to 90 over 0.4 seconds, 0.1 seconds in gives t =
                        // 0.25 and a view of 22.5 degrees; Quaternion.Lerp goes the short way, so
                        // 350 to 10 passes through 0.
                        Quaternion newOrientation = Quaternion.Lerp(Quaternion.Euler(new Vector3(0, this.angleWasFacing, 0)), Quaternion.Euler(new Vector3(0, thisAngle, 0)), (GameManager.m.gameRecording.VirtualTotalTime - this.timeStartedRotating) / this.timeToCompleteRotate);
                        this.directionOfView = newOrientation.eulerAngles.y;
                    }
                }
            }
        }

        if(this.personShootingAt != null)
        {
            // With first shot active and this target not yet first-shotted, the gun cooldown is
            // cleared so the shot can go at once.
            if (isFirstShot && hasntFirstShotted(this.personShootingAt))
            {
                myGun.timeToNextShot = 0;
                // if the first shot is set, and the target hasn't been hit with a first shot, we can disrupt the targets first shot
                if (this.personShootingAt.personShootingAt == this)
                {
                    // Example: the target is ready at 5.0 + 0.5 = 5.5 and this shooter at 5.0 +
                    // 0.8 = 5.8; with tick d the target time becomes 5.5 - d, earlier than 5.8, so
                    // acquireTime becomes 0.5 - d and this shot lands one tick ahead. A target
                    // time already past is first moved to now plus the target's gun cooldown.
                    float targetActionTime = this.personShootingAt.timeAcquired + this.personShootingAt.acquireTime;
                    float thisActionTime = this.timeAcquired + this.acquireTime;

                    // make sure target time is in the future, if it has passed to to other unrelated stuff, we need to calculate a time anyway
                    // to make sure this guys shots come BEFORE the targets, we need our next shot to be 1 frame before determined timeAcquired + acquireTime 
                    // from above, so we pushst the target time to equal the time of ours + our firing speed (minus one frame)
                    if (targetActionTime < GameManager.m.gameRecording.VirtualTotalTime)
                        targetActionTime = GameManager.m.gameRecording.VirtualTotalTime + this.personShootingAt.myGun.timeToNextShot;


                    float newTargetActionTime = targetActionTime - GameRecording.recordingDeltaTime; // make sure target gets fired before action time

                    if (newTargetActionTime < thisActionTime)
                    {
                        //target is faster than this guy, change this guys acquire time to be 1 tick second late
                        this.acquireTime = (newTargetActionTime) - this.timeAcquired;
                    }
                }
            }

            // this is the code that fires
            this.rotatingToFaceGuy = false;
            
            // Fires only once the acquire time has run out; timeSinceAcquired then keeps growing,
            // which the marksman timing below relies on.
            if (GameManager.m.gameRecording.VirtualTotalTime - this.timeAcquired >= this.acquireTime)
            {
                this.timeSinceAcquired += GameRecording.recordingDeltaTime;
                this.isShooting = true;
                
                if(!this.rotateOverride)
                    this.directionOfView = this.MyGridCell.angleToFaceCell(this.personShootingAt.MyGridCell);

                EnemyCharacter marksmanGuy = this as EnemyCharacter;

				if(marksmanGuy != null)
				{
					// Marksmen show no shooting animation and fire only once
					// timeToTakeMarksmanShot seconds of aim have built up, starting the count
					// again after each shot.
					if(marksmanGuy.isMarksman)
					{
                        //works just like a sniper rifle, only can't miss
                        this.isShooting = false;
                        if (this.timeSinceAcquired >= marksmanGuy.timeToTakeMarksmanShot)
                        {
                            this.myGun.fireAtTarget(this.personShootingAt);
                            this.timeSinceAcquired = 0;
                        }
                        return true;
					}
				}

                this.myGun.fireAtTarget(this.personShootingAt);
                // The target is recorded so the first-shot advantage applies once per target until
                // endFirstShot.
                if (isFirstShot && hasntFirstShotted(personShootingAt))
                {
                    firstShotAt(personShootingAt);
                }
            }
            else if(!this.rotateOverride)
            {
                // Until acquireTime is reached, the view is lerped from angleWhenAcquired toward
                // the target over the acquire time.
                float angleToFace = this.MyGridCell.angleToFaceCell(this.personShootingAt.MyGridCell);
                Quaternion newOrientation = Quaternion.Lerp(Quaternion.Euler(new Vector3(0, this.angleWhenAcquired, 0)), Quaternion.Euler(new Vector3(0, angleToFace, 0)), (GameManager.m.gameRecording.VirtualTotalTime - this.timeAcquired) / this.acquireTime);
                this.directionOfView = newOrientation.eulerAngles.y;
            }
        }
		else
		{
            this.isShooting = false;
			return false;
		}
		
        return true;
    }

	/// <summary>
	/// One pending throw, read by releaseGrenade; a second toss before release replaces these
	/// values.
	/// </summary>
	private GameObject myGrenade;
	private Vector3 myGrenadeForce;
	private Vector3 myGrenadeTorque;
	private Vector3 myGrenadeReleaseLoc;
	private bool useCustomLoc = false;
	
	/// <summary>
	/// Releases 1.8 seconds later through Invoke by method name, so renaming releaseGrenade breaks
	/// the call. The release point replaces only x and z, keeping the grenade's current height.
	/// </summary>
	public void tossGrenade(GameObject grenade, Vector3 force, Vector3 torque, Vector3 releaseLoc)
	{
		this.myGrenade = grenade;
		this.myGrenadeForce = force;
		this.myGrenadeTorque = torque;
		this.useCustomLoc = true;
		this.myGrenadeReleaseLoc = releaseLoc;
		
		Invoke("releaseGrenade", 1.8f);
	}
	
	public void tossGrenade(GameObject grenade, Vector3 force, Vector3 torque)
	{
		this.myGrenade = grenade;
		this.myGrenadeForce = force;
		this.myGrenadeTorque = torque;
		this.useCustomLoc = false;

		Invoke("releaseGrenade", 1.8f);
	}
	
	/// <summary>
	/// Detaches the grenade, switches its rigidbody to gravity-driven physics, zeroes velocity and
	/// rotation, then applies the stored force with AddForce's default force mode.
	/// </summary>
	private void releaseGrenade()
	{
		this.myGrenade.transform.parent = null;
		
		if(this.useCustomLoc)
			this.myGrenade.transform.position = new Vector3(this.myGrenadeReleaseLoc.x, this.myGrenade.transform.position.y, this.myGrenadeReleaseLoc.z);
		
		Rigidbody rigBod = this.myGrenade.rigidbody;
		
		rigBod.isKinematic = false;
		rigBod.useGravity = true;
		
		rigBod.velocity = Vector3.zero;
		
		this.myGrenade.transform.eulerAngles = Vector3.zero;
		
		rigBod.AddForce(this.myGrenadeForce);
	}

    /// <summary>
    /// One simulation tick: the gun cools down by one recording tick, then the AI advances. myAI is
    /// checked again before takingAction is read, so a null AI after the tick returns false.
    /// </summary>
    public virtual bool runFrameTick()
    {
        if (this.myGun != null)
        {
            this.myGun.timeToNextShot -= GameRecording.recordingDeltaTime;
        }

        if (this.myAI == null)
            return false;

        if (this.myAI.takingAction)
            this.myAI.nextFrameTick();
        else
            this.myAI.doneNextFrameTick();

        if (this.myAI == null)
            return false;
        return this.myAI.takingAction;
    }

    /// <summary>
    /// Ticks only frame-based effects (turnDuration 0) and removes those that report complete;
    /// removals are collected first because changing the list inside foreach throws.
    /// </summary>
    public void runStatusEffects()
    { 
        List<StatusEffect> effectsToRemove = new List<StatusEffect>();
        foreach (StatusEffect se in this.statusEffects)
        {
            if (se.turnDuration == 0)
            {
                se.runFrameTick();
                if (se.isComplete == true)
                    effectsToRemove.Add(se);
            }
        }

        foreach (StatusEffect se in effectsToRemove)
        {
            this.statusEffects.Remove(se);
        }
    }

    /// <summary>
    /// Each turn-based effect loses one turn; on reaching 0 it completes and is removed. Effects
    /// already at 0 belong to runStatusEffects and are skipped here.
    /// </summary>
    public void statusEffectsEndTurn()
    {
        List<StatusEffect> effectsToRemove = new List<StatusEffect>();
        
        foreach (StatusEffect se in this.statusEffects)
        {
            if (se.turnDuration > 0)
            {
                se.turnDuration--;
                if (se.turnDuration == 0)
                {
                    se.effectComplete();
                    effectsToRemove.Add(se);
                }
            }
        }

        foreach (StatusEffect se in effectsToRemove)
        {
            this.statusEffects.Remove(se);
        }
    }
    
    public void addStatusEffect(StatusEffect se)
    {
        this.statusEffects.Add(se);
    }

    /// <summary>
    /// A living character without a target turns toward a shooter within vision range, after its
    /// reaction delay.
    /// </summary>
    public virtual void shotAt(Character shooter)
    {
        if (!isDead() && this.personShootingAt == null && GridCell.LinearDistanceBetweenCells(shooter.MyGridCell, this.MyGridCell) <= this.maxVisionDistance)
        {
            this.startRotatingToFaceGuy(shooter, true);
        }
    }

    public virtual void noLongerShotBy(Character shooter)
    {

    }
	
	
	public void moveDone()
	{
		isMoving = false;
		isSprinting = false;
		isHalfSpeed = false;
	}
	
	/// <summary>
	/// Leaves the old cell's occupant list, recomputes coordinates from virtuaMan relative to grid
	/// 0's first cell, and joins the new cell. Rounding assumes one-unit cells: x 12.4 with the
	/// first cell at 2.0 gives gridX 10.
	/// </summary>
	public void setupGridCoordinates()
	{
		if(MyGridCell!=null)
			MyGridCell.occupants.Remove(this);

		gridX =  Mathf.RoundToInt(virtuaMan.position.x - GridManager.gridManager.grids[0].firstCellPosition.x);
		gridZ =  Mathf.RoundToInt(virtuaMan.position.z - GridManager.gridManager.grids[0].firstCellPosition.z);
		
		MyGridCell.occupants.Add(this);
	}
	
    /// <summary>
    /// Same rounding as setupGridCoordinates but changes nothing, and looks the cell up through
    /// getCell.
    /// </summary>
    public GridCell closestGridCell()
    {
        int _gridX = Mathf.RoundToInt(virtuaMan.position.x - GridManager.gridManager.grids[0].firstCellPosition.x);
        int _gridZ = Mathf.RoundToInt(virtuaMan.position.z - GridManager.gridManager.grids[0].firstCellPosition.z);

        return GridManager.gridManager.getCell(_gridX, _gridZ);
    }

	public Vector3 onScreenPosition(Camera cam)
	{
		return cam.WorldToScreenPoint(this.transform.position);
	}
	
	public Vector3 onScreenPosition()
	{
		return Camera.mainCamera.WorldToScreenPoint(this.transform.position);
	}
	
	public void setMyRenderers()
	{
		myRenderers = GetComponentsInChildren<Renderer>();
	}
	/// <summary>
	/// Outside playback this only records a reveal event and clears isHidden; renderers are
	/// switched on during playback, when a hidden enemy also plays the first player's contact voice
	/// line. A player's gun renderer is never switched; an enemy's is.
	/// </summary>
	public void showMe()
	{
		if(GameManager.m.state != GameManager.GameState.TurnPlayback)
			if(isHidden)
			{
                GameManager.m.gameRecording.AddEvent(new RecEventRevealEnemy(this));
			}


		if (isHidden && myAlignment == alignment.enemy && GameManager.m.state == GameManager.GameState.TurnPlayback)
		{
			AudioController.Play(GameManager.m.playerCharacters[0].voiceType + "Contact",0.7f,Random.Range(0.1f, 0.2f));
		}

        if (GameManager.m.state == GameManager.GameState.TurnPlayback)
        {
            foreach (Renderer render in myRenderers)
            {
                if (render)
                {
                    if (render != this.myGun.renderer || this.isEnemy())
                        render.enabled = true;
                }
            }

            EnemyCharacter foundEnemy = this as EnemyCharacter;

            if (foundEnemy != null)
            {
                if (foundEnemy.isMarksman && foundEnemy.mySightLine != null)
                {
                    foundEnemy.mySightLine.enabled = true;
                }
            }
        }
		isHidden = false;
	}
	
	/// <summary>
	/// Same as showMe except that renderers and a marksman's sight line are enabled in any game
	/// state.
	/// </summary>
	public void definitelyShowMe()
	{
		if(GameManager.m.state != GameManager.GameState.TurnPlayback)
			if(isHidden)
			{
                GameManager.m.gameRecording.AddEvent(new RecEventRevealEnemy(this));
			}
		
		if(isHidden && this.myAlignment == alignment.enemy && GameManager.m.state == GameManager.GameState.TurnPlayback)
		{
			AudioController.Play(GameManager.m.playerCharacters[0].voiceType + "Contact",0.7f,Random.Range(0.1f, 0.2f));
		}
		
		foreach(Renderer render in myRenderers)
		{
			if(render)
			{
                if (render != this.myGun.renderer || this.isEnemy())
                    render.enabled = true;
			}
		}

        EnemyCharacter foundEnemy = this as EnemyCharacter;

        if (foundEnemy != null)
        {
            if (foundEnemy.isMarksman && foundEnemy.mySightLine != null)
            {
                foundEnemy.mySightLine.enabled = true;
            }
        }

		isHidden = false;
	}

    public void showBody()
    {
        foreach(Renderer render in this.bodyRenderers)
        {
            if(render)
            {
                render.enabled = true;
            }
        }
    }
	
	/// <summary>
	/// Disables every renderer except the confusion particle and a player's gun, and sets isHidden
	/// so that showMe will record or announce the reveal later.
	/// </summary>
	public void hideMe()
	{
		foreach(Renderer render in myRenderers)
		{
            if ((render.gameObject == this.confusedParticle.gameObject))
                continue;


			if(render)
			{
                if (render != this.myGun.renderer || this.isEnemy())
				    render.enabled = false;
			}
		}

		isHidden = true;
	}
	
	public void hideBody()
	{
        foreach (Renderer render in this.bodyRenderers)
		{
			if(render)
			{
				render.enabled = false;
			}
		}
	}
	
	public virtual void toggleGhostMode(bool enable)
	{
		
	}
	
	/// <summary>
	/// Replaces the gun: an empty id becomes AR15, an id with no prefab is retried with the MK_
	/// prefix, and failing that the base marketplace AR15 prefab is used. Example: "M4" is tried as
	/// "M4", then "MK_M4", then the fallback. Vision distance then follows the new gun's range.
	/// </summary>
	public void LoadGun(string gunId)
	{
		if(myGun)
			Destroy(myGun.gameObject);
		
		if(gunId == string.Empty)
			gunId = "AR15";
		
		if(Resources.Load("Equipment/Guns/"+gunId,typeof(Gun))==null)
			gunId = "MK_"+gunId;
		
		if(Resources.Load("Equipment/Guns/"+gunId,typeof(Gun))==null)
			gunId = "MK_Prefab_AR15_Base";
			
		myGun = Instantiate(Resources.Load("Equipment/Guns/"+gunId,typeof(Gun)),Vector3.zero,Quaternion.identity) as Gun;
		
		myGun.Initialize(this,gunHandle);
		myGun.name = gunId;
		
		this.maxVisionDistance = myGun.range;
		
	}
	
	public void LoadMyGun()
	{
		LoadGun(this.myLoadout.gunId);
	}
	
	/// <summary>
	/// Builds a saved custom gun: the prefab comes from baseGunId (MK_-prefixed for marketplace),
	/// while accuracy, weight, noise, power, range and fire delay come from the data entry for
	/// originalGunId and override the prefab's. Each non-empty part id is attached; gas and trigger
	/// parts get color -1.
	/// </summary>
	public void LoadGunFromMetroDatabase(int index, bool marketplace)
	{
        MetroSaveDataGuns.Initialize();

        MetroGunSaveInfo saveData = MetroSaveDataGuns.GunSave[index];
        string marketplacePrefix = marketplace ? "MK_" : string.Empty;
        
        
        if (myGun)
			Destroy(myGun.gameObject);

        myGun = Instantiate(Resources.Load("Equipment/Guns/" + marketplacePrefix + saveData.baseGunId, typeof(Gun)), Vector3.zero, Quaternion.identity) as Gun;
		
		myGun.Initialize(this,gunHandle);
        myGun.gunIndex = index;
        myGun.name = saveData.baseGunId;

		
		
        MetroListDataWeapon originalGunInfo = MetroData.Instance.Get("Guns", saveData.originalGunId) as MetroListDataWeapon;


        //stats are only set here
		myGun.accuracy = originalGunInfo.accuracy;
		myGun.weight = originalGunInfo.weight;
		myGun.noise = originalGunInfo.noise;
        myGun.power = originalGunInfo.damage;
        myGun.range = originalGunInfo.range;
        myGun.timeBetweenShots = originalGunInfo.fireDelay;
		this.maxVisionDistance = myGun.range;


        myGun.SetColor(EquipmentPiece.EquipmentType.Gun, saveData.baseGunColor);
		
		if(saveData.gripId != string.Empty)
            myGun.AttachPart(marketplacePrefix + saveData.gripId, saveData.gripColor);

        if (saveData.suppId != string.Empty)
            myGun.AttachPart(marketplacePrefix + saveData.suppId, saveData.suppColor);

        if (saveData.sightsId != string.Empty)
            myGun.AttachPart(marketplacePrefix + saveData.sightsId, saveData.sightsColor);

        if (saveData.irId != string.Empty)
            myGun.AttachPart(marketplacePrefix + saveData.irId, saveData.irColor);

        if (saveData.lightId != string.Empty)
            myGun.AttachPart(marketplacePrefix + saveData.lightId, saveData.lightColor);
        
		if(saveData.gasId != string.Empty)
            myGun.AttachPart(marketplacePrefix + saveData.gasId, -1);

		if(saveData.triggerId != string.Empty)
            myGun.AttachPart(marketplacePrefix + saveData.triggerId, -1);
		
	}

    /// <summary>
    /// Only positive color values are applied, and pieces not loaded are skipped; 0 or less leaves
    /// a piece as it is.
    /// </summary>
    public void SetColors(int aUniformColor, int aVestColor, int aHelmetColor)
    {
        if (this.myHelmet != null)
        {
            if (aHelmetColor > 0)
            {
                MetroColorizer.SetColorImmediateChildren(this.myHelmet.transform, MetroColorpicker.IntToColor(aHelmetColor));
            }
        }

        if (this.myVest != null)
        {
            if (aVestColor > 0)
            {
                MetroColorizer.SetColorImmediateChildren(this.myVest.transform, MetroColorpicker.IntToColor(aVestColor));
            }
        }

        if (this.myUniform != null)
        {
            if (aUniformColor > 0)
            {
                MetroColorizer.SetColorImmediateChildren(this.myUniform.transform, MetroColorpicker.IntToColor(aUniformColor));
            }
        }
    }
	
	public void loadMyGear()
	{
		LoadGear(true,myLoadout.uniform,myLoadout.vest,myLoadout.helmet,this.myInfo.uniformColor, this.myInfo.vestColor, this.myInfo.helmetColor);
	}

    /// <summary>
    /// Empty ids fall back to the defaults, and a piece is rebuilt only when its id differs from
    /// the one worn. A replaced piece's health is taken off maxHealth before the new piece's is
    /// added, so maxHealth stays the base plus the armour now worn.
    /// </summary>
    public void LoadGear(bool inGame, string uniform, string vest, string helmet, int aUniformColor, int aVestColor, int aHelmetColor)
	{
        if (uniform == string.Empty)
            uniform = defaultUniform;
        if (vest == string.Empty)
            vest = defaultVest;
        if (helmet == string.Empty)
            helmet = defaultHelmet;

        if (uniform != string.Empty)
        {
            if (this.myUniform == null || this.myUniform.equipmentId != uniform)
            {
                if (this.myUniform != null)
                {
                    this.maxHealth -= this.myUniform.health;
                    for (int i = 0; i < this.myUniform.meshes.Count; i++)
                    {
                        Destroy(this.myUniform.meshes[i].gameObject);
                    }

                    Destroy(this.myUniform.gameObject);
                }

                GameObject prefabed = Instantiate(Resources.Load("Equipment/Gear/" + uniform, typeof(GameObject)), Vector3.zero, Quaternion.identity) as GameObject;

                // The skinned meshes are copied onto this character; the holder keeps health,
                // weight and the mesh list so a later swap can destroy them, and the prefab copy
                // is destroyed at the end.
                List<GameObject> components = SkinnedMeshTools.AddSkinnedMeshTo(prefabed, this.transform);

                GameObject underHolder = new GameObject("UniformHolder");
                underHolder.transform.parent = this.transform;
                underHolder.transform.localPosition = Vector3.zero;

                this.myUniform = underHolder.AddComponent<TorsoWear>();
                this.myUniform.health = prefabed.GetComponent<TorsoWear>().health;
                this.myUniform.weight = prefabed.GetComponent<TorsoWear>().weight;
                this.myUniform.meshes = components;
                this.myUniform.equipmentId = uniform;

                this.maxHealth += this.myUniform.health;

                foreach (GameObject subPart in components)
                {
                    SetLayerRecursive(subPart, LayerMasks.playerLayer, false);
                    subPart.GetComponent<SkinnedMeshRenderer>().useLightProbes = true;
                }

                if (aUniformColor > 0)
                {
                    MetroColorizer.SetColorImmediateChildren(underHolder.transform, MetroColorpicker.IntToColor(aUniformColor));
                }

                Destroy(prefabed);
            }
        }


        if (vest != string.Empty)
        {
            if (this.myVest == null || this.myVest.equipmentId != vest)
            {
                if (this.myVest != null)
                {
                    this.maxHealth -= this.myVest.health;
                    for (int i = 0; i < this.myVest.meshes.Count; i++)
                    {
                        Destroy(this.myVest.meshes[i].gameObject);
                    }

                    Destroy(this.myVest.gameObject);
                }

                //special cases.. this might be bad
                if (vest == "Prefab_Vest_SAS" && PlayerValues.CurrentlySelectedSquadIndex != 5)
                    vest = "Prefab_Vest_SAS_NoPatch";

                // The vest id stored below is the one actually loaded, after the SAS swap above.
                GameObject prefabed = Instantiate(Resources.Load("Equipment/Gear/" + vest, typeof(GameObject)), Vector3.zero, Quaternion.identity) as GameObject;

                List<GameObject> components = SkinnedMeshTools.AddSkinnedMeshTo(prefabed, this.transform);


                GameObject overHolder = new GameObject("VestHolder");
                overHolder.transform.parent = this.transform;
                overHolder.transform.localPosition = Vector3.zero;

                this.myVest = overHolder.AddComponent<TorsoWear>();
                this.myVest.health = prefabed.GetComponent<TorsoWear>().health;
                this.myVest.weight = prefabed.GetComponent<TorsoWear>().weight;
                this.myVest.meshes = components;
                this.myVest.equipmentId = vest;

                this.maxHealth += this.myVest.health;

                foreach (GameObject subPart in components)
                {
                    SetLayerRecursive(subPart, LayerMasks.playerLayer, false);
                    subPart.GetComponent<SkinnedMeshRenderer>().useLightProbes = true;
                }

                if (aVestColor > 0)
                {
                    MetroColorizer.SetColorImmediateChildren(overHolder.transform, MetroColorpicker.IntToColor(aVestColor));
                }

                Destroy(prefabed);
            }
        }

        if (helmet != string.Empty)
        {
            if (this.myHelmet == null || this.myHelmet.equipmentId != helmet)
            {
                if (this.myHelmet != null)
                {
                    this.maxHealth -= this.myHelmet.health;
                    Destroy(this.myHelmet.gameObject);
                }
                
                //special cases.. this might be bad
                if (helmet == "Prefab_Helmet_SealMICH2000_SAS_FlippedDown" && GameManager.m != null && !GameManager.m.levelManager.isNight)
                    helmet = "Prefab_Helmet_SealMICH2000_SAS_FlippedUp";
                
                GameObject helmetO = Instantiate(Resources.Load("Equipment/Gear/" + helmet, typeof(GameObject)), Vector3.zero, Quaternion.identity) as GameObject;

                // The helmet is parented to the parent of headCenter with a zeroed local pose,
                // unlike uniform and vest, which are copied as skinned meshes.
                helmetO.transform.parent = this.headCenter.parent;
                helmetO.transform.localPosition = Vector3.zero;
                helmetO.transform.localEulerAngles = Vector3.zero;
                helmetO.transform.localScale = Vector3.one;

                this.myHelmet = helmetO.GetComponent<Helmet>();
                this.myHelmet.equipmentId = helmet;
                
                this.maxHealth += this.myHelmet.health;

                SetLayerRecursive(helmetO, LayerMasks.playerLayer, false);

                foreach (Renderer innerMesh in helmetO.GetComponentsInChildren<Renderer>())
                {
                    innerMesh.useLightProbes = true;
                }
                
                
                if (aHelmetColor > 0)
                {
                    MetroColorizer.SetColorImmediateChildren(this.myHelmet.transform, MetroColorpicker.IntToColor(aHelmetColor));
                }
            }
        }


        // With a game running, move distance is recomputed from speed and weight and both health
        // values are set to the new maximum, so loading gear mid-game heals fully.
        if (GameManager.m != null)
        {
            this.maxPathDistance = Statistics.validMovementDistance(ModifiedSpeed(), Statistics.weightSpeedReducer(this.TotalWeight));
            this.visualHealth = this.health = this.maxHealth;
        }

        // The renderer list is rebuilt so that hiding and showing cover the new meshes.
        this.setMyRenderers();

	}
	
	/// <summary>
	/// Sets the layer on the object and every descendant; with playerLayer true it also turns on
	/// light probes for each renderer met.
	/// </summary>
	public void SetLayerRecursive( GameObject gO, int layer, bool playerLayer = false)
	{
		if(playerLayer)
		{
			if(gO.renderer)
			{
				gO.renderer.useLightProbes = true;
			}
		}
		
		gO.layer = layer;
		
		for (int i = 0; i < gO.transform.childCount; i++) 
		{
			SetLayerRecursive(gO.transform.GetChild(i).gameObject, layer, playerLayer);
		}
	}
	
	public void hookUpMyGunAttachments()
	{
	}

    /// <summary>
    /// Checks only the two active slots, not the backups.
    /// </summary>
    public bool HasConsumableOfType(EquipmentPiece.ConsumableType conType)
    {
        if (this.itemOne != null)
        {
            if (this.itemOne.consumableType == conType)
                return true;
        }

        if (this.itemTwo != null)
        {
            if (this.itemTwo.consumableType == conType)
                return true;
        }

        return false;
    }

    public float distanceFromCell(GridCell cell)
    {
        return GridCell.LinearDistanceBetweenCells(this.MyGridCell, cell);
    }

    public float distanceFromCharacter(Character guy)
    {
        return distanceFromCell(guy.MyGridCell);
    }




    /// <summary>
    /// Reveals both sides, then derives acquireTime from reaction, distance, turn angle and gun
    /// weight, plus an intimidation delay when the target is a direct-action player. The gap wraps:
    /// facing 10 with the target at 350 gives 340, reduced to 20. Negative results become 0,
    /// anything under minimumAcquireTime is raised to it, and the timing fields restart at the
    /// current virtual time.
    /// </summary>
    public void acquireTarget(Character target)
    {
        // Make sure both targets are not hidden when acquiring
        if (target.isHidden)
            target.showMe();

        if (this.isHidden)
            this.showMe();

        this.personShootingAt = target;

        float distance = this.distanceFromCharacter(target);
        float angle = this.MyGridCell.angleToFaceCell(target.MyGridCell);
        float angleApart = Mathf.Abs(angle - this.directionOfView);

        if (angleApart > 180)
            angleApart = 360 - angleApart;

        

        this.acquireTime = Statistics.reactionTime(this.ModifiedReaction(), distance, angleApart, Statistics.weightReactionReducer(this.myGun.ModifiedWeight));

        // factor in target's special's intimidation bonus
        if (target.isPlayer() && target.myInfo.isDirectAction())
            this.acquireTime += Statistics.intimidationTime(target.ModifiedSpecial());

        if (this.acquireTime < 0)
            this.acquireTime = 0;

        if(this.acquireTime < minimumAcquireTime)
        {
            ScDebug.Log("acquire time " + this.acquireTime + " too fast!");
            this.acquireTime = minimumAcquireTime;
        }

        ScDebug.Log("acquire time: " + this.acquireTime + " , acquiring: " + target.name);

        this.timeAcquired = GameManager.m.gameRecording.VirtualTotalTime;
        this.timeSinceAcquired = 0;
        this.angleWhenAcquired = this.directionOfView;
    }

    /// <summary>
    /// Distance per unit of movement time: maxPathDistance 10 over timeForMovement 5 gives 2;
    /// currentMaxPathDistance(time) scales linearly, so half the movement time gives 5.
    /// </summary>
    public float moveSpeed()
    {
        return this.maxPathDistance / GameManager.timeForMovement;
    }

    public float currentMaxPathDistance()
    {
        return this.maxPathDistance;
    }

    public float currentMaxPathDistance(float time)
    {
        return maxPathDistance*(time/GameManager.timeForMovement);
    }

    // for override
    public virtual bool checkIfCanShootAtPerson(Character target)
    {
        return false;
    }

    /// <summary>
    /// Acts only while leaning, and restores the view direction saved by startLeaning.
    /// </summary>
    public void stopLeaning()
    {
        if (this.isLeaning)
        {
            this.cellLeaningInto = null;
            this.isLeaning = false;
            this.directionOfView = this.directionWhenStartedLeaning;
        }
    }

    /// <summary>
    /// A null cell ends any lean instead of starting one.
    /// </summary>
    public void startLeaning(GridCell gc)
    {
        if (gc == null)
        {
            this.stopLeaning();
            return;
        }

        this.cellLeaningInto = gc;
        this.directionWhenStartedLeaning = this.directionOfView;
        this.isLeaning = true;
    }

    /// <summary>
    /// Resolves the guy to a cell and the cell to an angle; each step does nothing while a turn is
    /// under way. A leaning target is faced at its lean cell, and a character whose AI cannot shoot
    /// does not turn.
    /// </summary>
    public void startRotatingToFaceGuy(Character guy, bool waitToRotate)
    {
        if (this.myAI != null && !this.myAI.ableToShoot)
            return;

        if (this.rotatingToFaceGuy)
            return;

        if (guy.isLeaning)
            cellRotatingToFace = guy.cellLeaningInto;
        else
            cellRotatingToFace = guy.MyGridCell;

        startRotatingToFaceCell(this.cellRotatingToFace, waitToRotate);
    }

    public void startRotatingToFaceCell(GridCell cell, bool waitToRotate)
    {
        if (this.rotatingToFaceGuy)
            return;

        this.cellRotatingToFace = cell;
        
        this.angleToFace = this.MyGridCell.angleToFaceCell(this.cellRotatingToFace);

        startRotatingToFaceAngle(this.angleToFace, waitToRotate);
    }

    /// <summary>
    /// Turn duration uses reactionTime at distance 1 with the wrapped angle gap; with waitToRotate
    /// the turn starts only after TimeToReactToShot, counted down in shootGun, otherwise at once.
    /// </summary>
    public void startRotatingToFaceAngle(float angle, bool waitToRotate)
    {
        if (this.rotatingToFaceGuy)
            return;

        this.angleToFace = angle;
        

        if (!this.rotatingToFaceGuy)
        {
            this.rotatingToFaceGuy = true;
            this.angleWasFacing = this.directionOfView;

            this.timeStartedRotating = GameManager.m.gameRecording.VirtualTotalTime;

            float angleApart = Mathf.Abs(this.angleToFace - this.directionOfView);
            if (angleApart > 180)
                angleApart = 360 - angleApart;

            this.timeToCompleteRotate = Statistics.reactionTime(this.ModifiedReaction(), 1, angleApart, Statistics.weightReactionReducer(this.myGun.ModifiedWeight));


            if (waitToRotate)
            {
                this.timeWaitingToStartRotating = Statistics.TimeToReactToShot(this.ModifiedReaction());
                this.startedRotating = false;
            }
            else
            {
                this.startedRotating = true;
            }
        }
    }

    public bool checkHasFudgedHalfCover(GridCell shooterCell)
    {
        return this.MyGridCell.checkHasFudgedHalfCover(shooterCell);
    }



    public string myCoordinateString()
    {
        return this.gridX + "," + this.gridZ;
    }

    /// <summary>
    /// Base rating plus the gun's modifier, then +20 when standing, +10 when moving at half speed
    /// and nothing at full speed.
    /// </summary>
    public int ModifiedAccuracy()
    {
        int accuracy = this.myInfo.accuracy.rating;

		accuracy += myGun.ModifiedAccuracy;
        
        if (!isMoving)
            accuracy += 20;
        else
            if (isHalfSpeed)
                accuracy += 10;


        if (this.myAlignment == alignment.player)
        {
            

            // Direct-action players gain +5 per opponent seen from level 5, their kill count from
            // level 10, and from level 25 +10 when no living teammate is within 10 units;
            // closestDist starts at 100, so having no living teammate also earns it.
            if (this.myInfo.isDirectAction() && this.myInfo.level >= 5)
            {
                accuracy += numOpponentsCanSee * 5;

                if (myInfo.level >= 10)
                    accuracy += numKills;

                // check last level for free bonus '+10 accuracy if isolated'
                if (this.myInfo.level >= 25)
                {
                    float closestDist = 100;
                    foreach (Character guy in GameManager.m.playerCharacters)
                    {
                        if (guy.isDead())
                            continue;
                        
                        if (guy != this)
                        {
                            float guyDist = GridCell.LinearDistanceBetweenCells(guy.MyGridCell, this.MyGridCell);
                            if (guyDist < closestDist)
                                closestDist = guyDist;
                        }
                    }

                    if (closestDist >= 10)
                        accuracy += 10;
                }
            }

            // all men
            foreach (Character guy in GameManager.m.playerCharacters)
            {
                // Each other living FireteamLeader adds its leadership bonus by distance; a
                // FireteamLeader of level 5 or more gains 5 minus the rounded distance for each
                // living teammate closer than 5, so one 2.2 away gives +3.
                if (guy == this)
                    continue;

                // Leadership bonus
                if (guy.isDead())
                    continue;

                if (guy.myInfo.enumeratedSpec == CharacterInfo.EnumeratedSpec.FireteamLeader)
                {
                    float distAway = GridCell.LinearDistanceBetweenCells(this.MyGridCell, guy.MyGridCell);
                    accuracy += Mathf.RoundToInt(Statistics.leadershipBonus(guy.myInfo.special.rating, distAway));
                }

                if (this.myInfo.level >= 5)
                {
                    if (this.myInfo.enumeratedSpec == CharacterInfo.EnumeratedSpec.FireteamLeader)
                    {
                        float distAway = GridCell.LinearDistanceBetweenCells(this.MyGridCell, guy.MyGridCell);
                        if (distAway < 5)
                            accuracy += 5 - Mathf.RoundToInt(distAway);
                    }
                }  
            }
        }

        // Stored on every call; the other Modified* methods do the same with their own cached
        // fields.
        this.cachedAccuracy = accuracy;

        return accuracy;
    }

    /// <summary>
    /// Sprinting gives +20, half speed +2 and other moving +5; player bonuses follow the accuracy
    /// pattern without the opponent count.
    /// </summary>
    public int ModifiedEvasion()
    {
        int evasion = this.myInfo.evasion.rating;
        if (this.isSprinting)
            evasion += 20;
        else if (this.isHalfSpeed)
            evasion += 2;
        else if (this.isMoving)
            evasion += 5;

        if (this.myAlignment == alignment.player)
        {
            if (this.myInfo.isDirectAction() && this.myInfo.level >= 10)
            {
                evasion += numKills;

                // check last level for free bonus '+10 evasion if isolated'
                if (this.myInfo.level >= 25)
                {
                    float closestDist = 100;
                    foreach (Character guy in GameManager.m.playerCharacters)
                    {
                        if (guy.isDead())
                            continue;

                        if (guy != this)
                        {
                            float guyDist = GridCell.LinearDistanceBetweenCells(guy.MyGridCell, this.MyGridCell);
                            if (guyDist < closestDist)
                                closestDist = guyDist;
                        }
                    }

                    if (closestDist >= 10)
                        evasion += 10;
                }
            }

            foreach (Character guy in GameManager.m.playerCharacters)
            {
                if (guy == this)
                    continue;

                // Leadership bonus
                if (guy.isDead())
                    continue;
                float distAway = GridCell.LinearDistanceBetweenCells(this.MyGridCell, guy.MyGridCell);
                if (guy.myInfo.enumeratedSpec == CharacterInfo.EnumeratedSpec.FireteamLeader)
                {
                    evasion += Mathf.RoundToInt(Statistics.leadershipBonus(guy.myInfo.special.rating, distAway));
                }

                if (this.myInfo.level >= 5)
                {
                    if (this.myInfo.enumeratedSpec == CharacterInfo.EnumeratedSpec.FireteamLeader)
                    {
                        if (distAway < 5)
                            evasion += 5 - Mathf.RoundToInt(distAway);
                    }
                }
            }

            // A medic of level 15 or more below a quarter of max health gains +15, matching the
            // damage cut in takeDamage.
            if (this.myInfo.isMedic() && this.myInfo.level >= 15 && this.health < (this.maxHealth * 0.25f))
            {
                evasion += 15;
            }


        }

        // Players with patchID 0 get 5% more, rounded: 40 becomes 42.
        if (this.myAlignment == alignment.player && this.myInfo.patchID == 0)
        {
            evasion = Mathf.RoundToInt(evasion * 1.05f);
        }


        this.cachedEvasion = evasion;
        return evasion;
    }

    /// <summary>
    /// Half speed costs 5 and other moving 10; player bonuses follow the evasion pattern. The
    /// result feeds acquireTarget and turn timing.
    /// </summary>
    public int ModifiedReaction()
    {
        int reaction = this.myInfo.reaction.rating;

        if (this.isHalfSpeed)
            reaction -= 5;
        else if (this.isMoving)
            reaction -= 10;

        if (this.myAlignment == alignment.player)
        {
            if (this.myInfo.isDirectAction() && this.myInfo.level >= 10)
            {
                reaction += numKills;

                // check last level for free bonus '+10 reaction if isolated'
                if (this.myInfo.level >= 25)
                {
                    float closestDist = 100;
                    foreach (Character guy in GameManager.m.playerCharacters)
                    {
                        if (guy.isDead())
                            continue;

                        if (guy != this)
                        {
                            float guyDist = GridCell.LinearDistanceBetweenCells(guy.MyGridCell, this.MyGridCell);
                            if (guyDist < closestDist)
                                closestDist = guyDist;
                        }
                    }

                    if (closestDist >= 10)
                        reaction += 10;
                }
            }

            foreach (Character guy in GameManager.m.playerCharacters)
            {
                if (guy == this)
                    continue;

                // Leadership bonus
                if (guy.isDead())
                    continue;

                float distAway = GridCell.LinearDistanceBetweenCells(this.MyGridCell, guy.MyGridCell);
                if (guy.myInfo.enumeratedSpec == CharacterInfo.EnumeratedSpec.FireteamLeader)
                {
                    reaction += Mathf.RoundToInt(Statistics.leadershipBonus(guy.myInfo.special.rating, distAway));
                }

                if (this.myInfo.level >= 5)
                {
                    if (this.myInfo.enumeratedSpec == CharacterInfo.EnumeratedSpec.FireteamLeader)
                    {
                        if (distAway < 5)
                            reaction += 5 - Mathf.RoundToInt(distAway);
                    }
                }
            }

        }

        this.cachedReaction = reaction;

        return reaction;
    }

    /// <summary>
    /// Applies to any alignment: direct-action level 10 adds the kill count. LoadGear and
    /// recalculateMoveDistance turn it into maxPathDistance.
    /// </summary>
    public int ModifiedSpeed()
    {
        int speed = this.myInfo.speed.rating;
        if (this.myInfo.isDirectAction() && this.myInfo.level >= 10)
        {
            speed += numKills;
        }
        
        cachedSpeed = speed;
        return speed;
    }

    /// <summary>
    /// Same bonuses as reaction except the leader's own distance bonus; acquireTarget uses it for
    /// the intimidation delay.
    /// </summary>
    public int ModifiedSpecial()
    {
        int special = this.myInfo.special.rating;

        if (this.myAlignment == alignment.player)
        {
            

            if (this.myInfo.isDirectAction() && this.myInfo.level >= 10)
            {
                special += numKills;

                // check last level for free bonus '+10 special if isolated'
                if (this.myInfo.level >= 25)
                {
                    float closestDist = 100;
                    foreach (Character guy in GameManager.m.playerCharacters)
                    {
                        if (guy.isDead())
                            continue;

                        if (guy != this)
                        {
                            float guyDist = GridCell.LinearDistanceBetweenCells(guy.MyGridCell, this.MyGridCell);
                            if (guyDist < closestDist)
                                closestDist = guyDist;
                        }
                    }

                    if (closestDist >= 10)
                        special += 10;
                }
            }

            foreach (Character guy in GameManager.m.playerCharacters)
            {
                if (guy == this)
                    continue;

                // Leadership bonus
                if (guy.isDead())
                    continue;

                if (guy.myInfo.enumeratedSpec == CharacterInfo.EnumeratedSpec.FireteamLeader)
                {
                    float distAway = GridCell.LinearDistanceBetweenCells(this.MyGridCell, guy.MyGridCell);
                    special += Mathf.RoundToInt(Statistics.leadershipBonus(guy.myInfo.special.rating, distAway));
                }
            }
        }

        cachedSpecial = special;

        return special;
    }
    
    public float ModifiedMoveNoise()
    {
        return 3;
    }
	
	public void recalculateMoveDistance()
	{
        // Same formula LoadGear applies, so maxPathDistance follows current speed and carried
        // weight.
        this.maxPathDistance = Statistics.validMovementDistance(ModifiedSpeed(), Statistics.weightSpeedReducer(TotalWeight));
    }

    /// <summary>
    /// Counters rather than flags so that overlapping effects stack: two inflictions need two
    /// recoveries before isBlind, cannotMove or doingFriendlyFire turns false.
    /// </summary>
    protected int blindness = 0;
    protected int inabilityToMove = 0;
    protected int friendlyFireness = 0;
	
	public void inflictBlindness()
	{
		blindness += 1;
	}
	
	public void recoverBlindness()
	{
		blindness -= 1;
	}
	
	public bool isBlind()
	{
		return blindness > 0;
	}
	
	public void inflictImmobility()
	{
		inabilityToMove += 1;
	}
	
	public void recoverFromImmobility()
	{
		inabilityToMove -= 1;
	}
    /// <summary>
    /// Also true in a suppressed cell, but only when the suppression passes through cover.
    /// </summary>
    public bool cannotMove()
	{
        if (this.inabilityToMove > 0)
            return true;
        else
            return this.MyGridCell.isSuppressed ? MyGridCell.isSuppressedThroughCover() : false;
	}
	
	public void inflictFriendlyFire()
	{
		friendlyFireness += 1;
	}
	
	public void recoverFromFriendlyFire()
	{
		friendlyFireness -=1;
	}
	
	public bool doingFriendlyFire()
	{
        return friendlyFireness > 0;
	}
	
	/// <summary>
	/// While set, shootGun gives each target one first-shot treatment; firstShotted lists those
	/// already given it.
	/// </summary>
	public bool isFirstShot;
	private List<Character> firstShotted = new List<Character>();
	/// <summary>
	/// Starts with a new empty list, so targets from an earlier first shot no longer count.
	/// </summary>
	public void startFirstShot()
	{
		isFirstShot = true;
		firstShotted = new List<Character>();
	}
	
	public void endFirstShot()
	{
		isFirstShot = false;
		firstShotted.Clear();
	}
	
	public bool hasFirstShotted(Character guy)
	{
		return firstShotted.Contains(guy);
	}
	
	public bool hasntFirstShotted(Character guy)
	{
		return !hasFirstShotted(guy);
	}
	
	public void firstShotAt(Character guy)
	{
		firstShotted.Add(guy);
	}

    /// <summary>
    /// strafeAngle shifts the band edges in FindBestMoveAngle; targetAngle 666 marks "not set yet",
    /// so the first call takes its band without smoothing.
    /// </summary>
    float strafeAngle = 30f;
    float targetAngle = 666f;

    /// <summary>
    /// Maps the view-minus-move angle to a leg direction: with strafe 30, at least 300 or up to 75
    /// gives 0, up to 120 gives 90, up to 255 gives 180, and the rest (255 to 300) gives -90. The
    /// result is smoothed toward that band by LerpAngle at 4 times deltaTime and passed through
    /// WrapValue(0, 360); targetAngle carries over between calls.
    /// </summary>
    public float FindBestMoveAngle(float angle)
    {
        float newAngle = 0f;
        angle = Mathf.Abs(angle);

        if (angle >= 270f + strafeAngle ||
            angle <= 45f + strafeAngle)
        {
            newAngle = 0f;
        }
        else
        {
            if (angle >= 45f + strafeAngle &&
                angle <= 90f + strafeAngle)
            {
                newAngle = 90f;
            }
            else if (
                angle >= 90f + strafeAngle &&
                angle <= 225f + strafeAngle)
            {
                newAngle = 180f;
            }
            else
            {
                newAngle = -90f;
            }
        }

        if (targetAngle == 666f)
        {
            targetAngle = newAngle;
        }
        else
        {
            targetAngle = Mathf.LerpAngle(targetAngle, newAngle, Time.deltaTime * 4f);
        }

        targetAngle = targetAngle.WrapValue(0, 360);
        return targetAngle;
    }	
	
    /// <summary>
    /// Per-frame visual update: compares the horizontal position with that of the previous call,
    /// then sets body yaw and the animator's move parameters.
    /// </summary>
    public void handleLegAnimation()
    {
        // Get 2D positions
        Vector2 oldPos = new Vector2(this.lastPosition.x, this.lastPosition.z);
        Vector2 currPos = new Vector2(this.transform.position.x, this.transform.position.z);

        this.lastPosition = this.transform.position;

        float moveDir = this.directionOfMove.WrapValue(0, 360);
        float direcView = this.directionOfView.WrapValue(0, 360);


        // Example: looking at 90 while walking at 0 gives 90, which falls in the 90 band, so the
        // body faces 90 and the legs strafe.
        float directionOfLookVersusWalk = (direcView - moveDir);

        if (directionOfLookVersusWalk < 0)
            directionOfLookVersusWalk = 360 + directionOfLookVersusWalk;

        float newAngle = this.FindBestMoveAngle(directionOfLookVersusWalk);

        if (this.isMoving)
        {
            // Angles above 270 are folded for the animator: 300 becomes 60.
            float moveDirForClipping = newAngle.WrapValue(0, 360);

            if (moveDirForClipping > 270)
                moveDirForClipping = 360 - moveDirForClipping;
            
            this.mecanimAnimator.SetFloat("moveDir", moveDirForClipping, .1f, Time.deltaTime);
            
            this.transform.eulerAngles = new Vector3(0, newAngle + moveDir, 0);

            if (newAngle < 0)
                newAngle += 360;
            // The gap between chosen and real angle drives the direction blend; a gap over 90
            // mirrors the chosen angle first, and one over 180 is wrapped negative.
            float difference = newAngle - directionOfLookVersusWalk;
            if (Mathf.Abs(difference) > 90)
            {
                newAngle = 360 - newAngle;
                difference = newAngle - directionOfLookVersusWalk;
            }
            

            if (difference > 180)
                difference -= 360;

            this.mecanimAnimator.SetFloat("direction", difference, .0005f, Time.deltaTime);
        }
        else
        {
            // Standing still, the body faces the view direction, except during the breaching
            // cutscene.
            if (GameManager.m.state != GameManager.GameState.BreachingCutscene)
            {
                this.transform.eulerAngles = new Vector3(0, this.directionOfView, 0);
            }
            this.mecanimAnimator.SetFloat("direction", 0.0f, .5f, Time.deltaTime);
        }

        if (this.isPlayer())
            this.mecanimAnimator.SetBool("isSprinting", this.isSprinting);

        this.mecanimAnimator.SetBool("isMoving", this.isMoving);


        // Calculate angle from -180 to 180
        float angle = Vector2.Angle(currPos - oldPos, Vector2.up);
        if (oldPos.x > currPos.x)
            angle = angle - 180;

        // Get the bodys current Y rotation 
        float myRotation = this.transform.eulerAngles.y;
        if (myRotation > 180)
            myRotation = myRotation - 360;

        // Calculate the difference angle and bring it from 180 to -180
        angle = angle - myRotation;
        for (; angle < -180; angle += 360) { }
        for (; angle > 180; angle -= 360) { }

        bool movingOrRunningInPlace = false;

        // Any movement since the previous call counts as moving; enemies use animator layer 3 only
        // while still and not leaning.
        float lengthOfMostRecentMove = Mathf.Clamp01((currPos - oldPos).magnitude);

        if (lengthOfMostRecentMove > 0)
            movingOrRunningInPlace = true;

        if (this.isEnemy())
            layer3On = !movingOrRunningInPlace && !this.isLeaning;
    }
    
    

    /*
     * Classes used in recordings/simulations.
     */

    public class DeathAction
    {
        /// <summary>
        /// Built in defeat and carried by the death event so playback can replay the same
        /// animation; deathAnim feeds the animator's overrideMode.
        /// </summary>
        public damageType damType;
        public Character shooter;
        public Character victim;
        public Vector3 grenadePos;
        public Bomb bomb;
        public int deathAnim;

        

        public DeathAction(damageType _damType, Character _shooter, Character _victim, Vector3 _grenadePos, int _deathAnim)
        {
            this.damType = _damType;
            this.shooter = _shooter;
            this.victim = _victim;
            this.grenadePos = _grenadePos;
            this.deathAnim = _deathAnim;
        }

        /// <summary>
        /// Bomb deaths leave victim null and deathAnim 0.
        /// </summary>
        public DeathAction(damageType _damType, Character defuser, Bomb _bomb)
        {
            this.damType = _damType;
            this.shooter = defuser;
            this.bomb = _bomb;
        }
    }
    
    /// <summary>
    /// Snapshot of the animation flags, read and written as a whole through MyAnimState.
    /// </summary>
    public struct CharAnimState
    {
        public bool _isMoving, _isSprinting, _isHalfSpeed,
        _isShooting, _isCrouching, _isLeaning, 
        _isLeaningLeft, _isCrouchLeaning, _isSuppressedAnim,
        _isFiddling, _isDefusing;
    }
    public CharAnimState MyAnimState
    {
        get 
        {
            CharAnimState toRet = new CharAnimState();
            toRet._isMoving = this.isMoving;
            toRet._isSprinting = this.isSprinting;
            toRet._isHalfSpeed = this.isHalfSpeed;
            toRet._isShooting = this.isShooting;
            toRet._isCrouching = this.isCrouching;
            toRet._isLeaning = this.isLeaning;
            toRet._isLeaningLeft = this.isLeaningLeft;
            toRet._isCrouchLeaning = this.isCrouchLeaning;
            // The getter takes suppression from the current cell while the setter writes
            // isSuppressedAnim, so a round trip turns cell state into the animation flag.
            toRet._isSuppressedAnim = this.MyGridCell.isSuppressed;
            toRet._isFiddling = this.isFiddling;
            toRet._isDefusing = this.isDefusing;

            return toRet;
        }

        set
        {
            this.isMoving = value._isMoving;
            this.isSprinting = value._isSprinting;
            this.isHalfSpeed = value._isHalfSpeed;
            this.isShooting = value._isShooting;
            this.isCrouching = value._isCrouching;
            this.isLeaning = value._isLeaning;
            this.isLeaningLeft = value._isLeaningLeft;
            this.isCrouchLeaning = value._isCrouchLeaning;
            this.isSuppressedAnim = value._isSuppressedAnim;
            this.isFiddling = value._isFiddling;
            this.isDefusing = value._isDefusing;
        }
    }

    /// <summary>
    /// Tracks if the character has noticed changes in the doors, for ai control.
    /// </summary>
    public bool observedDoorChange = false;

    /// <summary>
    /// Index into each player's enemyAssists and enemyKills arrays, used by takeDamage and defeat.
    /// </summary>
    [System.NonSerialized]
    public int recordingId = 0;

    /// <summary>
    /// Returns the item that is currently selected.
    /// </summary>
    public EquipmentPiece SelectedItem
    {
        get 
        {

            // Slots 0 and 1 both mean itemOne and any other value means itemTwo; the setter keeps
            // the replaced item in the matching backup slot.
            return (this.currItemSlot == 1 || this.currItemSlot == 0) ? this.itemOne : this.itemTwo;
        }

        set 
        {
            if (this.currItemSlot == 1 || this.currItemSlot == 0)
            {
                this.backupOne = this.itemOne;
                this.itemOne = value;
            }
            else
            {
                this.backupTwo = this.itemTwo;
                this.itemTwo = value;

            }
        }
    }

    /// <summary>
    /// Returns the total weight of the equipment carried by this character.
    /// </summary>
    public int TotalWeight
    {
        get 
        {
            // Sums gun, vest, helmet and helmet attachments, skipping null pieces, and rounds to
            // an int; myGun is read without a check, so a gun has to be loaded first.
            float totalWeight = 0;

            totalWeight += this.myGun.ModifiedWeight;
            if (this.myVest != null)
                totalWeight += this.myVest.weight;
            if (this.myHelmet != null)
                totalWeight += this.myHelmet.weight;

            if (this.helmetAttachments != null)
            {
                foreach (HelmetAttachment attachment in this.helmetAttachments)
                {
                    if (attachment != null)
                        totalWeight += attachment.weight;
                }
            }

            return Mathf.RoundToInt(totalWeight);
        }
    }

    //cached stats
    private int cachedAccuracy;
    private int cachedAccuracyFrame;
    private int cachedSpeed;
    private int cachedSpeedFrame;
    private int cachedSpecial;
    private int cachedSpecialFrame;
    private int cachedEvasion;
    private int cachedEvasionFrame;
    private int cachedReaction;
    private int cachedReactionFrame;

    
}
