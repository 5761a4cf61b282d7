/*
 * Models a firearm that carries up to seven attachments, each kept both in a named field and in
 * the attachments array by slot: 0 muzzle, 1 trigger, 2 grip, 3 sights, 4 upper rail, 5 side rail,
 * 6 gas system. AttachPart loads or takes a part, parents it to its mount and replaces any earlier
 * part in that slot, while DetachPart removes one and refits the blank muzzle or sights if one is
 * named. The Modified* properties fold each fitted part's modifiers into the base stats.
 * chanceToHit predicts a shot from cover, sight lines, facing and distance, and the fire methods
 * build a Shot, gated by timeToNextShot.
 */
using UnityEngine;

public class Gun : EquipmentPiece {
	/// <summary>
	/// The shotgun type picks the shotgun muzzle-flash prefab in Initialize and suppresses tracers
	/// in fakeMuzzleFlash.
	/// </summary>
	public enum gunType{assault,shotgun}
	public enum shotAnim{fire,pump}
	public gunType myType;
	public shotAnim myShotAnim;
	
	[System.NonSerialized]
	public int gunIndex;
	
	//KEEP THIS SAME AS SHOT DEFINITION
	public const float baseNoise = 12f;
	
	/// <summary>
	/// Base noise factor; ModifiedNoise adds attachment modifiers to it and scales the sum by
	/// baseNoise.
	/// </summary>
	public float noise = 1f;
	
	public float range = 50f;
	
	/// <summary>
	/// Used by Initialize: applied to the hand handle for player holders, and to the gun itself for
	/// other holders.
	/// </summary>
	public Vector3 positionOnWrist, eulerAnglesOnWrist;
	public float scaleOnWrist;
	/// <summary>
	/// Prefers the muzzle slot (0) flash point over the gun's own muzzleFlashPosition; once a
	/// muzzle part is fitted its value is returned even when that value is null.
	/// </summary>
	public Transform MuzzlePosition
	{
		get
		{
			if(attachments[0] != null)
			{
				return attachments[0].muzzleFlashPos;
			}
			else if(muzzleFlashPosition != null)
			{
				return muzzleFlashPosition;
			}
			return null;
		}
	}
	public Transform leftHandGrip;

	/// <summary>
	/// Same fallback order using the grip slot (2): a fitted grip's leftHandGrip wins, else the
	/// gun's own transform.
	/// </summary>
	public Transform LeftHandGrip
	{
		get
		{
			if(attachments[2] != null)
			{
				return attachments[2].leftHandGrip;
			}
			else if(leftHandGrip != null)
			{
				return leftHandGrip;
			}
			return null;
		}
	}
	
	public Transform muzzleFlashPosition;
	public GameObject muzzleFlash;
	public ParticleSystem shellRelease;
	public ParticleSystem muzzleFlashEffect;
	public Color defaultColor;
	public string defaultSwatchIcon;
	
	public Transform sightLinePosition;
	
	
	/// <summary>
	/// Base stats; the Modified* properties add each fitted attachment's modifier to these.
	/// </summary>
	public int accuracy;
	public float timeBetweenShots;
	public float power;
	
	/// <summary>
	/// Not serialized, so it starts at 0 and the first fire call is not blocked; the fire methods
	/// set it, but nothing in this class lowers it.
	/// </summary>
	[System.NonSerialized]
	public float timeToNextShot;
	
	/// <summary>
	/// Indexed by slot number; Awake and Initialize each allocate a fresh seven-entry array.
	/// </summary>
	public GunAttachment[] attachments;
	
	public string soundName = "M4Shot";
	/// <summary>
	/// A null or empty fireSoundOverride on the muzzle part both fall back to soundName.
	/// </summary>
	public string GunSound
	{
		get
		{
			if(muzzleAttachment != null && muzzleAttachment.fireSoundOverride != null && muzzleAttachment.fireSoundOverride != string.Empty)
			{
				return muzzleAttachment.fireSoundOverride;
			}
			return soundName;
		}
	}
	public bool nakedGun;
	
