using UnityEngine;
using System.Collections.Generic;

// This is mostly inheriting character. The player gets special piloting
// from the PlayerControlScript
public class PlayerCharacter : Character{
	/// <summary>
	/// Values 8 and 9 match the overrideMode integers read in LateUpdate. Both are at least 5, so
	/// IK is turned off, and both are in the GunSling list.
	/// </summary>
	public enum overridingMode {throwingGrenade = 8, quickThrowGrenade = 9}
	
	public Renderer skinRenderer;
	public Material whiteGuyMaterial, blackGuyMaterial;
	
	public Transform patchParent;
	public GameObject myPatch;
	[System.NonSerialized]
	public bool[] enemyAssists;
	[System.NonSerialized]
	public bool[] enemyKills;
	[System.NonSerialized]
	public int specialActionsPerformed;
	
	public bool breachCharge = false;
	public bool dontLoadGun = false;
	
	public MoveIndividual rememberedMoveIndividual;
	public MoveIndividual rememberedMoveMoraleBoost;
	public MoveHalfSpeed rememberedHalfSpeed;
	public UseGrenade rememberedUseGrenade;
	public CatchTactic rememberedCatch;
	public UseItem rememberedUseItem;
	public UseStabilize rememberedUseStabilize;
	public ThrowAndGo rememberedThrowAndGo;
	public Sprint rememberedSprint;
	public WedgeDoor rememberedWedgeDoor;
	public GhostMove rememberedGhostMove;
	public DrawFire rememberedDrawFire;
	public TutorialPath rememberedTutorialPath;
	public SurpriseTactic rememberedSurprise;
	public FirstShot rememberedFirstShot;
	
	public Transform forwardThing;
	public Transform lookThing;
	private ParticleSystem ghostParticle;
	
	public bool isFinalTacticAvailable;
	public int firstTacticCooldown;
	private static int animCheckoutRifleState = Animator.StringToHash("Base Layer.MenuCheckoutRifle");
	private static int animCheckoutShotgunState = Animator.StringToHash("Base Layer.MenuCheckoutShotgun");
	private static int animCheckoutGearState = Animator.StringToHash("Base Layer.MenuCheckoutGear");
	
	private bool tweeningBackForward = false;
	private float tweenMoveRotation;
	private float initialMoveRotation;
	private float initialMoveTime;
	
	/// <summary>
	/// Clears every remembered tactic. Any new remembered* field must also be nulled here, or it
	/// survives the reset.
	/// </summary>
	public void forgetTacticsRemembered(){
		rememberedCatch = null;
		rememberedMoveIndividual = null;
		rememberedHalfSpeed = null;
		rememberedUseGrenade = null;
		rememberedUseItem = null;
		rememberedUseStabilize = null;
		rememberedThrowAndGo = null;
		rememberedSprint = null;
		rememberedMoveMoraleBoost = null;
		rememberedWedgeDoor = null;
		rememberedGhostMove = null;
		rememberedDrawFire = null;
		rememberedTutorialPath = null;
		rememberedSurprise = null;
		rememberedFirstShot = null;
	}
	
	public void Init(){
		Init(false);
	}
	
	/// <summary>
	/// The Animator is fetched in Awake so that Start, Init and LateUpdate can all use
	/// mecanimAnimator.
	/// </summary>
	void Awake(){
		mecanimAnimator = GetComponent<Animator>();
	}
	
