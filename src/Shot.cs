/*
 * Resolves one gunshot between two characters. The constructor fixes the flattened direction, the
 * grid distance, the back-shot and half-cover flags and an adjusted accuracy, and doShot then
 * rolls random numbers against Statistics chances to choose a miss, graze, hit or crit. Each
 * outcome goes to a shotShould* router, which applies the shooter's treated-as remapping and the
 * shotgun overrides. The router then calls a shot* method that applies damage and adds an event to
 * GameManager.m.gameRecording. Shotgun shooters are sent to shotgunFire, which spreads a pellet
 * budget over visible, living opposing characters, nearest first. doShot depends on the fields the
 * constructor sets, so the Shot must be constructed first.
 */
using UnityEngine;
using System;

public class Shot {

    /// <summary>
    /// Multiplies distance-scaled damage on crits, both in shotCriticalHits and for the closest
    /// tier in additionalShotgunHits.
    /// </summary>
    const float CRIT_MULTIPLIER = 5f;
    /// <summary>
    /// Scales graze damage. Also used as a 10% fraction for shotgun pellet transfers and for the
    /// full-cover cut on shotgun damage.
    /// </summary>
    const float GRAZE_MULTIPLIER = 0.1f;

    /// <summary>
    /// Starts as the caller's value. The constructor passes it through Statistics.assistingFire and
    /// may add the back-shot bonus before doShot reads it.
    /// </summary>
    public int accuracyRating;

    public float chanceOfMiss;
    /// <summary>
    /// Unit vector between the two cells with both heights set to grid 0's level, so it has no
    /// vertical component.
    /// </summary>
    public Vector3 direction;
    /// <summary>
    /// Distance in grid cells from LinearDistanceBetweenCells. It feeds every chance and
    /// damage-falloff call for the primary target.
    /// </summary>
    public float distance;
    public Character targetChar;
    public Character shooter;

    public bool isBlocked;

	/// <summary>
	/// When true, the constructor adds Statistics.backShotAccuracyBonus to accuracyRating.
	/// </summary>
	public bool isShotInBack = false;
	/// <summary>
	/// Always false while the target is moving. In doShot it selects the half-cover branch, and for
	/// a level 25+ breacher target it also counts as full cover.
	/// </summary>
	private bool targetBehindHalfCover = false;

	/// <summary>
	/// Shotgun cover checks measure from this cell, not from wherever the shooter stands when the
	/// pellets are resolved.
	/// </summary>
	public GridCell originCell;


    /// <summary>
    /// Pairs an enemy with its effective distance so shotgunFire can sort targets. The constructor
    /// runs after the field initializers, so distance ends up as 1000000, the value shotgunFire
    /// treats as an empty slot.
    /// </summary>
    public class enemyForShotgun
	{
		public EnemyCharacter eC = new EnemyCharacter();
        public float distance = -1;

		public enemyForShotgun()
		{
			this.eC = new EnemyCharacter();
			this.distance = 1000000;
		}
	}

	/// <summary>
	/// Player counterpart of enemyForShotgun, used when an enemy fires a shotgun. As there, the
	/// constructor's 1000000 replaces the initializer's -1.
	/// </summary>
	public class playerForShotgun {
        public PlayerCharacter pC = new PlayerCharacter();
        public float distance = -1;

        public playerForShotgun() {
            this.pC = new PlayerCharacter();
            this.distance = 1000000;
        }
    }



    /// <summary>
    /// Precomputes everything doShot needs, so call it before doShot. The target must be non-null
    /// because its view direction and movement state are read here.
    /// </summary>
    public Shot(int _accuracyRating, GridCell fromCell, GridCell toCell, Character _shooter, Character _target) {
        accuracyRating = _accuracyRating;
        shooter = _shooter;
        targetChar = _target;
		originCell = fromCell;

        Vector3 myPos = fromCell.position;
		// Both endpoints get the same y, so direction depends only on horizontal offset and not on
		// cell height differences.
		myPos.y = GridManager.gridManager.grids[0].heightLevel;

        Vector3 targetPos = toCell.position;
		targetPos.y = GridManager.gridManager.grids[0].heightLevel;

		direction = Vector3.Normalize((targetPos - myPos));

        // calculate the distance to target
        distance = GridCell.LinearDistanceBetweenCells(fromCell, toCell);

        // calulate the angle from this cell to the target and whether the target is in the shooter's back
        float angleToTarget = fromCell.angleToFaceCell(toCell);
        // isShotInBack is set when LineHelper.isAngleOutOfView returns false for the
        // fromCell-to-toCell angle, checked against the target's directionOfView with 45 as the
        // limit.
        if (!LineHelper.isAngleOutOfView(angleToTarget, targetChar.directionOfView, 45))
        {
            isShotInBack = true;
        }

        // establish if the target is behind half cover from the shooter's cell
        if (targetChar.isMoving)
        {
            targetBehindHalfCover = false;
        }
        else
        {
            // Cover is judged from the shooter's cell toward the target's cell, not from the
            // target's side.
            targetBehindHalfCover = toCell.hasHalfCoverFromCell(fromCell);
        }

        // update accuracy
        accuracyRating = Statistics.assistingFire(shooter, accuracyRating);

		// The bonus is added after assistingFire, so assistingFire never sees it.
		if (isShotInBack) {
			accuracyRating += Statistics.backShotAccuracyBonus;
		}

    }