	/// <summary>
	/// Binds the gun to a holder and hand transform and prepares the muzzle flash; the holder must
	/// already be set up, since its alignment is read here.
	/// </summary>
	public void Initialize(Character _holder, Transform handle)
	{
		equipmentType = EquipmentType.Gun;
		holder = _holder;
		
		transform.parent = handle;
		// Uniform scale from scaleOnWrist, e.g. 0.8 gives (0.8, 0.8, 0.8).
		transform.localScale = Vector3.one * scaleOnWrist;
		// Player holders keep the gun at the handle's origin and move the handle itself to the
		// wrist pose; other holders leave the handle alone and offset the gun inside it.
		if(holder.myAlignment == Character.alignment.player)
		{
			transform.localPosition = Vector3.zero;
			transform.localEulerAngles = Vector3.zero;
			handle.localPosition = positionOnWrist;
			handle.localEulerAngles = eulerAnglesOnWrist;
		}
		else 
		{
			transform.localPosition = positionOnWrist;
			transform.localEulerAngles = eulerAnglesOnWrist;
		}	
		
		//initialize attachments
		attachments = new GunAttachment[7];
		//initialize SpecialEffects
		if(!muzzleFlash)
		{
			// Only when no flash object is assigned: picks the shotgun or standard prefab from
			// Resources by type, instantiates it and snaps it to muzzleFlashPosition.
			if (myType == gunType.shotgun) 
			{
				muzzleFlash = Instantiate(Resources.Load("MuzzleFlash_Shotgun", typeof(GameObject))as GameObject) as GameObject; 
			}
			else
			{
				muzzleFlash = Instantiate(Resources.Load("MuzzleFlash", typeof(GameObject))as GameObject) as GameObject; 
			}
			muzzleFlash.transform.parent = muzzleFlashPosition;
			muzzleFlash.transform.localPosition = Vector3.zero;
			muzzleFlash.transform.localEulerAngles = Vector3.zero;
		}
		// Runs whether the flash was assigned or created, caching its first ParticleSystem for
		// fakeMuzzleFlash.
		muzzleFlashEffect = ((ParticleSystem)muzzleFlash.GetComponentInChildren(typeof(ParticleSystem)));
	}
	
	/// <summary>
	/// Resource ids of default parts fitted in Awake and refitted by DetachPart when a muzzle or
	/// sights part is removed; empty means none.
	/// </summary>
	public string blankSights, blankMuzzle;

	void Awake()
	{
		// Allocated before the blank parts are fitted, since AttachPart writes into this array.
		attachments = new GunAttachment[7];
		if(blankMuzzle != string.Empty)
		{
			// In the MetroUI scene the id is prefixed, so the loader reads
			// Equipment/Attachments/Art/Equipment/<id>; elsewhere it reads
			// Equipment/Attachments/<id>. The -1 color leaves the part untinted.
			AttachPart((Application.loadedLevelName == "MetroUI" ? "Art/Equipment/" :string.Empty) + blankMuzzle,-1);
		}
		if(blankSights != string.Empty)
		{
			AttachPart((Application.loadedLevelName == "MetroUI" ? "Art/Equipment/" :string.Empty) + blankSights,-1);
		}
	}
	
	void Update() 
	{ 
	}
	
