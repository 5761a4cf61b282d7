// Stand-in for UnityEngine rendering (Renderer, Material, Texture, Mesh, MeshFilter, TextMesh ...): keeps what is set on them so the game can read it back; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
		Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
		Dictionary<string, Vector2> m_Offsets = new Dictionary<string, Vector2>();
		internal Renderer m_Owner;

		public Material(string contents)
		{
			m_Colors["_Color"] = Color.white;
		}

		public Material(Material source)
		{
			name = source.name;
			m_Colors = new Dictionary<string, Color>(source.m_Colors);
			m_Textures = new Dictionary<string, Texture>(source.m_Textures);
			m_Offsets = new Dictionary<string, Vector2>(source.m_Offsets);
		}

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Texture mainTexture
		{
			get
			{
				Texture t;
				m_Textures.TryGetValue("_MainTex", out t);
				return t;
			}
			set { m_Textures["_MainTex"] = value; }
		}

		public bool HasProperty(string propertyName)
		{
			return m_Colors.ContainsKey(propertyName) || m_Textures.ContainsKey(propertyName) || m_Offsets.ContainsKey(propertyName);
		}

		public Color GetColor(string propertyName)
		{
			Color c;
			if (m_Colors.TryGetValue(propertyName, out c))
				return c;
			return new Color(0f, 0f, 0f, 0f);
		}

		public void SetColor(string propertyName, Color color)
		{
			m_Colors[propertyName] = color;
		}

		public void SetTextureOffset(string propertyName, Vector2 offset)
		{
			m_Offsets[propertyName] = offset;
		}
	}

	public class Texture : Object
	{
	}

	public class Texture2D : Texture
	{
		int m_Width;
		int m_Height;
		Color[] m_Pixels;

		public Texture2D(int width, int height)
		{
			m_Width = width;
			m_Height = height;
			m_Pixels = new Color[width * height];
		}

		public int width { get { return m_Width; } }
		public int height { get { return m_Height; } }

		/// <summary>
		/// miplevel is ignored and the full-size pixels come back. In Unity, higher mip levels
		/// return smaller arrays.
		/// </summary>
		public Color[] GetPixels(int miplevel)
		{
			return (Color[])m_Pixels.Clone();
		}

		public void SetPixels(Color[] colors)
		{
			m_Pixels = (Color[])colors.Clone();
		}

		// nothing is uploaded: the pixels set are already what GetPixels returns
		public void Apply()
		{
		}
	}

	public class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0];
		Vector2[] m_Uv = new Vector2[0];
		int[] m_Triangles = new int[0];

		public Vector3[] vertices
		{
			get { return (Vector3[])m_Vertices.Clone(); }
			set { m_Vertices = (Vector3[])value.Clone(); }
		}

		public Vector2[] uv
		{
			get { return (Vector2[])m_Uv.Clone(); }
			set { m_Uv = (Vector2[])value.Clone(); }
		}

		public int[] triangles
		{
			get { return (int[])m_Triangles.Clone(); }
			// Unlike Unity, which rejects triangles whose indices point past the vertex array, any
			// index array is stored as given.
			set { m_Triangles = (int[])value.Clone(); }
		}

		internal Mesh Copy()
		{
			Mesh m = new Mesh();
			m.name = name + " Instance";
			m.m_Vertices = (Vector3[])m_Vertices.Clone();
			m.m_Uv = (Vector2[])m_Uv.Clone();
			m.m_Triangles = (int[])m_Triangles.Clone();
			return m;
		}
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		bool m_Owned;

		// like Unity: the first read makes the filter's own copy of the shared mesh (or a new empty one)
		public Mesh mesh
		{
			get
			{
				if (!m_Owned || sharedMesh == null)
				{
					sharedMesh = sharedMesh == null ? new Mesh() : sharedMesh.Copy();
					m_Owned = true;
				}
				return sharedMesh;
			}
			set
			{
				sharedMesh = value;
				m_Owned = true;
			}
		}
	}

	public class Renderer : Component
	{
		bool m_Enabled = true;
		Material[] m_Materials = new Material[0];

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public bool useLightProbes;

		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set
			{
				if (m_Materials.Length == 0)
					m_Materials = new Material[1];
				m_Materials[0] = value;
			}
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])m_Materials.Clone(); }
			set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); }
		}

		// like Unity: reading material gives this renderer's own copy of the material it was given (made once)
		public Material material
		{
			get
			{
				if (m_Materials.Length == 0)
					m_Materials = new Material[1];
				Instance(0);
				return m_Materials[0];
			}
			set { sharedMaterial = value; }
		}

		public Material[] materials
		{
			get
			{
				for (int i = 0; i < m_Materials.Length; i++)
					Instance(i);
				return (Material[])m_Materials.Clone();
			}
			set { sharedMaterials = value; }
		}

		void Instance(int i)
		{
			Material source = m_Materials[i];
			if (source != null && (object)source.m_Owner == this)
				return;
			Material copy;
			if (source == null)
				copy = new Material("");
			else
			{
				copy = new Material(source);
				copy.name = source.name + " (Instance)";
			}
			copy.m_Owner = this;
			m_Materials[i] = copy;
		}

		// the unit box of the transform
		public Bounds bounds
		{
			// Unity takes these bounds from the mesh, which this stub never looks at.
			get
			{
				Bounds b = new Bounds(transform.position, Vector3.zero);
				for (int i = 0; i < 8; i++)
					b.Encapsulate(transform.TransformPoint(new Vector3((i & 1) == 0 ? -0.5f : 0.5f, (i & 2) == 0 ? -0.5f : 0.5f, (i & 4) == 0 ? -0.5f : 0.5f)));
				return b;
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
	}

	public class LineRenderer : Renderer
	{
		Vector3[] m_Positions = new Vector3[2];

		public void SetPosition(int index, Vector3 position)
		{
			if (index < 0 || index >= m_Positions.Length)
			{
				Debug.LogError("LineRenderer.SetPosition index out of bounds!");
				return;
			}
			m_Positions[index] = position;
		}
	}

	public class TextMesh : Component
	{
		public string text = "";
	}
}
