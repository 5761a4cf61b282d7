using UnityEngine;

//medic: hold his cell and let the squad heal through the turn
public class Regeneration : Tactic
{
	public Regeneration(PlayerCharacter _character) : base(_character)
	{
	}
	
	public override void assignAI()
	{
		character.myAI = new RegenerationAI(character);
	}
}
