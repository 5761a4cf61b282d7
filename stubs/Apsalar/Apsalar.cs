// Stand-in for the Apsalar analytics SDK: nothing is sent anywhere; each event (name and a copy of its arguments) is recorded in `sentEvents` so it can be read back.
using System.Collections.Generic;

public class Apsalar
{
	public class SentEvent
	{
		public string name;
		public Dictionary<string, object> args;
	}

	public static List<SentEvent> sentEvents = new List<SentEvent>();

	public static void SendEvent(string eventName)
	{
		sentEvents.Add(new SentEvent { name = eventName, args = new Dictionary<string, object>() });
	}

	public static void SendEvent(Dictionary<string, object> args, string eventName)
	{
		sentEvents.Add(new SentEvent { name = eventName, args = new Dictionary<string, object>(args) });
	}

	public static void SendEvent(string eventName, Dictionary<string, object> args)
	{
		SendEvent(args, eventName);
	}
}