    /// <summary>
    /// Rolls outcomes in stages. The first roll decides a miss against chanceToMiss. A second roll
    /// is then compared with oneShotKillChance, and in some branches further rolls pick between
    /// graze, hit and crit. Every path ends in exactly one shotShould* call, after which a
    /// surviving target is notified through shotAt.
    /// </summary>
    public void doShot() {

        float chanceOfEvade = 0;

		int targetModEvasion = targetChar.ModifiedEvasion();
		// A level 15+ direct-action player lowers the target's evasion by 15. The lower value is
		// used for both the evade chance and hitRating.
		if (shooter.isPlayer() && shooter.myInfo.isDirectAction() && shooter.myInfo.level >= 15) {
			targetModEvasion -= 15;
		}

		chanceOfEvade = Statistics.chanceForEvade(targetModEvasion, distance);

        // The crit/kill chance grows from distance and accuracy. The evade chance is subtracted
        // from it just below, so a high-evasion target can push it to zero or below, which
        // prevents any roll from passing.
        float oneShotKillChance = Statistics.ChanceOneShotKill(distance, accuracyRating);

        // check if player misses

        float hitRating = (accuracyRating - targetModEvasion) + 50;

        // hitRating is accuracy minus evasion plus 50, with a floor of 10. For example, accuracy
        // 60 against evasion 80 gives 30, while evasion 110 gives 0, which is raised to 10.
        if (hitRating < 10) {
            hitRating = 10;
        }
        ScDebug.Log(targetChar.name + " shooted by " + shooter.name + " " + chanceOfEvade);
        // reduce the chance of headshot
        oneShotKillChance -= chanceOfEvade;




        // The first uniform roll. A miss happens only when it falls below chanceToMiss.
        float randomChance = GameManager.m.rand.NextSingle();
        float chanceToMiss = Statistics.ChanceShotMisses(distance, hitRating);

		bool hasWeaponsSergeantSkill = false;
		if (shooter.isPlayer() && shooter.myInfo.isWeaponsSergeant() && shooter.myInfo.level >= 25) {
			hasWeaponsSergeantSkill = true;
		}

        // While a TutorialManager exists, enemy shots always take the miss path (chance 1, roll
        // 0), and player shots miss only when the roll falls below 0.01.
        if (shooter.isEnemy() && TutorialManager.i != null)
        {
            chanceToMiss = 1f;
            randomChance = 0f;
        } else if(shooter.isPlayer() && TutorialManager.i!= null)
        {
            chanceToMiss = 0.01f;   
        }
        // The strict comparison plus the positive check mean a chanceToMiss of zero can never
        // produce a miss here, even on a roll of exactly 0.
        if(chanceToMiss > 0f && randomChance < chanceToMiss)
        {
            shotShouldMiss();
        }else
        {
            // A fresh roll for the non-miss outcome. The cover branches compare it to
            // oneShotKillChance, and the open-ground branch uses it for the crit-or-hit decision.
            randomChance = GameManager.m.rand.NextSingle();
            bool isTargetingBehindFullCover = shooter.isTargetInCover;

            // Against a level 25+ breacher player, half cover is promoted to the full-cover branch
            // even when the shooter does not flag the target as in cover.
            if (isTargetingBehindFullCover == false && targetChar.isPlayer() && targetChar.myInfo.isBreacher() && targetChar.myInfo.level >= 25)
            {
                isTargetingBehindFullCover = targetBehindHalfCover;
            }

			// Full cover: without the weapons-sergeant skill the shot always takes the miss path.
			// With the skill, after beating oneShotKillChance, a new roll gives a hit above 0.25
			// (75%), a graze between 0.125 and 0.25 (12.5%), and a miss otherwise (12.5%).
			if (isTargetingBehindFullCover) {
				// target is in half or full cover

				if (hasWeaponsSergeantSkill) {
					if (randomChance < oneShotKillChance) {
						// shot beats evasion
						randomChance = GameManager.m.rand.NextSingle();
						if (randomChance > 0.25f) {
							shotShouldHit();
						} else if (randomChance > (0.25f/ 2)) {
							shotShouldGraze();
						} else {
							// give them another chance to be missed
							shotShouldMiss();
						}
					} else {
						// evaded shot
						shotShouldMiss();
					}
				} else {
					shotShouldMiss();
				}


			} else if (targetBehindHalfCover) {
				// target is in half cover

				if (randomChance < oneShotKillChance) {
					// shot beats evasion

					if (hasWeaponsSergeantSkill) {

						// Level 25+ weapons sergeant against half cover: a graze if the roll falls
						// below grazeChance. Otherwise another roll above 0.25 gives a crit (75%)
						// and anything lower a normal hit.
						float grazeChance = Statistics.ChanceShotGrazes(distance, hitRating);

						randomChance = GameManager.m.rand.NextSingle();
						if (randomChance < grazeChance) {
							shotShouldGraze();
						} else {
							randomChance = GameManager.m.rand.NextSingle();
							if (randomChance > 0.25f) {
								shotShouldCrit();
							} else {
								shotShouldHit();
							}

						}

					} else {
						// Without the skill, ChanceOneShotKill is reused with hitRating in place
						// of accuracyRating as the hit chance. Failing it gives a graze rather
						// than a miss.
						float hitChance = Statistics.ChanceOneShotKill(distance, hitRating);

						randomChance = GameManager.m.rand.NextSingle();
						if (randomChance < hitChance) {
							shotShouldHit();
						} else {
							shotShouldGraze();
						}
					}



				} else {
					// evaded shot
					shotShouldMiss();
				}
			} else {
				// Open ground: enemy shooters replace the crit chance with the enemy-specific
				// formula, again reduced by the evade chance.
				if (shooter.isEnemy()) {
					oneShotKillChance = Statistics.ChanceOneShotKillEnemy(distance, accuracyRating);
					oneShotKillChance -= chanceOfEvade;
				}

				// The graze chance is computed at double the real distance and tested against its
				// own roll. Only if that roll does not graze is randomChance compared to
				// oneShotKillChance, giving a crit if below and a normal hit otherwise.
				float grazeChance = Statistics.ChanceShotGrazes(distance * 2, hitRating);

				float chanceForRandomSelection = GameManager.m.rand.NextSingle();

				if (chanceForRandomSelection < grazeChance) {
					shotShouldGraze();
				} else {
					if (randomChance < oneShotKillChance) {
						// shot beats evasion
						shotShouldCrit();
					} else {
						// evaded shot
						shotShouldHit();
					}
				}
			}
        }

        // Only a target still alive after the outcome is told it was shot at.
        if (targetChar.isDead() == false) {
            targetChar.shotAt(shooter);
        }
    }