	// Use this for initialization
	void Start () {
		// The final tactic unlocks at level 30 or higher. This is read once in Start, so a level
		// gained later does not change it here.
		if (myInfo.level >= 30) {
			isFinalTacticAvailable = true;
		} else {
			isFinalTacticAvailable = false;
		}
		
		internalCameraLocPos = internalCameraPivot.localPosition;
		
		// Load a default gun if needed
		if (!myGun && !dontLoadGun) {
			// We can't just use GetComponent because there are
			// a bunch of ways we could have loaded the gun
			myGun = Instantiate(Resources.Load("Equipment/Guns/"+defaultGun,typeof(Gun)), Vector3.zero, Quaternion.identity) as Gun;
			myGun.Initialize(this,gunHandle);
		}
		
		if (myGun != null && myGun.myType == Gun.gunType.shotgun) {
			mecanimAnimator.SetFloat("HoldingShotgun", 1f);
		}

		// Layers 2 and 3 stay at full weight. Layer 1 is switched each frame in LateUpdate from
		// isMoving.
		mecanimAnimator.SetLayerWeight(2, 1f);
		mecanimAnimator.SetLayerWeight(3, 1f);

		lastPosition = transform.position;
		
		if (ikLimb) {
			// Unparenting means the IK limb no longer follows the character's transform.
			ikLimb.transform.parent = null;
			ikLimb.IsEnabled = true;
		}
		
		if ( breachCharge ) {
			// overrideMode 7 is one of the values that slings the gun in LateUpdate.
			mecanimAnimator.SetInteger("overrideMode", 7);
		}
		
		// The ghost particle is created hidden, 1 unit above the character's origin.
		ghostParticle = (Instantiate(Resources.Load("GHOSTPARTICLE",typeof(ParticleSystem)),Vector3.zero,Quaternion.identity) as ParticleSystem);
		ghostParticle.transform.parent = this.transform;
		ghostParticle.transform.localRotation = Quaternion.identity;
		ghostParticle.transform.localPosition = new Vector3(0f,1f,0f);
		ghostParticle.gameObject.SetActive(false);
		
		// Any earlier patch is removed first. A patchID other than 0 or 1 leaves no patch
		// attached.
		if ( myPatch != null ) {
			Destroy(myPatch);
		}
		
		if ( myInfo.patchID == 0 ) {
			GameObject temp = (Instantiate(Resources.Load("Prefab_CharityPatch_OperationWard57",typeof(GameObject)),Vector3.zero,Quaternion.identity) as GameObject);
			temp.transform.parent = patchParent;
			temp.transform.localPosition = Vector3.zero;
			temp.transform.localEulerAngles = Vector3.zero;
			temp.transform.localScale = Vector3.one;
			myPatch = temp;
		} else if ( myInfo.patchID == 1 ) {
			GameObject temp = (Instantiate(Resources.Load("Prefab_CharityPatch_YellowRibbonFund",typeof(GameObject)),Vector3.zero,Quaternion.identity) as GameObject);
			temp.transform.parent = patchParent;
			temp.transform.localPosition = Vector3.zero;
			temp.transform.localEulerAngles = Vector3.zero;
			temp.transform.localScale = Vector3.one;
			myPatch = temp;
		}
		
	}
	
	/// <summary>
	/// Order matters here. maxHealth must be final before health and visualHealth copy it.
	/// maxVisionDistance follows gun range only when a default loadout is built.
	/// </summary>
	public void Init(bool instaDie){
		statusEffects = new List<StatusEffect>();

		if ( myLoadout == null ) {
			myLoadout = new Loadout(true);
			myGun = Instantiate(Resources.Load("Equipment/Guns/"+myLoadout.gunId,typeof(Gun)), Vector3.zero, Quaternion.identity) as Gun;
			myGun.Initialize(this,gunHandle);
			// This will populate the gun with the attachments
			// in the loadout
			myGun.EquipPresetLoadout(myLoadout);
			maxVisionDistance = myGun.range;
		}
		
		maxHealth = Statistics.HealthByRating(myInfo.health.rating);
		if ( myVest != null ) {
			maxHealth += myVest.health;
		}
		if ( myHelmet != null ) {
			maxHealth += myHelmet.health;	
		}

		if ( myInfo.patchID == 2 ) {
			// A 5% bonus applied after vest and helmet, then rounded. For example, 100 base plus a
			// 20 vest gives 120, which becomes 126.
			maxHealth = Mathf.RoundToInt(maxHealth * 1.05f);
		}
		
		visualHealth = health = maxHealth;
		angleOfView = SaveGame.outerViewCone;
		rigidVisionConeAngle = SaveGame.innerViewCone;
		maxPathDistance = Statistics.validMovementDistance(ModifiedSpeed(),Statistics.weightSpeedReducer(TotalWeight));
		ScDebug.Log(name+"'s max path distance: "+maxPathDistance);
		myAlignment = alignment.player;
		stopLeaning();
		lastPosition = transform.position;
		initialized = true;
		bloodPosition = new GameObject(name + " blood position").transform;
		bloodPosition.parent = this.transform;
		
		// The +10 degrees is added after angleOfView is loaded from SaveGame, so it is not
		// overwritten.
		if ( myInfo.isIntelligence() && myInfo.level >= 15 ) {
			angleOfView += 10;
		}
		
		virtuaMan = new GameObject("virtua "+name).transform;

		// We want to use the proper white or black guy material
		Material playerMat = IsWhiteGuy() ? whiteGuyMaterial : blackGuyMaterial;
		// Renderer.materials returns a copy, so the edited array must be assigned back for the
		// change to take effect.
		Material[] playerMats = skinRenderer.materials;
		for (int i = 0; i < playerMats.Length; i++) {
			playerMats[i] = playerMat;
		}
		skinRenderer.materials = playerMats;
	}
	