	/// <summary>
	/// Base accuracy plus each non-null slot's accuracyModifier, e.g. 70 with parts at +5 and -2
	/// gives 73; a null array yields the base value.
	/// </summary>
	public int ModifiedAccuracy
	{
		get
		{
			int modifiedAccuracy = accuracy;
			if(attachments != null)
			{
				for(int i = 0; i < attachments.Length; i++)
				{
					if(attachments[i] != null)
					{
						modifiedAccuracy += attachments[i].accuracyModifier;
					}
				}
			}
			return modifiedAccuracy;
		}
	}
	/// <summary>
	/// Sums noise modifiers, then scales by baseNoise and rounds to a whole number: noise 1 with
	/// one part at -0.5 gives 0.5 × 12 = 6. The fire methods pass this scaled value to
	/// propogateSound.
	/// </summary>
	public float ModifiedNoise
	{
		get
		{
			float modifiedNoise = noise;
			if(attachments != null)
			{
				for(int i = 0; i < attachments.Length; i++)
				{
					if(attachments[i] != null)
					{
						modifiedNoise += attachments[i].noiseModifier;
					}
				}
			}
			return Mathf.RoundToInt(modifiedNoise * baseNoise);
		}
	}
	/// <summary>
	/// Same sum as ModifiedNoise without the scaling or rounding; the example above gives 0.5.
	/// </summary>
	public float ModifiedNoiseUnmultiplied
	{
		get
		{
			float modifiedNoise = noise;
			if(attachments != null)
			{
				for(int i = 0; i < attachments.Length; i++)
				{
					if(attachments[i] != null)
					{
						modifiedNoise += attachments[i].noiseModifier;
					}
				}
			}
			return modifiedNoise;
		}
	}
	public float ModifiedPower
	{
		get
		{
			float modifiedPower = power;
			if(attachments != null)
			{
				for(int i = 0; i < attachments.Length; i++)
				{
					if(attachments[i] != null)
					{
						modifiedPower += attachments[i].powerModifier;
					}
				}
			}
			return modifiedPower;
		}
	}
	/// <summary>
	/// Adds each part's inherited weight field, not a modifier, to the gun's own weight.
	/// </summary>
	public float ModifiedWeight
	{
		get
		{
			float modifiedWeight = weight;
			if(attachments != null)
			{
				for(int i = 0; i < attachments.Length; i++)
				{
					if(attachments[i] != null)
					{
						modifiedWeight += attachments[i].weight;
					}
				}
			}
			return modifiedWeight;
		}
	}
	/// <summary>
	/// Sums interval modifiers and floors the result at 0.01: 0.3 with a -0.5 part gives -0.2,
	/// raised to 0.01, so the cooldown set after a shot stays above zero.
	/// </summary>
	public float ModifiedTimeBetweenShots
	{
		get
		{
			float modifiedTime = timeBetweenShots;
			if(attachments != null)
			{
				for(int i = 0; i < attachments.Length; i++)
				{
					if(attachments[i] != null)
					{
						modifiedTime += attachments[i].timeBetweenShotsModifier;
					}
				}
			}
			if(modifiedTime < .01f)
			{
				modifiedTime = .01f;
			}
			return modifiedTime;
		}
	}
	
	//MATH
	public float chanceToHit(Character target)
	{
		// Predicts a hit without firing. The target is measured at the cell it leans into when it
		// leans and the holder reports it in cover, and the shooter at its lean cell when leaning.
		GridCell targetTile;
		if(target.isLeaning && holder.isTargetInCover)
		{
			targetTile = target.cellLeaningInto;
		}
		else
		{
			targetTile = target.MyGridCell;
		}
		GridCell myTile = holder.MyGridCell;
		
		if(holder.isLeaning)
		{
			myTile = holder.cellLeaningInto;
		}
		
		bool hasCover = false;
		bool hasVisCover = true;
		bool isAssassination = false;
		bool targetOutOfView = false;
		bool isSpecial = false;
		
		// Player weapons sergeants of level 25 or more still get a reduced chance against targets
		// they cannot see.
		if(holder.isPlayer() && holder.myInfo.isWeaponsSergeant() && holder.myInfo.level >= 25)
		{
			isSpecial = true;
		}
		
		// Sight is tested against the target's own cell, not the lean cell chosen above.
		if(holder.canSeeTargetCell(target.MyGridCell))
		{
			hasVisCover = false;
		}
		
		// A moving target never counts as having cover here.
		if(!target.isMoving)
		{
			hasCover = target.MyGridCell.hasHalfCoverFromCell(myTile);	
		}
		
		//IS target out of view?
		float viewAngle = myTile.angleToFaceCell(targetTile);
		
		// A back shot needs a seen target with no half cover, and isAngleOutOfView with a 45 limit
		// returning false for the shooter-to-target angle against the target's directionOfView.
		if(!hasVisCover && !hasCover && !LineHelper.isAngleOutOfView(viewAngle,target.directionOfView,45))
		{
			isAssassination = true;
		}
		
		// Starts from the holder's ModifiedAccuracy, adjusted by Statistics.assistingFire;
		// sergeants above level 9 gain 10 when leaning or when the holder's cell has half cover
		// from the target's cell.
		int atk = holder.ModifiedAccuracy();
		
		atk = Statistics.assistingFire(holder,atk);
		if(holder.myInfo.isWeaponsSergeant() && holder.myInfo.level > 9)
		{
			if(holder.isLeaning || holder.MyGridCell.hasHalfCoverFromCell(target.MyGridCell)) 
			{
				atk += 10;
			}
		}
		
		//Back shot bonus!
		if(isAssassination)
			atk += Statistics.backShotAccuracyBonus;

		
		// With ChanceShotMisses 0.4 and ChanceOneShotKill 0.5: an open target gives 0.6, a covered
		// one 0.5 × 0.6 = 0.3, and an unseen one 0, or 0.25 × 0.3 = 0.075 for the level-25
		// sergeant.
		float distance = GridCell.LinearDistanceBetweenCells(myTile,targetTile);
		if(hasVisCover)
		{
			if(isSpecial)
			{
				return 0.25f *Statistics.ChanceOneShotKill(distance,atk) * (1- Statistics.ChanceShotMisses(distance,atk));
			} 			
			else
			{
				return 0;
			}
		}
		if(hasCover)
		{
			return Statistics.ChanceOneShotKill(distance,atk) * (1- Statistics.ChanceShotMisses(distance,atk));
		}
		else
		{
			return (1- Statistics.ChanceShotMisses(distance,atk));
		}

	}
	
