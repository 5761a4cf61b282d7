using UnityEngine;

// The rules of the game in numbers: hit, graze and crit chances, damage, reaction times, movement, health and experience.
// Ratings run about 40 to 100, distances are in grid cells, times in seconds and a round lasts 5 seconds.
public class Statistics
{
	//accuracy bonus for a shot into the target's back
	public static int backShotAccuracyBonus = 20;
	
	//accuracy bonus for each teammate shooting at the same target
	public static int assistingFireBonus = 5;
	
	public static int assistingFire(Character shooter, int accuracy)
	{
		if (shooter.personShootingAt == null)
		{
			return accuracy;
		}
		
		Character[] teammates;
		if (shooter.isPlayer())
		{
			teammates = GameManager.m.playerCharacters;
		}
		else
		{
			teammates = GameManager.m.enemyCharacters;
		}
		
		foreach (Character guy in teammates)
		{
			if (guy == shooter || guy.isDead())
			{
				continue;
			}
			if (guy.isShooting && guy.personShootingAt == shooter.personShootingAt)
			{
				accuracy += assistingFireBonus;
			}
		}
		return accuracy;
	}
	
	//probability (0..1) that a shot misses; rises with distance, falls with the rating
	public static float ChanceShotMisses(float distance, float rating)
	{
		return distance / (distance + rating * 0.2f);
	}
	
	//probability (0..1) that a shot grazes; rises with distance, falls with the rating
	public static float ChanceShotGrazes(float distance, float rating)
	{
		return distance / (distance + rating);
	}
	
	//probability (0..1) that a shot is lethal (beats the target's evasion)
	public static float ChanceOneShotKill(float distance, float rating)
	{
		return Mathf.Clamp01(rating / 200f * 10f / (distance + 10f));
	}
	
	//the enemies land lethal shots half as often as the squad
	public static float ChanceOneShotKillEnemy(float distance, float rating)
	{
		return 0.5f * ChanceOneShotKill(distance, rating);
	}
	
	//probability taken off the lethal chance by the target's evasion, better the further away he is
	public static float chanceForEvade(int evasion, float distance)
	{
		return evasion / 500f + distance / 200f;
	}
	
	public static float TotalDamage(float power, float bonusOne, float bonusTwo, float bonusThree)
	{
		return power + bonusOne + bonusTwo + bonusThree;
	}
	
	//damage falls off with distance, down to half; a higher special keeps it up further
	public static float damageMultiplierForDistance(int special, float distance)
	{
		return Mathf.Clamp(1f - distance / (special * 1.5f), 0.5f, 1f);
	}
	
	//seconds to acquire a target (or to complete a turn) that is angleApart degrees away from where the character looks
	public static float reactionTime(int reaction, float distance, float angleApart, float weightReducer)
	{
		float time = 0.2f + 0.6f * angleApart / 180f + 0.02f * distance;
		return time * 100f / (50f + reaction) * weightReducer;
	}
	
	//seconds before a character shot at starts turning toward the shooter
	public static float TimeToReactToShot(int reaction)
	{
		return 0.5f * 100f / (50f + reaction);
	}
	
	//a heavier gun is slower to bring around; a multiplier on reaction times
	public static float weightReactionReducer(float gunWeight)
	{
		return 1f + gunWeight / 40f;
	}
	
	//seconds the squad's direct action specialist adds to the enemies' acquire time
	public static float intimidationTime(int special)
	{
		return special / 250f;
	}
	
	//points a fireteam leader adds to the ratings of a teammate distance cells away
	public static float leadershipBonus(int leaderSpecial, float distance)
	{
		return leaderSpecial / 10f * Mathf.Clamp01(1f - distance / 10f);
	}
	
	//cells within which an intelligence specialist picks out enemies outside his view cone
	public static float IntelDistance(int special)
	{
		return 3f + special / 10f;
	}
	
	//cells a character can cover in one round
	public static float validMovementDistance(int speed, float weightReducer)
	{
		return (4f + speed / 10f) * weightReducer;
	}
	
	//the load slows the character down, to half at most
	public static float weightSpeedReducer(int totalWeight)
	{
		return Mathf.Clamp(1f - totalWeight / 100f, 0.5f, 1f);
	}
	
	public static int HealthByRating(int healthRating)
	{
		return 100 + healthRating;
	}
	
	//experience needed to go from the level below to this level
	public static int experienceToNextLevel(int level)
	{
		return 100 * level;
	}
}
