// Stand-in for UnityEngine.Resources: loads the files of the Resources folders under <SWAT_ROOT or the Program.csproj folder>/src.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public sealed class Resources
	{
		// lower-case path below a Resources folder, extension dropped -> the files with that path
		static Dictionary<string, List<string>> s_Index;
		static Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			List<string> files;
			if (!Index.TryGetValue(path.Replace('\\', '/').ToLowerInvariant(), out files))
				return null;
			foreach (string file in files)
			{
				Object asset = LoadFile(file);
				if (systemTypeInstance.IsInstanceOfType(asset))
					return asset;
				GameObject go = asset as GameObject;
				if (go != null && typeof(Component).IsAssignableFrom(systemTypeInstance))
				{
					Component c = go.GetComponent(systemTypeInstance);
					if (c != null)
						return c;
				}
			}
			return null;
		}

		internal static IEnumerable<Object> LoadedAssets()
		{
			return s_Loaded.Values;
		}

		internal static void Reset()
		{
			s_Index = null;
			s_Loaded.Clear();
		}

		static Object LoadFile(string file)
		{
			Object asset;
			if (s_Loaded.TryGetValue(file, out asset))
				return asset;
			string name = Path.GetFileNameWithoutExtension(file);
			switch (Path.GetExtension(file).ToLowerInvariant())
			{
				case ".prefab":
					asset = PrefabLoader.Load(file);
					break;
				// Images, materials and audio files are not read here: each becomes a blank 1x1
				// Texture2D, a plain Material or an empty AudioClip, whereas Unity loads their
				// contents.
				case ".png":
				case ".jpg":
				case ".jpeg":
				case ".tga":
				case ".psd":
					asset = new Texture2D(1, 1);
					break;
				case ".mat":
					asset = new Material("");
					break;
				case ".wav":
				case ".ogg":
				case ".mp3":
					asset = new AudioClip();
					break;
				default:
					asset = new TextAsset(name, File.ReadAllBytes(file));
					break;
			}
			if (!(asset is GameObject))
				asset.name = name;
			s_Loaded[file] = asset;
			return asset;
		}

		static Dictionary<string, List<string>> Index
		{
			get
			{
				if (s_Index == null)
					s_Index = BuildIndex(Path.Combine(RootFolder(), "src"));
				return s_Index;
			}
		}

		static Dictionary<string, List<string>> BuildIndex(string src)
		{
			Dictionary<string, List<string>> index = new Dictionary<string, List<string>>();
			foreach (string folder in Directory.GetDirectories(src, "Resources", SearchOption.AllDirectories))
			{
				foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
				{
					string ext = Path.GetExtension(file);
					if (ext == ".cs" || ext == ".meta")
						continue;
					string relative = Path.GetRelativePath(folder, file).Replace('\\', '/');
					string key = relative.Substring(0, relative.Length - ext.Length).ToLowerInvariant();
					List<string> files;
					if (!index.TryGetValue(key, out files))
					{
						files = new List<string>();
						index[key] = files;
					}
					files.Add(file);
				}
			}
			foreach (List<string> files in index.Values)
				files.Sort(StringComparer.Ordinal);
			return index;
		}

		static string RootFolder()
		{
			string root = Environment.GetEnvironmentVariable("SWAT_ROOT");
			if (!string.IsNullOrEmpty(root))
				return root;
			for (DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
			{
				if (File.Exists(Path.Combine(dir.FullName, "Program.csproj")))
					return dir.FullName;
			}
			throw new InvalidOperationException("Resources: set SWAT_ROOT, or run from below the folder holding Program.csproj");
		}
	}
}