	public void fireAtTarget(Character target)
	{
		// Does nothing while the cooldown is above zero. Accuracy here skips the assistingFire and
		// back-shot steps of chanceToHit, so predicted and fired accuracy can differ.
		if(timeToNextShot <= 0)
		{
			GridCell targetTile;
			
			if(target.isLeaning && holder.isTargetInCover)
			{
				targetTile = target.cellLeaningInto;
			}
			else
			{
				targetTile = target.MyGridCell;
			}
			
			// Only player shots make noise, at the scaled ModifiedNoise, from the holder's own
			// cell even when leaning.
			if(holder.myAlignment == Character.alignment.player)
			{
				GameManager.m.propogateSound(holder.MyGridCell,ModifiedNoise);
			}
			
			int atk = holder.ModifiedAccuracy();
			if(holder.myInfo.isWeaponsSergeant() && holder.myInfo.level > 9)
			{
				if(holder.isLeaning || holder.MyGridCell.hasHalfCoverFromCell(target.MyGridCell)) 
				{
					atk += 10;
				}
			}
			GridCell myTile = holder.MyGridCell;
			if(holder.isLeaning)
			{
				myTile = holder.cellLeaningInto;
			}
			
			float distance = GridCell.LinearDistanceBetweenCells(myTile,targetTile);
			// The Shot decides the outcome in doShot; the cooldown then resets to the full
			// modified interval.
			Shot newShot = new Shot(atk,myTile,targetTile,holder,target);
			if(holder.myAlignment == Character.alignment.player)
			{
				PostActionPopup.roundsUsed++;
			}
			newShot.doShot();
			timeToNextShot = ModifiedTimeBetweenShots;
		}
	}
	
	//ANIMATION / OVERRIDE METHODS
	public void overrideFireAtTarget(Character target, int damage, bool isCrit)
	{
		// Same gating, tile choice and noise as fireAtTarget, but the outcome is supplied: the
		// Shot gets a fixed accuracy of 50 and shotHits applies the given damage and crit flag in
		// place of doShot.
		if(timeToNextShot <= 0)
		{
			GridCell targetTile;
			
			if(target.isLeaning && holder.isTargetInCover)
			{
				targetTile = target.cellLeaningInto;
			}
			else
			{
				targetTile = target.MyGridCell;
			}
			
			if(holder.myAlignment == Character.alignment.player)
			{
				GameManager.m.propogateSound(holder.MyGridCell,ModifiedNoise);
			}
			
			GridCell myTile = holder.MyGridCell;
			if(holder.isLeaning)
			{
				myTile = holder.cellLeaningInto;
			}
			
			Shot newShot = new Shot(50,myTile,targetTile,holder,target);
			if(holder.myAlignment == Character.alignment.player)
			{
				PostActionPopup.roundsUsed++;
			}
			newShot.shotHits(damage, isCrit);
			// Half the normal cooldown: an interval of 0.4 leaves 0.2 before the next shot.
			timeToNextShot = ModifiedTimeBetweenShots*.5f;
		}
	}
	