	// Update is called once per frame
	void Update () {
		// This runs only once timeDiedVisual has moved away from -1.
		if ( timeDiedVisual != -1f ) {
			AvoidDeathClipping();	
		}
	}
	
	void LateUpdate () {
		// The rest of LateUpdate dereferences GameManager.m, so without it only the menu pose
		// runs.
		if ( GameManager.m == false ) {
			// Means were in the menu screen
			if ( ikLimb.initialized ) {
				AnimatorStateInfo stateInfo = mecanimAnimator.GetCurrentAnimatorStateInfo(0);
				bool checkoutRifleMenu = (stateInfo.nameHash == animCheckoutRifleState);
				bool checkoutShotgunMenu = (stateInfo.nameHash == animCheckoutShotgunState);
				bool checkoutGearMenu = (stateInfo.nameHash == animCheckoutGearState);
			
				if ( !checkoutGearMenu ) {
					transform.localEulerAngles = new Vector3(0,168,0);
					// A MoveTowards step of 10 reaches the target in a frame for any nearer point,
					// so this acts as a snap.
					ikLimb.elbowTarget.localPosition = Vector3.MoveTowards(ikLimb.elbowTarget.localPosition,ikLimbSetup.shotgunStandingPos,10);
					ikLimb.Tick();
				}
			}
			return;
		}
		
		// Animation stops once the character is dead with visualHealth at 0, and during
		// precalculation.
		if ( (isDead() && visualHealth == 0) || GameManager.m.state == GameManager.GameState.PreCalculating ) {
			return;
		}

		mecanimAnimator.SetInteger("wasShot",0);
		// Only the shotgun block below clears playShotgun and playShotgunPump. Here they are just
		// mirrored into the animator.
		if ( playShotgun ) {
			mecanimAnimator.SetBool("shootShotgun",true);
		} else {
			mecanimAnimator.SetBool("shootShotgun", false);
		}
		
		if ( playShotgunPump ) {
			mecanimAnimator.SetBool("shootShotgunPump",true);
		} else {
			mecanimAnimator.SetBool("shootShotgunPump",false);	
		}

		UpdateGunPosition();
		
		handleLegAnimation();
		
		if ( isMoving ) {
			mecanimAnimator.SetLayerWeight(1,1);
		} else {
			mecanimAnimator.SetLayerWeight(1,0);
		}
		
		// crouchMode priority: defusing, then fiddling (6), suppressed cell (1), crouch lean (4
		// left, 5 right), lean (2 left, 3 right), otherwise 0. Only mode 0 updates the crouch
		// blend and the shooting animation.
		if ( isDefusing ) {
			mecanimAnimator.SetBool("DefusingBomb",true);
		} else {
			mecanimAnimator.SetBool("DefusingBomb",false);
			if ( isFiddling ) {
				mecanimAnimator.SetInteger("crouchMode",6);
			} else if ( MyGridCell.isSuppressed ) {
				mecanimAnimator.SetInteger("crouchMode",1);
			} else if ( isCrouchLeaning ) {
				if ( isLeaningLeft ) {
					mecanimAnimator.SetInteger("crouchMode",4);
				} else {
					mecanimAnimator.SetInteger("crouchMode",5);
				}
			} else if ( isLeaning ) {
				if ( isLeaningLeft ) {
					mecanimAnimator.SetInteger("crouchMode",2);
				} else {
					mecanimAnimator.SetInteger("crouchMode",3);
				}
			} else {
				mecanimAnimator.SetInteger("crouchMode",0);
				mecanimAnimator.SetFloat("crouching",isCrouching?1f:0f,0.1f,Time.deltaTime);
				HandleShootingAnimation();
			}
		}

		// Shotgun triggers are consumed, so each shot or pump plays once. isShooting is forced off
		// so the assault firing state does not play.
		if ( myGun.myType == Gun.gunType.shotgun ) {
			mecanimAnimator.SetBool("isShooting", false );
			if ( playShotgun ) {
				mecanimAnimator.SetBool("shootShotgun",true);
				playShotgun = false;
			} else {
				mecanimAnimator.SetBool("shootShotgun", false);
			}
			
			if ( playShotgunPump ) {
				mecanimAnimator.SetBool("shootShotgunPump",true);
				playShotgunPump = false;
			} else {
				mecanimAnimator.SetBool("shootShotgunPump",false);	
			}
		}

		//Turn on IK for the left hand, since we dont always need it
		bool ikOn = true;
	
		// These read back values set above in this frame. The first matching branch wins, so
		// override beats breach and breach beats lean.
		int breachingNow = mecanimAnimator.GetInteger("breachMan");
		int crouchingNow = mecanimAnimator.GetInteger("crouchMode");
		int overrideNow = mecanimAnimator.GetInteger("overrideMode");

		if ( overrideNow >= 5 ) {
			// covering move, loading animation,
			// checking magazine stuff
			ikOn = false;
		} else if ( breachingNow == 1 ) {
			// Choose the left gun holding stance
			ikLimb.elbowTarget.localPosition = Vector3.MoveTowards(ikLimb.elbowTarget.localPosition,ikLimbSetup.breachOnePos,0.5f);
		} else if ( breachingNow == 2 ) {
			// Choose the right gun holding stance
			ikLimb.elbowTarget.localPosition = Vector3.MoveTowards(ikLimb.elbowTarget.localPosition,ikLimbSetup.breachTwoPos,0.5f);
		} else if ( breachingNow == 3 ) {
			// Turn off ik because were doing a pushing door animation
			// which requires ik
			ikOn = false;
		} else if ( breachingNow == 4 ) {
			// Choose the left gun holding stance
			ikLimb.elbowTarget.localPosition = Vector3.MoveTowards(ikLimb.elbowTarget.localPosition,ikLimbSetup.breachFourPos,0.5f);
		} else if ( crouchingNow == 2 ) {
			// Leaning left
			ikLimb.elbowTarget.localPosition = Vector3.MoveTowards(ikLimb.elbowTarget.localPosition,ikLimbSetup.leanLeftPos,0.5f);
		} else if ( crouchingNow == 3 ) {
			// Leaning right
			ikLimb.elbowTarget.localPosition = Vector3.MoveTowards(ikLimb.elbowTarget.localPosition,ikLimbSetup.leanRightPos,0.5f);
		} else if ( isShooting && isCrouching ) {
			// Get the arms up
			ikLimb.elbowTarget.localPosition = Vector3.MoveTowards(ikLimb.elbowTarget.localPosition,ikLimbSetup.crouchFireOverCoverPos,0.5f);
		} else if ( !isShooting && isCrouching ) {
			// Get the arms up
			ikLimb.elbowTarget.localPosition = Vector3.MoveTowards(ikLimb.elbowTarget.localPosition,ikLimbSetup.crouchingPos,0.5f);
		} else if ( !isCrouching && !isMoving ) {
			// Standing turned to forward
			ikLimb.elbowTarget.localPosition = Vector3.MoveTowards(ikLimb.elbowTarget.localPosition,ikLimbSetup.standingPos,0.5f);
		} else if ( isMoving ) {
			// IK isn't turned on, preferred over where
			// the arms were when idle because of
			// animation blending stuff
			ikLimb.elbowTarget.position = elbowNeck.position;
		} else {
			// Not sure the current stance
			ikOn = false;
		}

		if ( isDefusing ) {
			// defuse animation will look bad with ik
			ikOn = false;
		}
		
		// Moved this around since I want it to override
		// all the ik points except for defusing
		GunSling(crouchingNow == 6 ||
				overrideNow == 5 ||
				overrideNow == 6 ||
				overrideNow == 8 ||
				overrideNow == 9 ||
				overrideNow == 7 ||
				isDefusing );
		
		
		if ( ikOn ) {
			ikLimb.Tick();
		}
	}

