// Stand-in for PlayMaker's PlayMakerFSM component: it runs no state machine; it keeps the name of the last event sent to it.
using UnityEngine;

public class PlayMakerFSM : MonoBehaviour
{
	public string lastEventName;

	public void SendEvent(string eventName)
	{
		lastEventName = eventName;
	}
}