	public void fakeMuzzleFlash()
	{
		// Plays the shell and flash particles with no Shot, damage or noise.
		if(shellRelease)
		shellRelease.Play();
		if(muzzleFlashEffect)
		muzzleFlashEffect.Play();
			// Non-shotguns also take a pooled tracer, started at the flash object along the
			// holder's forward vector plus up to 0.1 of random jitter; no tracer shows if the pool
			// returns none.
			if(myType != gunType.shotgun)
			{
				TracerBullet tracer = (PoolManager.p.SpawnPooledObject("tracerBullet") as TracerBullet);
				if(tracer)
				tracer.InitializeBullet(muzzleFlash.transform.position,holder.transform.forward+Random.insideUnitSphere*.1f,2.5f);
			}
	}
	
	public float muzzleFlashDuration = .1f;

	private float timeToDeactivateMuzzleFlash;
	
	public void DetachPart(EquipmentPiece.EquipmentType attachmentType)
	{
		// Clears the named slot's field and array entry; types without a branch here, such as
		// Stock or Barrel, are ignored.
		if(attachmentType == EquipmentType.Muzzle)
		{
			if(muzzleAttachment != null)
			{
	            Destroy(muzzleAttachment.gameObject);
			}
			attachments[0] = null;
			// AttachPart overwrites muzzleAttachment with the blank, so the field is nulled only
			// when no blank is named; sights below work the same way.
			if(blankMuzzle != string.Empty)
			{
				AttachPart(blankMuzzle,-1);
			}
			else
			{
				muzzleAttachment = null;
			}
		}
		else if(attachmentType == EquipmentType.Trigger)
		{
			// The remaining slots change nothing when their field is already null.
			if(triggerAttachment != null)
			{
				Destroy(triggerAttachment.gameObject);
				triggerAttachment = null;
				attachments[1] = null;

			}
		}
		else if(attachmentType == EquipmentType.Grip)
		{
			if(gripAttachment != null)
			{
				Destroy(gripAttachment.gameObject);
				gripAttachment = null;
				attachments[2] = null;
			}
		}
		else if(attachmentType == EquipmentType.SightsOptics)
		{
			if(sightsAttachment != null)
			{
				Destroy(sightsAttachment.gameObject);
			}
			attachments[3] = null;
			if(blankSights != string.Empty)
			{
				AttachPart(blankSights,-1);
			}
			else
			{
				sightsAttachment = null;
			}

		}
		else if(attachmentType == EquipmentType.UpperRail)
		{
			if(upperRailAttachment != null)
			{
				Destroy(upperRailAttachment.gameObject);
				upperRailAttachment = null;
				attachments[4] = null;
			}
		}
		else if(attachmentType == EquipmentType.SideRail)
		{
			if(sideRailAttachment != null)
			{
				Destroy(sideRailAttachment.gameObject);

				sideRailAttachment = null;
				attachments[5] = null;

			}
		}
		else if(attachmentType == EquipmentType.GasSystem)
		{
			if(gasSystemAttachment != null)
			{
				Destroy(gasSystemAttachment.gameObject);
				gasSystemAttachment = null;

				attachments[6] = null;
			}
		}
	}

	/// <summary>
	/// Trigger and gas-system parts have no mount; AttachPart parents them straight to the gun.
	/// </summary>
	public GunAttachment triggerAttachment;
	public GunAttachment gasSystemAttachment;
	
	/// <summary>
	/// Each mount pairs with the field below it; AttachPart parents the part there and resets its
	/// local rotation and scale, and sets its position to localOffset.
	/// </summary>
	public Transform sightsParent;
	public GunAttachment sightsAttachment;

	public Transform muzzleParent;
	public GunAttachment muzzleAttachment;
	