	/// <summary>
	/// Materials are saved and restored by renderer index, so myRenderers must keep the same order
	/// and length between enable and disable.
	/// </summary>
	public override void toggleGhostMode(bool enable){
		if (allMaterials == null) {
			allMaterials = new List<Material[]>();
		}
		
		if (enable) {
			allMaterials.Clear();
			for (int i = 0; i < myRenderers.Length; i++) {
				allMaterials.Add(myRenderers[i].sharedMaterials);
			}
			foreach (Renderer r in myRenderers) {
				r.sharedMaterials = GameManager.m.ghostMats;
			}
		} else {
			for (int i = 0; i < myRenderers.Length; i++) {
				myRenderers[i].sharedMaterials = allMaterials [i];
			}
			allMaterials.Clear();
		}
	}

	/// <summary>
	/// Only assault guns drive isShooting. Shotguns use their own triggers in LateUpdate.
	/// </summary>
	void HandleShootingAnimation(){
		if ( myGun.myType == Gun.gunType.assault ) {
			mecanimAnimator.SetBool("isShooting",isShooting);
		}
	}

	/// <summary>
	/// The id is always stored. "none" or an empty id stores it without spawning an item.
	/// </summary>
	public void AssignInvSlot0(string itemId){
		if ( myLoadout != null ) {
			myLoadout.invSlot0 = itemId;
			if ( myLoadout.invSlot0 != "none" && myLoadout.invSlot0 != string.Empty  ) {
				itemOne = Instantiate(Resources.Load("Equipment/Consumables/" + myLoadout.invSlot0, typeof(EquipmentPiece)), Vector3.one * Random.Range(29429, 48503), Quaternion.identity) as EquipmentPiece;
			}
		}
	}
	