    /// <summary>
    /// Shotgun shooters never truly miss: they go to shotStandardHits, which sends them on to
    /// shotgunFire. Other shooters follow missesTreatedAs, and an unrecognised value falls back to
    /// a plain miss.
    /// </summary>
    public void shotShouldMiss() {
        #region the shot should miss

        if (shooter.myGun.myType == Gun.gunType.shotgun) {
			shotStandardHits();
			return;
		}

        switch (shooter.missesTreatedAs)
        {
            case Character.shotHitType.miss:
                shotMisses();
                break;
            case Character.shotHitType.graze:
                shotGrazes();
                break;
            case Character.shotHitType.hit:
                shotStandardHits();
                break;
            case Character.shotHitType.crit:
                shotCriticalHits();
                break;
            default:
                shotMisses();
                break;
        }
        #endregion
    }

    /// <summary>
    /// Deals no damage. It only records a gunshot event with 0 damage and an empty tag.
    /// </summary>
    public void shotMisses()
    {        
        #region shot misses
        ScDebug.Log("Miss");
        GameManager.m.gameRecording.AddEvent(new RecEventGunshot(shooter, targetChar, 0, string.Empty));
        #endregion
    }

    /// <summary>
    /// Routes by critsTreatedAs, and an unrecognised value defaults to a crit. There is no shotgun
    /// check here; a shotgun reaches shotgunFire only if the remapped outcome is a crit or a
    /// standard hit.
    /// </summary>
    public void shotShouldCrit()
    {
        #region shot should be a critical
        switch (shooter.critsTreatedAs)
        {
            case Character.shotHitType.miss:
                shotMisses();
                break;
            case Character.shotHitType.graze:
                shotGrazes();
                break;
            case Character.shotHitType.hit:
                shotStandardHits();
                break;
            case Character.shotHitType.crit:
                shotCriticalHits();
                break;
            default:
                shotCriticalHits();
                break;
        }
        #endregion
    }

    /// <summary>
    /// Damage is gun power from TotalDamage, times the distance falloff, times CRIT_MULTIPLIER,
    /// possibly scaled for marksmen, and finally raised to the target's health at close range. The
    /// result goes to shotHits tagged as a crit.
    /// </summary>
    public void shotCriticalHits()
    {
        #region shot does crit damage
        if (shooter.myGun.myType == Gun.gunType.shotgun) {
			shotgunFire ();
			return;
		}


		// Crit-immune targets take a standard hit instead, which never applies CRIT_MULTIPLIER.
		if (targetChar.immuneToCrits) {
			shotStandardHits();
			return;
		}

		ScDebug.Log("Crit Hit");

		// work out damage
		float shotDamage = Statistics.TotalDamage(shooter.myGun.ModifiedPower, 0f, 0f, 0f);
		// A player weapons sergeant feeds ModifiedSpecial into the falloff. Everyone else uses a
		// fixed 40.
		if (shooter.isPlayer() && shooter.myInfo.isWeaponsSergeant())
		{
            shotDamage *= Statistics.damageMultiplierForDistance(shooter.ModifiedSpecial(), distance);
        }
        else
		{
            shotDamage *= Statistics.damageMultiplierForDistance(40, distance);
        }
        shotDamage *= CRIT_MULTIPLIER;

        //changing damage for marksman enemy, on difficulty 1 critHits are reduced by 60%
        //on difficulty 2 by 30%
        EnemyCharacter eC = shooter as EnemyCharacter;
        if(eC != null)
        {
            // Difficulties other than 1 and 2 leave marksman crits at full strength. For example,
            // 100 damage becomes 40 on difficulty 1 and 70 on difficulty 2.
            if (eC.isMarksman)
            {
                if (GameManager.difficulty == 1)
                {
                    shotDamage *= 0.4f;
                } else if (GameManager.difficulty == 2)
                {
                    shotDamage *= 0.7f;
                }
            }              
        }

        // take it to one level of cover if too close
        if (distance < 2.9f && shotDamage < targetChar.health) {
            // make sure damage is enough to kill player
            shotDamage = targetChar.health;
        }

        // Rounds up, so 12.1 becomes 13. A crit therefore never deals less than its computed
        // float.
        int damage = Mathf.CeilToInt(shotDamage);

        // Passing true makes shotHits tag the recorded event as "crit".
        shotHits(damage, true);
		#endregion
	}

    /// <summary>
    /// Shotgun shooters skip the graze and go to shotStandardHits, which forwards to shotgunFire.
    /// Others follow grazesTreatedAs, and an unrecognised value defaults to a graze.
    /// </summary>
    public void shotShouldGraze()
    {
        #region shot should graze
        if (shooter.myGun.myType == Gun.gunType.shotgun)
        {
            shotStandardHits();
            return;
        }

        switch (shooter.grazesTreatedAs)
        {
            case Character.shotHitType.miss:
                shotMisses();
                break;
            case Character.shotHitType.graze:
                shotGrazes();
                break;
            case Character.shotHitType.hit:
                shotStandardHits();
                break;
            case Character.shotHitType.crit:
                shotCriticalHits();
                break;
            default:
                shotGrazes();
                break;
        }
        #endregion
    }