	public Transform gripParent;
	public GunAttachment gripAttachment;
	
	public Transform upperRailParent;
	public GunAttachment upperRailAttachment;
	
	public Transform sideRailParent;
	public GunAttachment sideRailAttachment;
	
	public void AttachPart(GunAttachment attachment, int color)
	{
		// Slots a live attachment by its equipmentType, destroying any part already in that slot
		// first; the passed object itself is reparented and kept.
		if(attachment.equipmentType == EquipmentType.Muzzle)
		{
			if(muzzleAttachment)
			{
				Destroy(muzzleAttachment.gameObject);
			}

			muzzleAttachment = attachment;
			attachment.transform.parent = muzzleParent;
			attachment.transform.localEulerAngles = Vector3.zero;
			attachment.transform.localPosition = attachment.localOffset;
			attachment.transform.localScale = Vector3.one;
			
			attachments[0] = attachment;
		}
		else if(attachment.equipmentType == EquipmentType.Trigger)
		{
			if(triggerAttachment)
			{
				Destroy(triggerAttachment.gameObject);
			}
			
			triggerAttachment = attachment;
			// Only reparented; Unity keeps its world pose, so its local pose is not reset as in
			// the mounted slots.
			attachment.transform.parent = transform;

			attachments[1] = attachment;

		}
		else if(attachment.equipmentType == EquipmentType.Grip)
		{
			if(gripAttachment)
			{
				Destroy(gripAttachment.gameObject);
			}

			gripAttachment = attachment;
			attachment.transform.parent = gripParent;
			attachment.transform.localEulerAngles = Vector3.zero;
			attachment.transform.localPosition = attachment.localOffset;
			attachment.transform.localScale = Vector3.one;
			
			attachments[2] = attachment;

		}
		else if(attachment.equipmentType == EquipmentType.SightsOptics)
		{
			if(sightsAttachment)
			{
				Destroy(sightsAttachment.gameObject);
			}

			sightsAttachment = attachment;
			attachment.transform.parent = sightsParent;
			attachment.transform.localEulerAngles = Vector3.zero;
			attachment.transform.localPosition = attachment.localOffset;
			attachment.transform.localScale = Vector3.one;
			
			attachments[3] = attachment;

		}
		else if(attachment.equipmentType == EquipmentType.UpperRail)
		{
			if(upperRailAttachment)
			{
				Destroy(upperRailAttachment.gameObject);
			}
			upperRailAttachment = attachment;
			attachment.transform.parent = upperRailParent;
			attachment.transform.localEulerAngles = Vector3.zero;
			attachment.transform.localPosition = attachment.localOffset;
			attachment.transform.localScale = Vector3.one;
			
			attachments[4] = attachment;
		}
		else if(attachment.equipmentType == EquipmentType.SideRail)
		{
			if(sideRailAttachment)
			{
				Destroy(sideRailAttachment.gameObject);
			}

			sideRailAttachment = attachment;
			attachment.transform.parent = sideRailParent;
			attachment.transform.localEulerAngles = Vector3.zero;
			attachment.transform.localPosition = attachment.localOffset;
			attachment.transform.localScale = Vector3.one;

			attachments[5] = attachment;

		}
		else if(attachment.equipmentType == EquipmentType.GasSystem)
        {
            if (gasSystemAttachment)
            {
                Destroy(gasSystemAttachment.gameObject);
            }

            gasSystemAttachment = attachment;
            attachment.transform.parent = transform;

            attachments[6] = attachment;
        }
		
		// A part whose type has no branch above is neither parented nor stored, only tinted.
		// Colors of 0 or below, including the default -1, leave the material as is; reading
		// renderer.material gives this object its own material copy.
		if(attachment.renderer != null && color > 0)
		{
			if(attachment.renderer.material.HasProperty("_Color"))
			{
				attachment.renderer.material.SetColor("_Color",MetroColorpicker.IntToColor(color));
			}
		}
	}
	
