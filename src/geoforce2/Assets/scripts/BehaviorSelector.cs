using UnityEngine;
using System.Collections.Generic;

// An enemy's list of behaviours for one state of mind (alerted or in combat). Each round it asks every
// behaviour how much it wants to run and takes the AI of the keenest; the list order, set by the enemy's
// behaviour type, settles the close calls.
public class BehaviorSelector
{
	public EnemyCharacter enemy;
	public List<AIBehavior> behaviors = new List<AIBehavior>();
	public AIBehavior lastChosen;
	
	public BehaviorSelector(EnemyCharacter _enemy)
	{
		this.enemy = _enemy;
	}
	
	public void addBehavior(AIBehavior behavior)
	{
		this.behaviors.Add(behavior);
	}
	
	public CharacterAI chooseAI()
	{
		List<AIBehavior> candidates = new List<AIBehavior>();
		List<float> scores = new List<float>();
		
		for (int i = 0; i < this.behaviors.Count; i++)
		{
			float score = this.behaviors[i].score();
			if (score <= 0)
			{
				continue;
			}
			score += 0.1f / (1 + i);
			
			int place = 0;
			while (place < scores.Count && scores[place] >= score)
			{
				place++;
			}
			candidates.Insert(place, this.behaviors[i]);
			scores.Insert(place, score);
		}
		
		//the keenest behaviour that can actually be carried out
		foreach (AIBehavior behavior in candidates)
		{
			CharacterAI ai = behavior.createAI();
			if (ai != null)
			{
				this.lastChosen = behavior;
				return ai;
			}
		}
		
		this.lastChosen = null;
		return null;
	}
}
