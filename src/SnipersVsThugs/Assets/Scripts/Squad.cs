/*
 * Groups PlayerCharacters under one team and passes round events on to them. The constructor links
 * each character back to this squad and to its array index. The round, tick and end-of-turn calls
 * are forwarded to each character or to its AI.
 */
using UnityEngine;
using System.Collections.Generic;

public class Squad
{
	public PlayerCharacter[] characters;
	public TeamInfo teamInfo;
	public bool isPlayerSquad;
	
	public Squad(PlayerCharacter[] _characters, TeamInfo _teamInfo, bool _isPlayerSquad)
	{
		this.characters = _characters;
		this.teamInfo = _teamInfo;
		this.isPlayerSquad = _isPlayerSquad;
		
		for (int i = 0; i < this.characters.Length; i++)
		{
			this.characters[i].mySquad = this;
			this.characters[i].indexInSquad = i;
		}
	}
	
	//the members still standing
	public IEnumerable<PlayerCharacter> ActiveCharacters
	{
		get
		{
			foreach (PlayerCharacter pc in this.characters)
			{
				if (!pc.isDead())
				{
					yield return pc;
				}
			}
		}
	}
	
	public bool hasActiveCharacters()
	{
		foreach (PlayerCharacter pc in this.characters)
		{
			if (!pc.isDead())
			{
				return true;
			}
		}
		return false;
	}
	
	public void beginRound()
	{
		foreach (PlayerCharacter pc in ActiveCharacters)
		{
			if (pc.myAI != null)
			{
				pc.myAI.beginRound();
			}
		}
	}
	
	public void runFrameTick()
	{
		foreach (PlayerCharacter pc in this.characters)
		{
			if (!pc.isDead())
			{
				pc.runFrameTick();
			}
			else if (pc.myAI != null && pc.myAI.actsWhileDead)
			{
				// A dead character still ticks if its AI sets actsWhileDead.
				pc.runFrameTick();
			}
		}
	}
	
	public void endActions()
	{
		foreach (PlayerCharacter pc in this.characters)
		{
			if (pc.myAI != null)
			{
				// Only an AI still taking action gets endAction, but every AI gets endTurn,
				// whether its character is alive or dead.
				if (pc.myAI.takingAction)
				{
					pc.myAI.endAction();
				}
				pc.myAI.endTurn();
			}
		}
	}
	
	public void clearAIs()
	{
		foreach (PlayerCharacter pc in this.characters)
		{
			pc.myAI = null;
		}
	}
}
