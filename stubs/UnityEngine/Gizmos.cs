// Stand-in for UnityEngine.Gizmos: editor drawing calls that draw nothing; keeps the colour.
namespace UnityEngine
{
	public sealed class Gizmos
	{
		public static Color color = Color.white;

		public static void DrawLine(Vector3 from, Vector3 to)
		{
		}

		public static void DrawRay(Vector3 from, Vector3 direction)
		{
		}

		public static void DrawSphere(Vector3 center, float radius)
		{
		}
	}
}
