// Stands in for the Unity engine: UnityEngine.Resources, assets read from files under a folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	public static class Resources
	{
		/// <summary>The folder that Load reads from; default: Resources beside the running program.</summary>
		public static string root = Path.Combine(AppContext.BaseDirectory, "Resources");

		static readonly Dictionary<string, TextAsset> s_Loaded = new Dictionary<string, TextAsset>();

		/// <summary>A file under root by its path without extension (any extension), as a TextAsset; null when none is there.</summary>
		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static Object Load(string path, Type systemTypeInstance)
		{
			if (path == null || systemTypeInstance == null) return null;
			if (typeof(ScriptableObject).IsAssignableFrom(systemTypeInstance)) return LoadAsset(path, systemTypeInstance);
			if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) return null;
			string file = FindFile(path);
			return file == null ? null : LoadFile(file);
		}

		static readonly Dictionary<string, ScriptableObject> s_Assets = new Dictionary<string, ScriptableObject>();

		/// <summary>
		/// A script's data object from its file (any extension): a JSON object whose members set the
		/// public fields of the same names. Kept for the next Load; null when no file is there.
		/// </summary>
		static ScriptableObject LoadAsset(string path, Type type)
		{
			string file = FindFile(path);
			if (file == null) return null;
			ScriptableObject asset;
			if (s_Assets.TryGetValue(file, out asset) && asset != null && type.IsInstanceOfType(asset)) return asset;
			asset = (ScriptableObject)Activator.CreateInstance(type);
			JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
			using (JsonDocument json = JsonDocument.Parse(File.ReadAllText(file)))
				foreach (JsonProperty member in json.RootElement.EnumerateObject())
				{
					FieldInfo field = type.GetField(member.Name, BindingFlags.Public | BindingFlags.Instance);
					if (field != null) field.SetValue(asset, member.Value.Deserialize(field.FieldType, options));
				}
			asset.EngineCreated();
			s_Assets[file] = asset;
			return asset;
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }

		/// <summary>Every file in the folder under root and its subfolders (or the one file of that path).</summary>
		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			List<Object> result = new List<Object>();
			if (path == null || systemTypeInstance == null || !systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) return result.ToArray();
			string dir = Path.Combine(root, path.Trim('/', '\\'));
			if (Directory.Exists(dir))
			{
				List<string> files = new List<string>(Directory.GetFiles(dir, "*", SearchOption.AllDirectories));
				files.Sort(StringComparer.Ordinal);
				foreach (string f in files)
					if (!f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase)) result.Add(LoadFile(f));
			}
			else
			{
				string file = FindFile(path);
				if (file != null) result.Add(LoadFile(file));
			}
			return result.ToArray();
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			return Array.ConvertAll(LoadAll(path, typeof(T)), o => (T)o);
		}

		/// <summary>Loaded assets are kept for the next Load; this lets them go.</summary>
		public static AsyncOperation UnloadUnusedAssets()
		{
			s_Loaded.Clear();
			AsyncOperation op = new AsyncOperation();
			op.Complete();
			return op;
		}

		/// <summary>Every live object of the type, inactive ones too.</summary>
		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			return EngineLoop.FindObjects(type, true);
		}

		public static T[] FindObjectsOfTypeAll<T>() where T : Object
		{
			return Array.ConvertAll(FindObjectsOfTypeAll(typeof(T)), o => (T)o);
		}

		static string FindFile(string path)
		{
			string full = Path.Combine(root, path.Trim('/', '\\'));
			string dir = Path.GetDirectoryName(full);
			string name = Path.GetFileName(full);
			if (dir == null || !Directory.Exists(dir) || name.Length == 0) return null;
			List<string> candidates = new List<string>(Directory.GetFiles(dir, name + ".*"));
			candidates.RemoveAll(f => f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase) || Path.GetFileNameWithoutExtension(f) != name);
			if (candidates.Count == 0 && File.Exists(full)) candidates.Add(full);
			if (candidates.Count == 0) return null;
			candidates.Sort(StringComparer.Ordinal);
			return candidates[0];
		}

		static TextAsset LoadFile(string file)
		{
			TextAsset asset;
			if (s_Loaded.TryGetValue(file, out asset) && asset != null) return asset;
			asset = new TextAsset(Path.GetFileNameWithoutExtension(file), File.ReadAllBytes(file));
			s_Loaded[file] = asset;
			return asset;
		}
	}
}