	public void AssignInvSlot1(string itemId){
		if ( myLoadout != null ) {
			myLoadout.invSlot1 = itemId;
			if ( myLoadout.invSlot1 != "none" && myLoadout.invSlot1 != string.Empty ) {
				itemTwo = Instantiate(Resources.Load("Equipment/Consumables/" + myLoadout.invSlot1, typeof(EquipmentPiece)), Vector3.one * Random.Range(29429, 48503), Quaternion.identity) as EquipmentPiece;
			}
		}
	}
	
	/// <summary>
	/// Passing true disables the CharacterController, and passing false enables it.
	/// </summary>
	public void ToggleClickableColliders(bool enable) {
		GetComponent<CharacterController>().enabled = !enable; //Disable the character controller for easier mouse clicking
	}

	public override void onNewCell(GridCell cell){
		// Remove runs before gridX and gridZ change and Add runs after, so the character moves
		// from the old cell's occupants to the new one's.
		base.onNewCell(cell);
		if (cell != MyGridCell){
			MyGridCell.occupants.Remove(this);
			gridX = cell.xCoordinate;
			gridZ = cell.zCoordinate;
			MyGridCell.occupants.Add(this);
			ScDebug.Log(name+" "+Time.frameCount+" "+MyGridCell);
		}
		// This runs even when the cell is unchanged.
		checkIfSeen();
	}
	
	/// <summary>
	/// Ghosts are never seen. The loop does not stop at the first sighting, so every living enemy
	/// runs its own check.
	/// </summary>
	public bool checkIfSeen(){
		if (isGhost){
			return false;
		}
		bool wasSeen = false;
		foreach (EnemyCharacter e in GameManager.m.enemyCharacters) {
			if (!e.isDead ()){
				if(e.checkIfSeeTargetPerson (this) == true){
					wasSeen = true;
				}
			}
		}
		return wasSeen;
	}
	
	public bool checkIfHeard(int intensity){
		return GameManager.m.propogateSound (MyGridCell, intensity);
	}

