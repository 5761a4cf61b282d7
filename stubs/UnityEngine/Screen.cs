// Stand-in for UnityEngine.Screen: the size and density of a 1024x768 desktop window; the start may change them.
namespace UnityEngine
{
	public sealed class Screen
	{
		static int s_Width = 1024;
		static int s_Height = 768;
		static float s_Dpi = 96f;

		public static int width
		{
			get { return s_Width; }
			set { s_Width = value; }
		}

		public static int height
		{
			get { return s_Height; }
			set { s_Height = value; }
		}

		public static float dpi
		{
			get { return s_Dpi; }
			set { s_Dpi = value; }
		}
	}
}