	public void SetColor(EquipmentType aType, int aColor)
	{
		// Recolors a fitted part or the gun body through MetroColorizer.SetColorImmediateChildren;
		// Trigger and GasSystem have no branch, and an empty slot or a color of 0 or below changes
		// nothing.
		Transform itemToSetColor = null;
		if(aType == EquipmentType.Muzzle && muzzleAttachment != null)		
		{
			itemToSetColor = muzzleAttachment.transform;
		}
		else if(aType == EquipmentType.Grip && gripAttachment != null)		
		{
			itemToSetColor = gripAttachment.transform;
		}
		else if(aType == EquipmentType.SightsOptics && sightsAttachment != null)		
		{
			itemToSetColor = sightsAttachment.transform;
		}
		else if(aType == EquipmentType.UpperRail && upperRailAttachment != null)		
		{
			itemToSetColor = upperRailAttachment.transform;
		}
		else if(aType == EquipmentType.SideRail && sideRailAttachment != null)		
		{
			itemToSetColor = sideRailAttachment.transform;
		}
		else if(aType == EquipmentType.Gun)		
		{
			itemToSetColor = gameObject.transform;
		}
		
		if(itemToSetColor != null && aColor > 0)
		{
			MetroColorizer.SetColorImmediateChildren(itemToSetColor,MetroColorpicker.IntToColor(aColor));
		}
	}
	
	//LOAD / Resources Method
	public void AttachPart(string itemId, int color = -1)
	{
		// Loads Equipment/Attachments/<itemId> as a GunAttachment prefab; a missing prefab only
		// logs an error and leaves the gun unchanged.
		Object tmpItemHold = Resources.Load("Equipment/Attachments/" + itemId,typeof(GunAttachment));
		
		if(tmpItemHold)
		{
			GunAttachment attach = Instantiate(tmpItemHold,Vector3.zero,Quaternion.identity) as GunAttachment;
			// The clone is named after itemId before the overload above slots it.
			attach.name = itemId;
			AttachPart(attach, color);
		}
		
		else
		{
			Debug.LogError("Help! I couldn't find the thing: " + itemId);
		}
	}
	
	public void EquipPresetLoadout(Loadout preset)
	{
		// Fits the preset's ten ids in this order, untinted; a later id of the same slot type
		// replaces an earlier one, and each id that resolves to no prefab logs an error.
		AttachPart(preset.stockId);
		AttachPart(preset.triggerId);
		AttachPart(preset.opticsId);
		AttachPart(preset.magazineId);
		AttachPart(preset.barrelId);
		AttachPart(preset.muzzleId);
		AttachPart(preset.railSystemId);
		AttachPart(preset.sideRailId);
		AttachPart(preset.upperRailId);
		AttachPart(preset.gripId);
	}

	public EquipmentPiece GetSpecificPiece(EquipmentType equipmentType)
	{
		// Returns the part in a slot, or the gun itself for Gun; the result is null for an empty
		// slot and for types with no slot here, such as Stock.
		if(equipmentType == EquipmentType.Muzzle)
		{
			return muzzleAttachment;
		}
		else if(equipmentType == EquipmentType.Grip)
		{
			return gripAttachment;
		}
		else if(equipmentType == EquipmentType.Gun)
		{
			return this;
		}
		else if(equipmentType == EquipmentType.SideRail)
		{
			return sideRailAttachment;
		}
		else if(equipmentType == EquipmentType.SightsOptics)
		{
			return sightsAttachment;
		}
		else if(equipmentType == EquipmentType.Trigger)
		{
			return triggerAttachment;
		}
		else if(equipmentType == EquipmentType.UpperRail)
		{
			return upperRailAttachment;
		}
		else if(equipmentType == EquipmentType.GasSystem)
		{
			return gasSystemAttachment;
		}
		return null;
	}
	
	void OnDrawGizmosSelected()
	{
		// The properties index the attachments array that Awake allocates, so the translucent
		// green 0.05-radius spheres at the muzzle and left-hand points are drawn only in play
		// mode.
		if(Application.isPlaying)
		{
			Gizmos.color = new Color(0,1,0,.5f);
			if(MuzzlePosition)
			Gizmos.DrawSphere(MuzzlePosition.position,.05f);
			if(LeftHandGrip)
				Gizmos.DrawSphere(LeftHandGrip.position,.05f);
		}
	}
}