	/// <summary>
	/// Cells are recalculated after a door change, a cell change, or a turn of more than 1 degree.
	/// For example, 90 to 90.8 keeps the old cells, while 90 to 91.5 recalculates.
	/// </summary>
	public override void recalculateVisibleCells(){
		if (observedDoorChange == true) {
			observedDoorChange = false;
			visCellCalc();
			cellLastRecalculatedAt = MyGridCell;
			lastDirectionOfView = directionOfView;
		}else if (cellLastRecalculatedAt != MyGridCell) {
			visCellCalc();
			
			cellLastRecalculatedAt = MyGridCell;
			lastDirectionOfView = directionOfView;
		} else {
			float diff = Mathf.Abs(lastDirectionOfView-directionOfView);
			if (diff > 1f){
				visCellCalc();
				lastDirectionOfView = directionOfView;
			}
		}
	}
	
	private void visCellCalc(){
		visibleCells = FieldOfViewHelper.visibleCells(this);
		// While turning toward desiredDirectionOfView without leaning, cells from the target
		// direction are added as well, without duplicates.
		if (!isLeaning && directionOfView != desiredDirectionOfView) {
			List<GridCell> extraCells = FieldOfViewHelper.cellsShouldSee(this);
			foreach (GridCell c in extraCells){
				if (!visibleCells.Contains(c)){
					visibleCells.Add (c);
				}
			}
		}
	}

