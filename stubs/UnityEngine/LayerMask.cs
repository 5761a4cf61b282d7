// Stand-in for UnityEngine.LayerMask: a bit mask of layers, converting to and from int; knows Unity's built-in layer names.
namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly string[] s_Names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water" };

		int m_Mask;

		public int value
		{
			get { return m_Mask; }
			set { m_Mask = value; }
		}

		public static implicit operator int(LayerMask mask)
		{
			return mask.m_Mask;
		}

		public static implicit operator LayerMask(int intVal)
		{
			LayerMask result;
			result.m_Mask = intVal;
			return result;
		}

		public static string LayerToName(int layer)
		{
			if (layer >= 0 && layer < s_Names.Length)
				return s_Names[layer];
			return "";
		}

		public static int NameToLayer(string layerName)
		{
			for (int i = 0; i < s_Names.Length; i++)
			{
				if (s_Names[i].Length > 0 && s_Names[i] == layerName)
					return i;
			}
			return -1;
		}
	}
}
