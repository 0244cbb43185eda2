// Stand-in for Easy Save 2 (ES2, ES2Data, ES2Writer): a tagged file store. A save file is one JSON
// object with a member per tag; a path is "file?tag=name" (a relative file lies in
// Application.persistentDataPath). A value is kept as JSON and read back as the type the caller asks
// for, so numbers, strings, Vector3, arrays, lists and dictionaries of plain classes survive a
// restart; a number saved as one numeric type reads back as another through Convert.ChangeType.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using UnityEngine;

public static class ES2
{
	static readonly JsonSerializerOptions options = new JsonSerializerOptions
	{
		IncludeFields = true,
		IgnoreReadOnlyProperties = true,
		NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals
	};

	public static void Init()
	{
	}

	public static void Save<T>(T value, string path) { Write(path, value); }
	public static void Save<T>(T[] value, string path) { Write(path, value); }
	public static void Save<T>(List<T> value, string path) { Write(path, value); }
	public static void Save<TKey, TValue>(Dictionary<TKey, TValue> value, string path) { Write(path, value); }

	public static T Load<T>(string path)
	{
		Split(path, out string file, out string tag);
		if (!Read(file).TryGetPropertyValue(tag ?? "", out JsonNode node))
		{
			throw new IOException("ES2: tag \"" + tag + "\" not found in " + file);
		}
		return As<T>(node);
	}

	public static ES2Data LoadAll(string file)
	{
		ES2Data data = new ES2Data();
		foreach (KeyValuePair<string, JsonNode> p in Read(Full(file)))
		{
			data.loadedData[p.Key] = p.Value;
		}
		return data;
	}

	/// <summary>The file's bytes; none when there is no file.</summary>
	public static byte[] LoadRaw(string file)
	{
		file = Full(file);
		return File.Exists(file) ? File.ReadAllBytes(file) : new byte[0];
	}

	public static void SaveRaw(byte[] bytes, string file)
	{
		file = Full(file);
		Directory.CreateDirectory(Path.GetDirectoryName(file));
		File.WriteAllBytes(file, bytes);
	}

	/// <summary>A file, or with "?tag=" one tag in it.</summary>
	public static bool Exists(string path)
	{
		Split(path, out string file, out string tag);
		return File.Exists(file) && (tag == null || Read(file).ContainsKey(tag));
	}

	/// <summary>Deletes a file, or with "?tag=" one tag in it.</summary>
	public static void Delete(string path)
	{
		Split(path, out string file, out string tag);
		if (!File.Exists(file))
		{
			return;
		}
		if (tag == null)
		{
			File.Delete(file);
			return;
		}
		JsonObject o = Read(file);
		o.Remove(tag);
		File.WriteAllText(file, o.ToJsonString());
	}

	/// <summary>A stored value (JSON from a file, or an object cached by ES2Data.Add) as T.</summary>
	internal static T As<T>(object value)
	{
		if (value is T t)
		{
			return t;
		}
		if (value is JsonNode node)
		{
			try
			{
				return node.Deserialize<T>(options);
			}
			catch (Exception) when (typeof(T).IsPrimitive && node is JsonValue v && v.TryGetValue(out double d))
			{
				return (T)Convert.ChangeType(d, typeof(T));
			}
		}
		if (value is IConvertible && typeof(T).IsPrimitive)
		{
			return (T)Convert.ChangeType(value, typeof(T));
		}
		return (T)value;
	}

	static string Full(string file)
	{
		return Path.IsPathRooted(file) ? file : Path.Combine(Application.persistentDataPath, file);
	}

	static void Split(string path, out string file, out string tag)
	{
		int q = path.IndexOf("?tag=", StringComparison.Ordinal);
		file = Full(q < 0 ? path : path.Substring(0, q));
		tag = q < 0 ? null : path.Substring(q + 5);
	}

	// A file that is not a save of this form (raw bytes from elsewhere) holds no tags.
	static JsonObject Read(string file)
	{
		if (!File.Exists(file))
		{
			return new JsonObject();
		}
		try
		{
			return JsonNode.Parse(File.ReadAllText(file)) as JsonObject ?? new JsonObject();
		}
		catch (JsonException)
		{
			return new JsonObject();
		}
	}

	static void Write(string path, object value)
	{
		Split(path, out string file, out string tag);
		if (tag == null)
		{
			throw new ArgumentException("ES2: no tag in " + path);
		}
		JsonObject o = Read(file);
		o[tag] = JsonSerializer.SerializeToNode(value, value == null ? typeof(object) : value.GetType(), options);
		Directory.CreateDirectory(Path.GetDirectoryName(file));
		File.WriteAllText(file, o.ToJsonString(options));
	}
}

/// <summary>The tags of one save file, loaded at once; Add overwrites a tag in memory only.</summary>
public class ES2Data
{
	public Dictionary<string, object> loadedData = new Dictionary<string, object>();

	public void Add(string tag, object value) { loadedData[tag] = value; }
	public bool TagExists(string tag) => loadedData.ContainsKey(tag);
	public T Load<T>(string tag) => ES2.As<T>(Get(tag));
	public T[] LoadArray<T>(string tag) => ES2.As<T[]>(Get(tag));
	public List<T> LoadList<T>(string tag) => ES2.As<List<T>>(Get(tag));
	public Dictionary<TKey, TValue> LoadDictionary<TKey, TValue>(string tag) => ES2.As<Dictionary<TKey, TValue>>(Get(tag));

	object Get(string tag)
	{
		if (!loadedData.TryGetValue(tag, out object value))
		{
			throw new KeyNotFoundException("ES2: tag \"" + tag + "\" not loaded");
		}
		return value;
	}
}

/// <summary>Only a field type in the callers.</summary>
public class ES2Writer
{
}
