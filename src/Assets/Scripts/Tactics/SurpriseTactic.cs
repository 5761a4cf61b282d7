using UnityEngine;

//weapons sergeant: a sure, critical shot at the enemy he picks, first thing in the turn
public class SurpriseTactic : Tactic
{
	public ChooseSurprise chooseSurprise;
	
	public SurpriseTactic(PlayerCharacter _character) : base(_character)
	{
		chooseSurprise = new ChooseSurprise(_character);
		setChoice(chooseSurprise);
	}
	
	public SurpriseTactic(SurpriseTactic oldTactic) : base(oldTactic.character)
	{
		chooseSurprise = new ChooseSurprise(oldTactic.chooseSurprise);
		setChoice(chooseSurprise);
	}
	
	public override void assignAI()
	{
		character.myAI = new SurpriseShotAI(character, chooseSurprise.targetCharacter);
	}
}
