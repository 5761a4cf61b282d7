using UnityEngine;

//the medic's regeneration: he holds his cell and every living squad mate gets back a twentieth of his health
//each second of the turn
public class RegenerationAI : CharacterAI
{
	public static float healPerSecond = 0.05f;
	int lastSecondHealed;
	
	public RegenerationAI(PlayerCharacter _character) : base(_character)
	{
	}
	
	public override void beginRound()
	{
		base.beginRound();
		lastSecondHealed = 0;
		((PlayerCharacter)character).isFinalTacticAvailable = false;
	}
	
	public override void nextFrameTick()
	{
		int second = Mathf.FloorToInt(GameManager.m.currRoundTime);
		while (lastSecondHealed < second)
		{
			lastSecondHealed++;
			foreach (PlayerCharacter mate in GameManager.m.playerCharacters)
			{
				if (!mate.isDead())
				{
					mate.healDamage(Mathf.RoundToInt(mate.maxHealth * healPerSecond));
				}
			}
		}
	}
}