	/// <summary>
	/// Applies the same base damage and falloff as a hit, scaled to a tenth, with a minimum of 1.
	/// For example, 35 becomes 3.5, rounded up to 4, and 4 becomes 0.4, raised to 1. It applies
	/// bullet damage itself rather than going through shotHits.
	/// </summary>
	public void shotGrazes() {
        #region shot grazes

        ScDebug.Log("Graze");

        // work out damage
		float shotDamage = Statistics.TotalDamage(shooter.myGun.ModifiedPower, 0f, 0f, 0f);
		if (shooter.isPlayer () && shooter.myInfo.isWeaponsSergeant ()) {
			shotDamage *= Statistics.damageMultiplierForDistance(shooter.ModifiedSpecial(), distance);
		} else {
			shotDamage *= Statistics.damageMultiplierForDistance(40, distance);
		}

		shotDamage *= GRAZE_MULTIPLIER;
		if (shotDamage < 1) {
			// minimum damage of one to hit shield etc
			shotDamage = 1;
		}
		int damage = Mathf.CeilToInt(shotDamage);

		// A level 25+ fireteam leader drawing fire takes half damage. RoundToInt breaks .5 ties
		// toward even numbers, so 5 becomes 2 and 7 becomes 4.
		if (targetChar.isDrawingFire && targetChar.myInfo.isFireteamLeader() && targetChar.myInfo.level >= 25) {
			damage = Mathf.RoundToInt(damage * 0.5f);
		}

		targetChar.takeDamage(damage, Character.damageType.bullet, Vector3.zero, shooter);

        GameManager.m.gameRecording.AddEvent(new RecEventGunshot(shooter, targetChar, damage, "graze"));

		// A kill is counted when the target is dead after this damage.
		if (targetChar.isDead ()) {
			shooter.numKills++;
		}
        #endregion
    }

    /// <summary>
    /// Shotgun shooters are sent to shotCriticalHits, which forwards them to shotgunFire. Others
    /// follow hitsTreatedAs, and an unrecognised value defaults to a standard hit.
    /// </summary>
    public void shotShouldHit()
    {
        #region shot should hit
        if (shooter.myGun.myType == Gun.gunType.shotgun)
        {
            shotCriticalHits();
            return;
        }
        switch (shooter.hitsTreatedAs)
        {
            case Character.shotHitType.miss:
                shotMisses();
                break;
            case Character.shotHitType.graze:
                shotGrazes();
                break;
            case Character.shotHitType.hit:
                shotStandardHits();
                break;
            case Character.shotHitType.crit:
                shotCriticalHits();
                break;
            default:
                shotStandardHits();
                break;
        }
        #endregion
    }


    /// <summary>
    /// Shared finish for crits and standard hits. It applies the fireteam-leader halving, bullet
    /// damage, a recorded gunshot tagged "crit" or untagged, and the kill count.
    /// </summary>
    public void shotHits(int damage, bool isCrit)
    {
        #region shot hits
        if (targetChar.isDrawingFire && targetChar.myInfo.isFireteamLeader() && targetChar.myInfo.level >= 25)
        {
            damage = Mathf.RoundToInt(damage * 0.5f);
        }

        targetChar.takeDamage(damage, Character.damageType.bullet, Vector3.zero, shooter);

        if (isCrit)
        {
            GameManager.m.gameRecording.AddEvent(new RecEventGunshot(shooter, targetChar, damage, "crit"));
        }else
        {
            GameManager.m.gameRecording.AddEvent(new RecEventGunshot(shooter, targetChar, damage, string.Empty));
        }

        if (targetChar.isDead()) {
            shooter.numKills++;
        }
        #endregion
    }
    /// <summary>
    /// Applies shotgun-type damage to a secondary character, with the same fireteam-leader halving
    /// as shotHits. It records no event; callers add their own.
    /// </summary>
    public void additionalHit(Character extraTarget, int damage, bool isCrit)
    {
        #region shot hits
        if (extraTarget.isDrawingFire && extraTarget.myInfo.isFireteamLeader() && extraTarget.myInfo.level >= 25)
        {
            damage = Mathf.RoundToInt(damage * 0.5f);
        }

        extraTarget.takeDamage(damage, Character.damageType.shotgun, Vector3.zero, shooter);

        if (extraTarget.isDead())
        {
            shooter.numKills++;
        }
        #endregion
    }

    /// <summary>
    /// Unlike a crit, there is no multiplier and no crit-immunity check. The falloff-scaled damage
    /// is rounded up and passed to shotHits untagged.
    /// </summary>
    public void shotStandardHits() {
        #region shot hits

        if (shooter.myGun.myType == Gun.gunType.shotgun) {
			shotgunFire ();
			return;
		}

		// work out damage
		float shotDamage = Statistics.TotalDamage(shooter.myGun.ModifiedPower, 0f, 0f, 0f);
		if (shooter.isPlayer() && shooter.myInfo.isWeaponsSergeant())
		{
            shotDamage *= Statistics.damageMultiplierForDistance(shooter.ModifiedSpecial(), distance);
        }
        else
		{
            shotDamage *= Statistics.damageMultiplierForDistance(40, distance);
        }


        int damage = Mathf.CeilToInt(shotDamage);
        shotHits(damage, false);

        #endregion
    }

