// Stand-in for Prime31's MiniJsonExtensions: the Hashtable <-> JSON string helpers over MiniJSON.
using System.Collections;

public static class MiniJsonExtensions
{
	public static string toJson(this Hashtable obj)
	{
		return MiniJSON.jsonEncode(obj);
	}
}