	/// <summary>
	/// Also true when rotation toward the target's cell has finished.
	/// </summary>
	public override bool checkIfCanShootAtPerson(Character target){
		if (target.isDead()){
			return false;
		}
		if (canSeeTargetCell(target.MyGridCell)){
			return true;
		} else if(target.isLeaning && canSeeTargetCell(target.cellLeaningInto)){
			return true;
		} else if (!rotatingToFaceGuy && cellRotatingToFace == target.MyGridCell) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns true only when a target is set. It may start a rotation toward an enemy instead.
	/// </summary>
	public override bool findSomeoneToShoot(){
		// A lean into a suppressed cell ends before the working cell is chosen.
		if (cellLeaningInto != null && cellLeaningInto.isSuppressed){
			stopLeaning();
		}
		GridCell workingFromCell = MyGridCell;
		if (isLeaning && cellLeaningInto != null) {
			workingFromCell = cellLeaningInto;
		}
		
		// Init a bunch of vars
		numOpponentsCanSee = 0;
		List<Character> possibleTargets = new List<Character>();
		List<Character> firingAtMeWar = new List<Character>();
		
		recalculateVisibleCells();
		bool canShootCloseUpshot = false;
		Character closeUpShotTarget = null;
		// Check to see which enemies can be seen and put in possibleTargets
		Character bestTarget = null;
		float bestTargetHitChance = -1;
		// Calculate how many opponents are visible
		foreach (Character e in GameManager.m.enemyCharacters){
			float dist = GridCell.LinearDistanceBetweenCells (e.MyGridCell, MyGridCell);
			if (!e.isDead()){
				if (checkIfCanShootAtPerson(e)){
					numOpponentsCanSee++;
					possibleTargets.Add(e);
				} else if (dist < 1.5f){
					// Force him into getting shot
					// without having to calculate
					// his chance to hit since we're
					// shooting at them, prolly for
					// pivoting
					numOpponentsCanSee++;
					closeUpShotTarget = e;
					canShootCloseUpshot = true;
				} else if (couldSeeTargetCellByTurning(e.MyGridCell)){
					// Intelligence characters may target enemies they must turn to see, within
					// IntelDistance. Otherwise such enemies count only if shooting, and only as
					// something to turn toward.
					if (myInfo.isIntelligence() && dist < Statistics.IntelDistance(ModifiedSpecial())) {
						numOpponentsCanSee++;
						possibleTargets.Add(e);
					} else if (e.isShooting) {
						numOpponentsCanSee++;
						firingAtMeWar.Add(e);
					}
				}
			}
		}
		
		// Teammates are added as targets but never counted in numOpponentsCanSee. A close teammate
		// also overrides a close enemy as the close-up target.
		if ( doingFriendlyFire() ) {
			foreach (Character pc in GameManager.m.playerCharacters){
				if (pc == this || pc.isDead())continue;
				if (checkIfCanShootAtPerson(pc)){
					possibleTargets.Add (pc);
				} else if (GridCell.LinearDistanceBetweenCells (pc.MyGridCell, MyGridCell) < 1.5f){
					// Force him into getting shot
					// without having to calculate
					// his chance to hit since we're
					// shooting at them, prolly for
					// pivoting
					closeUpShotTarget = pc;
					canShootCloseUpshot = true;
				}
			}
		}

		// We have an opponent so close we can autoshoot at them
		if ( canShootCloseUpshot ) {
			// We don't wanna move our ease of hit settings from
			// cover
			isTargetInCover = false;
			// acquireTarget runs only when the target changes.
			if ( personShootingAt != closeUpShotTarget ) {
				acquireTarget(closeUpShotTarget);
			}

			return true;
		}
		
		// With nothing shootable, the character turns to the first enemy firing. Otherwise it
		// drops cellRotatingToFace unless already rotating.
		if (possibleTargets.Count == 0) {
			if (firingAtMeWar.Count > 0){
				Character turnToward = firingAtMeWar[0];
				startRotatingToFaceGuy(turnToward,false);
				return false;
			}
			if (!rotatingToFaceGuy){
				// Stop rotating to face a cell, we saw no enemies
				cellRotatingToFace = null;
			}
			return false;
		}
		
		// Calculate hit chances of each opponent that can be shot at
		// and shoot at the opponent with the highest chance to hit us
		foreach (Character c in possibleTargets) {
			// Because the starting value is -1, the first target is always taken, even at 0
			// chance. Ties go first to replacing an unseen best, then to an uncovered target over
			// a half-covered one, then to the nearer one.
			float currentChance = chanceToHit (c);
			if (currentChance > bestTargetHitChance) {
				bestTarget = c;
				bestTargetHitChance = currentChance;
			} else if (currentChance == bestTargetHitChance){
				// Will shoot at the target that has more cover from me
				// or else was closer by actual distance, not linear
				if (!canSeeTargetCell(bestTarget.MyGridCell)){
					bestTarget = c;
					bestTargetHitChance = currentChance;
				} else if (bestTarget.MyGridCell.hasHalfCoverFromCell(workingFromCell)){
					if (!c.MyGridCell.hasHalfCoverFromCell(workingFromCell)){
						bestTarget = c;
						bestTargetHitChance = currentChance;
					}
				} else {
					float workingCellDist1 = GridCell.LinearDistanceBetweenCells(workingFromCell,bestTarget.MyGridCell);
					float workingCellDist2 = GridCell.LinearDistanceBetweenCells(workingFromCell,c.MyGridCell);
					// At equal distance, the current best is kept only if it is already the person
					// being shot at.
					if (workingCellDist1 == workingCellDist2) {
						// Have to look at which guy im actually shooting at
						// Choose the our guy so that you don't mess with
						// other things.
						if (personShootingAt != bestTarget) {
							bestTarget = c;
						}
					} else if ( workingCellDist2 < workingCellDist1 ) {
						bestTarget = c;
					}
				}
			}
		}
		
		if (bestTarget == null){
			return false;
		}
		
		// When the best chance is zero and enemies are firing, the character turns toward them
		// instead of shooting.
		if ( bestTargetHitChance <= 0 && firingAtMeWar.Count > 0 ) {
			Character turnToward = firingAtMeWar[0];
			startRotatingToFaceGuy(turnToward,false);
			return false;
		}
		
		// We have chosen our best target, now we setup our target variables
		// We do this so that we know what we are shooting at when we get
		// to the burst firing stage of the game
		
		// BTW - I'm making the burst fire occur at a different time
		// since a bunch of things can happen in between
		if (!canSeeTargetCell(bestTarget.MyGridCell)){
			// A target reached only through a lean cell or a finished rotation counts as in cover.
			isTargetInCover = true;
		} else {
			isTargetInCover = false;
		}

		if ( bestTarget != personShootingAt ) {
			acquireTarget(bestTarget);
		}
		
		return true;
	}

	private bool IsWhiteGuy() {
		int portrait = myInfo.portrait;
		// These portrait numbers select blackGuyMaterial. All others select whiteGuyMaterial.
		if ( portrait == 2 || portrait == 7 || portrait == 8 || portrait == 9 || portrait == 10 ) {
			return false;
		}
		return true;
	}

}