	/// <summary>
	/// Ignores targetChar and spreads a pellet budget over opposing characters. The first pass
	/// counts living, visible characters in range to size the array. The second pass fills and
	/// sorts them by effective distance. Each target then takes its share of the remaining pellets,
	/// and the first one damaged is logged as the gunshot while the rest are logged as take-damage
	/// events.
	/// </summary>
	void shotgunFire() {
        bool hasRecordFired = false;
        enemyForShotgun[] sortedEnemies;
		playerForShotgun[] sortedPlayers;
		float[] distancesToAllTargets;
		int numTargets = 0;

		if (shooter.isPlayer()) {
			// find all able targets
			foreach (EnemyCharacter eC in GameManager.m.enemyCharacters) {
                if (eC.isDead()) {
					continue;
				}
				float enemyDistance = GridCell.LinearDistanceBetweenCells(eC.MyGridCell, shooter.MyGridCell);
				// A target must be strictly closer than the gun's range minus 1. With range 8,
				// that means under 7 cells.
				if (enemyDistance < shooter.myGun.range - 1) {
					if (shooter.canSeeTargetCell (eC.MyGridCell) == false) {
						continue;
					}
					numTargets += 1;
				}
			}

			// arrays to store the enemies and distance just for arranging the targets
			sortedEnemies = new enemyForShotgun[numTargets];
			distancesToAllTargets = new float[numTargets];
			for (int i = 0; i < numTargets; i++)
			{
				sortedEnemies[i] = new enemyForShotgun();
				sortedEnemies[i].eC = null;
				sortedEnemies[i].distance =  1000000;
			}

			// below are for arranging the targets
			int counter = 0;
			foreach (EnemyCharacter eC in GameManager.m.enemyCharacters) {
                if (eC.isDead()) {
					continue;
				}
				float enemyDistance = GridCell.LinearDistanceBetweenCells(eC.MyGridCell, shooter.MyGridCell);
                if (enemyDistance < shooter.myGun.range - 1)
                {
                    if (shooter.canSeeTargetCell(eC.MyGridCell) == false)
                    {
                        continue;
                    }

                    // Half cover doubles the effective distance. This pushes the target later in
                    // the sort and spreads fewer pellets onto it, because the spread divides by
                    // this distance.
                    if (eC.MyGridCell.hasHalfCoverFromCell(this.originCell))
                    {
                        enemyDistance *= 2;
                    }

                    sortedEnemies[counter].eC = eC;
                    sortedEnemies[counter].distance = enemyDistance;
					distancesToAllTargets [counter] = enemyDistance;
					counter++;

				}

			}

			// sorting targets
			Comparison<enemyForShotgun> sortEnemiesByDistance = delegate(enemyForShotgun a, enemyForShotgun b) {
				return a.distance.CompareTo(b.distance);
			};
			// Ascending order, so the nearest targets draw from the budget first.
			Array.Sort (sortedEnemies, sortEnemiesByDistance);


			// setting hit ratio, damage, and cover efect on targets

			int primaryEnergySpread= Mathf.RoundToInt(shooter.myGun.ModifiedPower*2f);
			float finalDamage = 0;
			float demageOnMaxDistanceByOneBullet = 2.2f;
			int bulletsLeft = primaryEnergySpread;
			foreach (enemyForShotgun t_enemy in sortedEnemies) {
				// Skips any slot that was never filled and still holds its constructor distance.
				if (t_enemy.distance == 1000000) {
					continue;
				}
				// Once the budget reaches 0, every later target is passed over.
				if (bulletsLeft <= 0) {
					continue;
				}
				// The arc length at this distance covered by the view angle. For example, distance
				// 3 and angleOfView 90 give 18.84 / 4 = 4.71, so 40 pellets yield 40 / 4.71 =
				// 8.49, which rounds to 8.
				float distanceToTiles = (3.14f * (t_enemy.distance) * 2) / (360 / shooter.angleOfView);

				int tempShotSpreadAtDistance = Mathf.RoundToInt (bulletsLeft/ distanceToTiles);
				// Accuracy bonus: 25 − d / (range / 10) × 2.5, scaled by accuracy above 100
				// (capped at +100), then divided by 100 and clamped to 0–0.25. Range 10, d 3 and
				// accuracy 150 give 17.5 × 0.5 / 100 = 0.0875. Accuracy of 100 or less adds
				// nothing.
				float shotgunAccuracyHelper = 25 - t_enemy.distance / (shooter.myGun.range / 10) * 2.5f;
				shotgunAccuracyHelper *= Mathf.Clamp (shooter.ModifiedAccuracy () - 100, 0, 100)/100f;
                shotgunAccuracyHelper = Mathf.Clamp(shotgunAccuracyHelper/ 100, 0, 0.25f);



				// Moves that fraction of the unspent pellets onto this target. Continuing the
				// example, 8 + (40 − 8) × 0.0875 = 10.8, which rounds to 11.
				tempShotSpreadAtDistance = Mathf.RoundToInt (tempShotSpreadAtDistance + (bulletsLeft - tempShotSpreadAtDistance)*shotgunAccuracyHelper);

                // Integer Range excludes the upper bound, so this is 0–10 with 1/11 each. Rolls
                // 0–1 return nothing, 2–4 return 5% of this target's pellets, 5–7 return 10%, 8–9
                // return 15%, and 10 returns 20%.
                int transferedBulletsForTileEffect = UnityEngine.Random.Range(0, 11);
                switch (transferedBulletsForTileEffect)
                {
                    case 0: transferedBulletsForTileEffect = 0; 
                        break;
                    case 1: transferedBulletsForTileEffect = 0;
                        break;
                    case 2: transferedBulletsForTileEffect = Mathf.RoundToInt(tempShotSpreadAtDistance * 0.05f);
                        break;
                    case 3:
                        transferedBulletsForTileEffect = Mathf.RoundToInt(tempShotSpreadAtDistance * 0.05f);
                        break;
                    case 4:
                        transferedBulletsForTileEffect = Mathf.RoundToInt(tempShotSpreadAtDistance * 0.05f);
                        break;
                    case 5:
                        transferedBulletsForTileEffect = Mathf.RoundToInt(tempShotSpreadAtDistance * GRAZE_MULTIPLIER);
                        break;
                    case 6:
                        transferedBulletsForTileEffect = Mathf.RoundToInt(tempShotSpreadAtDistance * GRAZE_MULTIPLIER);
                        break;
                    case 7:
                        transferedBulletsForTileEffect = Mathf.RoundToInt(tempShotSpreadAtDistance * GRAZE_MULTIPLIER);
                        break;
                    case 8:
                        transferedBulletsForTileEffect = Mathf.RoundToInt(tempShotSpreadAtDistance * 0.15f);
                        break;
                    case 9:
                        transferedBulletsForTileEffect = Mathf.RoundToInt(tempShotSpreadAtDistance * 0.15f);
                        break;
                    case 10:
                        transferedBulletsForTileEffect = Mathf.RoundToInt(tempShotSpreadAtDistance * 0.2f);
                        break;
                    default:
                        break;
                }
                // With 11 pellets and a roll of 9, 2 are returned, so the budget goes from 40 to
                // 40 − 11 + 2 = 31. It is clamped at 0.
                bulletsLeft -= tempShotSpreadAtDistance;
                bulletsLeft += transferedBulletsForTileEffect;

                if (bulletsLeft < 0)
                {
                    bulletsLeft = 0;
                }

                // Each pellet is worth 2.2 damage, so 11 pellets give 24.2, rounded up to 25. Only
                // a player weapons sergeant gets the distance falloff, measured to this target.
                finalDamage = tempShotSpreadAtDistance * demageOnMaxDistanceByOneBullet;
                if (shooter.isPlayer() && shooter.myInfo.isWeaponsSergeant())
                {
                    finalDamage *= Statistics.damageMultiplierForDistance(shooter.ModifiedSpecial(), t_enemy.distance); 
                }


                int damage = Mathf.CeilToInt (finalDamage);

				// Half cover halves the damage, and full cover then keeps a tenth of what remains.
				// Both can apply: 25 becomes 12 (12.5 rounds to even), then 1.2, which rounds to
				// 1.
				if (t_enemy.eC.MyGridCell.hasHalfCoverFromCell (this.originCell)) {
					damage = Mathf.RoundToInt (damage * 0.5f);
				}

				if (t_enemy.eC.MyGridCell.hasFullCoverFromCharacter(t_enemy.eC, shooter)) {
					damage = Mathf.RoundToInt (damage * GRAZE_MULTIPLIER);
				}

				// The target's own cover was applied above. additionalHit adds only the
				// fireteam-leader halving.
				additionalHit (t_enemy.eC, damage, true);

				// Tags by final damage: 130 or more is "crit", above 20 is untagged, and anything
				// else is "graze". Only the first target damaged gets a RecEventGunshot; the
				// others get RecEventTakeDamage.
				if (damage >= 130) {
					if (hasRecordFired) {
						GameManager.m.gameRecording.AddEvent(new RecEventTakeDamage(shooter, t_enemy.eC, damage, "crit"));
					} else {
						GameManager.m.gameRecording.AddEvent(new RecEventGunshot(shooter, t_enemy.eC, damage, "crit"));
						hasRecordFired = true;
					}
				} else if (damage > 20) {
					if (hasRecordFired) {
						GameManager.m.gameRecording.AddEvent(new RecEventTakeDamage(shooter, t_enemy.eC, damage, string.Empty));
					} else {
						hasRecordFired = true;
						GameManager.m.gameRecording.AddEvent(new RecEventGunshot(shooter, t_enemy.eC, damage, string.Empty));
					}
				} else {

					if (hasRecordFired) {
						GameManager.m.gameRecording.AddEvent(new RecEventTakeDamage(shooter, t_enemy.eC, damage, "graze"));
					} else {
						hasRecordFired = true;
						GameManager.m.gameRecording.AddEvent(new RecEventGunshot(shooter, t_enemy.eC, damage, "graze"));
					}
				}

			}

		} else {
			// find all able targets for assaultEnemies
			foreach (PlayerCharacter pC in GameManager.m.playerCharacters) {
                // Enemy shooters use the same two-pass selection against players, except that half
                // cover is not used to double the sort distance. Here it only halves damage later.
                if (pC.isDead()) {
					continue;
				}
				float playerDistance = GridCell.LinearDistanceBetweenCells(pC.MyGridCell, shooter.MyGridCell);

				if (playerDistance < shooter.myGun.range - 1) {
					if (shooter.canSeeTargetCell (pC.MyGridCell) == false) {
						continue;
					}
					numTargets += 1;
				}
			}

			// arrays to store the players and distance just for arranging the targets
			sortedPlayers = new playerForShotgun[numTargets];
			for (int i = 0; i < numTargets; i++)
			{
				sortedPlayers[i] = new playerForShotgun();
				sortedPlayers[i].pC = new PlayerCharacter();
				sortedPlayers[i].distance =  1000000;
			}

			// here arrange the targets
			int counter = 0;
			foreach (PlayerCharacter pC in GameManager.m.playerCharacters) {

				if (pC.isDead()) {
					continue;
				}

				float playerDistance = GridCell.LinearDistanceBetweenCells(pC.MyGridCell, shooter.MyGridCell);

                if (playerDistance < shooter.myGun.range - 1)
                {
                    if (shooter.canSeeTargetCell(pC.MyGridCell) == false)
                    {
                        continue;
                    }

                    sortedPlayers[counter].pC = pC;
                    sortedPlayers[counter].distance = playerDistance;
                    counter++;

                }
            }

			// sorting targets
			Comparison<playerForShotgun> sortPlayersByDistance = delegate(playerForShotgun a, playerForShotgun b) {
				return a.distance.CompareTo(b.distance);
			};
			// Nearest players first, by plain cell distance.
			Array.Sort (sortedPlayers, sortPlayersByDistance);



			// start of the shooting
			int primaryEnergySpread= Mathf.RoundToInt(shooter.myGun.ModifiedPower*2f);
			float finalDamage = 0;
			float demageOnMaxDistanceByOneBullet = 2.2f;
			int bulletsLeft = primaryEnergySpread;
			// The same budget, spread, accuracy and transfer steps as the player branch, applied
			// to player targets.
			foreach (playerForShotgun t_player in sortedPlayers) {
				if (bulletsLeft <= 0) {
					continue;
				}
				float distanceToTiles = (3.14f * (t_player.distance) * 2) / (360 / shooter.angleOfView);

				int tempShotSpreadAtDistance = Mathf.RoundToInt (bulletsLeft/ distanceToTiles);
				float shotgunAccuracyHelper = 25 - t_player.distance / (shooter.myGun.range / 10) * 2.5f;
				shotgunAccuracyHelper *= Mathf.Clamp(shooter.ModifiedAccuracy()-100, 0, 100)/100f;
				shotgunAccuracyHelper = Mathf.Clamp(shotgunAccuracyHelper/ 100, 0, 0.25f);



				tempShotSpreadAtDistance = Mathf.RoundToInt (tempShotSpreadAtDistance + (bulletsLeft - tempShotSpreadAtDistance)*shotgunAccuracyHelper);

                // The same 0–10 transfer table as the player branch. Each value from 0 to 10
                // returns a fixed fraction of this target's pellets to the budget.
                int transferedBulletsForTileEffect = UnityEngine.Random.Range(0, 11);
                switch (transferedBulletsForTileEffect)
                {
                    case 0:
                        transferedBulletsForTileEffect = 0;
                        break;
                    case 1:
                        transferedBulletsForTileEffect = 0;
                        break;
                    case 2:
                        transferedBulletsForTileEffect = Mathf.RoundToInt(tempShotSpreadAtDistance * 0.05f);
                        break;
                    case 3:
                        transferedBulletsForTileEffect = Mathf.RoundToInt(tempShotSpreadAtDistance * 0.05f);
                        break;
                    case 4:
                        transferedBulletsForTileEffect = Mathf.RoundToInt(tempShotSpreadAtDistance * 0.05f);
                        break;
                    case 5:
                        transferedBulletsForTileEffect = Mathf.RoundToInt(tempShotSpreadAtDistance * GRAZE_MULTIPLIER);
                        break;
                    case 6:
                        transferedBulletsForTileEffect = Mathf.RoundToInt(tempShotSpreadAtDistance * GRAZE_MULTIPLIER);
                        break;
                    case 7:
                        transferedBulletsForTileEffect = Mathf.RoundToInt(tempShotSpreadAtDistance * GRAZE_MULTIPLIER);
                        break;
                    case 8:
                        transferedBulletsForTileEffect = Mathf.RoundToInt(tempShotSpreadAtDistance * 0.15f);
                        break;
                    case 9:
                        transferedBulletsForTileEffect = Mathf.RoundToInt(tempShotSpreadAtDistance * 0.15f);
                        break;
                    case 10:
                        transferedBulletsForTileEffect = Mathf.RoundToInt(tempShotSpreadAtDistance * 0.2f);
                        break;
                    default:
                        break;
                }
                bulletsLeft -= tempShotSpreadAtDistance;
                bulletsLeft += transferedBulletsForTileEffect;
                if (bulletsLeft < 0)
                {
                    bulletsLeft = 0;
                }

                finalDamage = tempShotSpreadAtDistance * demageOnMaxDistanceByOneBullet;
                if (shooter.isPlayer() && shooter.myInfo.isWeaponsSergeant())
                {
                    finalDamage *= Statistics.damageMultiplierForDistance(shooter.ModifiedSpecial(), distance); 
                }   


                int damage = Mathf.CeilToInt (finalDamage);

				// The same cover reductions as the player branch: halved for half cover, then a
				// tenth kept for full cover.
				if (t_player.pC.MyGridCell.hasHalfCoverFromCell (this.originCell)) {
					damage = Mathf.RoundToInt (damage * 0.5f);
				}

				if (t_player.pC.MyGridCell.hasFullCoverFromCharacter(t_player.pC, shooter)) {
					damage = Mathf.RoundToInt (damage * GRAZE_MULTIPLIER);
				}

				additionalHit (t_player.pC, damage, true);

                // For enemy shooters the "crit" tag needs 200 damage instead of 130. The untagged
                // and graze bands are unchanged.
                if (damage >= 200) {
					if (hasRecordFired) {
						GameManager.m.gameRecording.AddEvent(new RecEventTakeDamage(shooter, t_player.pC, damage, "crit"));
					} else {
						GameManager.m.gameRecording.AddEvent(new RecEventGunshot(shooter, t_player.pC, damage, "crit"));
						hasRecordFired = true;
					}
				} else if (damage > 20) {
					if (hasRecordFired) {
						GameManager.m.gameRecording.AddEvent(new RecEventTakeDamage(shooter, t_player.pC, damage, string.Empty));
					} else {
						hasRecordFired = true;
						GameManager.m.gameRecording.AddEvent(new RecEventGunshot(shooter, t_player.pC, damage, string.Empty));
					}
				} else {

					if (hasRecordFired) {
						GameManager.m.gameRecording.AddEvent(new RecEventTakeDamage(shooter, t_player.pC, damage, "graze"));
					} else {
						hasRecordFired = true;
						GameManager.m.gameRecording.AddEvent(new RecEventGunshot(shooter, t_player.pC, damage, "graze"));
					}
				}

			}

		}

	}

	/// <summary>
	/// Damages every other living, visible opposing character in range, with damage tiered by
	/// effective distance against range minus 1. With range 11 (limit 10), a target under 3 takes a
	/// crit unless it is crit-immune, under 7 takes a standard hit, and under 10 takes a tenth.
	/// Base damage uses this shot's distance, not each character's own.
	/// </summary>
	void additionalShotgunHits() {
		#region shot many enemies
		if (shooter.isPlayer ()) {
			// look for every enemy within ShotGun distance
			foreach (EnemyCharacter eC in GameManager.m.enemyCharacters) {

                // skip this enemy deal damage on him normaly
                if (eC.isDead () || eC == targetChar) {
					continue;
				}


				float distanceToPrimaryTarget = GridCell.LinearDistanceBetweenCells (eC.MyGridCell, shooter.MyGridCell);
				// Half cover doubles the distance before both the range test and the tier
				// thresholds, so a covered character falls into a weaker tier.
				if (eC.MyGridCell.hasHalfCoverFromCell(this.originCell))
				{
					distanceToPrimaryTarget *= 2;
				}
				if (distanceToPrimaryTarget < shooter.myGun.range - 1) {
					if (shooter.canSeeTargetCell (eC.MyGridCell) == false) {
						continue;
					}

					float shotDamage = Statistics.TotalDamage (shooter.myGun.ModifiedPower, 0f, 0f, 0f);
					if (shooter.isPlayer () && shooter.myInfo.isWeaponsSergeant ()) {
						shotDamage *= Statistics.damageMultiplierForDistance(shooter.ModifiedSpecial (), distance);
					} else {
						shotDamage *= Statistics.damageMultiplierForDistance(40, distance);
					}


					// A crit-immune character in the closest band gets no crit. It falls through
					// to the 70% band and takes a standard hit.
					if (distanceToPrimaryTarget < (shooter.myGun.range - 1) * 0.3f && eC.immuneToCrits == false) {
						shotDamage *= CRIT_MULTIPLIER;

						int crit_damage = Mathf.CeilToInt (shotDamage);

						additionalHit (eC, crit_damage, true);

						// Every extra target is logged as a take-damage event tagged by its tier,
						// never as a separate gunshot.
						GameManager.m.gameRecording.AddEvent (new RecEventTakeDamage (shooter, eC, crit_damage, "crit"));

					} else if (distanceToPrimaryTarget < (shooter.myGun.range - 1) * 0.7f) {
						int damage = Mathf.CeilToInt (shotDamage);

						additionalHit (eC, damage, false);

						GameManager.m.gameRecording.AddEvent (new RecEventTakeDamage (shooter, eC, damage, string.Empty));
					} else {
						shotDamage *= GRAZE_MULTIPLIER;

						int graze_damage = Mathf.CeilToInt (shotDamage);

						additionalHit (eC, graze_damage, false);

						GameManager.m.gameRecording.AddEvent (new RecEventTakeDamage (shooter, eC, graze_damage, "graze"));
					}

				}
			}
		} 
        else if (shooter.isEnemy()) {

			// The same tiered damage, applied to players when an enemy fires. Half cover doubles
			// distance here as well.
			foreach (PlayerCharacter pC in GameManager.m.playerCharacters) {
                if (pC.isDead() || pC== targetChar)
                {
                    continue;
                }

				float distanceToPrimaryTarget = GridCell.LinearDistanceBetweenCells (pC.MyGridCell, shooter.MyGridCell);
				if (pC.MyGridCell.hasHalfCoverFromCell(this.originCell))
				{
					distanceToPrimaryTarget *= 2;
				}
				if (distanceToPrimaryTarget < shooter.myGun.range - 1) {
					if (shooter.canSeeTargetCell (pC.MyGridCell) == false) {
						continue;
					}

					float shotDamage = Statistics.TotalDamage (shooter.myGun.ModifiedPower, 0f, 0f, 0f);
					if (shooter.isPlayer () && shooter.myInfo.isWeaponsSergeant ()) {
						shotDamage *= Statistics.damageMultiplierForDistance(shooter.ModifiedSpecial (), distance);
					} else {
						shotDamage *= Statistics.damageMultiplierForDistance(40, distance);
					}


					// The tier cutoffs are 30% and 70% of range minus 1, the same as for enemies,
					// and crit immunity again drops the closest band to a standard hit.
					if (distanceToPrimaryTarget < (shooter.myGun.range - 1) * 0.3f && pC.immuneToCrits == false) {
						shotDamage *= CRIT_MULTIPLIER;

						int crit_damage = Mathf.CeilToInt (shotDamage);

						additionalHit (pC, crit_damage, true);

						GameManager.m.gameRecording.AddEvent (new RecEventTakeDamage (shooter, pC, crit_damage, "crit"));

					} else if (distanceToPrimaryTarget < (shooter.myGun.range - 1) * 0.7f) {
						int damage = Mathf.CeilToInt (shotDamage);

						additionalHit (pC, damage, false);

						GameManager.m.gameRecording.AddEvent (new RecEventTakeDamage (shooter, pC, damage, string.Empty));
					} else {
						shotDamage *= GRAZE_MULTIPLIER;

						int graze_damage = Mathf.CeilToInt (shotDamage);

						additionalHit (pC, graze_damage, false);

						GameManager.m.gameRecording.AddEvent (new RecEventTakeDamage (shooter, pC, graze_damage, "graze"));
					}

				}
			}
		}
		#endregion
	}
}
