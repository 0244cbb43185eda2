// Stand-in for the PixelCrushers Dialogue System's Lua layer: Lua (Run, RegisterFunction, Result),
// DialogueLua, QuestLog and QuestState, PersistentDataManager and DatabaseResetOptions, SymbolExtensions.
// Lua runs on MoonSharp. The environment holds the Dialogue System's tables Variable, Actor, Item (quests;
// Quest names the same table) and Conversation, filled from the dialogue database. A quest's state is
// Item["Name"].State ("unassigned", "active", "success", "failure", "abandoned"); its entries are 1-based:
// Entry_N (text) and Entry_N_State, with Entry_Count. Cleared on Engine.ResetHooks.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;
using MoonSharp.Interpreter;
using UnityEngine;

namespace PixelCrushers.DialogueSystem
{
	public static class Lua
	{
		static Script env;

		static Lua()
		{
			Engine.ResetHooks += () => env = null;
			// MoonSharp takes this assembly's UnityEngine types for Unity and prints an error while it sets
			// up a Unity script loader; that output is dropped.
			TextWriter output = Console.Out;
			Console.SetOut(TextWriter.Null);
			try
			{
				RuntimeHelpers.RunClassConstructor(typeof(Script).TypeHandle);
			}
			finally
			{
				Console.SetOut(output);
			}
		}

		/// <summary>The result of a Lua call: the first value returned, nil when none.</summary>
		public struct Result
		{
			readonly DynValue value;

			public Result(DynValue value)
			{
				this.value = value != null && value.Type == DataType.Tuple ? (value.Tuple.Length > 0 ? value.Tuple[0] : DynValue.Nil) : value;
			}

			public bool isNil => value == null || value.IsNil();
			public string AsString => isNil ? string.Empty : value.Type == DataType.Boolean ? (value.Boolean ? "true" : "false") : value.CastToString() ?? value.ToPrintString();
			public bool AsBool => !isNil && (value.Type == DataType.Boolean ? value.Boolean : value.Type == DataType.Number ? value.Number != 0 : string.Equals(AsString, "true", StringComparison.OrdinalIgnoreCase));
			public float AsFloat => (float)Number;
			public int AsInt => (int)Number;
			internal double Number => isNil ? 0 : value.Type == DataType.Number ? value.Number : double.TryParse(AsString, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? d : 0;
			public override string ToString() => AsString;
		}

		internal static Script Environment
		{
			get
			{
				if (env == null)
				{
					env = new Script(CoreModules.Preset_Default);
					AddQuestFunctions();
					ResetTables();
				}
				return env;
			}
		}

		/// <summary>Runs Lua code; errors are logged as warnings and give a nil result.</summary>
		public static Result Run(string luaCode, bool debug = false, bool allowExceptions = false)
		{
			if (string.IsNullOrWhiteSpace(luaCode)) return new Result(DynValue.Nil);
			try
			{
				if (debug) Debug.Log(DialogueDebug.Prefix + ": Lua(" + luaCode + ")");
				return new Result(Environment.DoString(luaCode));
			}
			catch (Exception e)
			{
				if (allowExceptions) throw;
				Exception inner = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
				string message = inner is InterpreterException ie ? ie.DecoratedMessage ?? ie.Message : inner.GetType().Name + ": " + inner.Message;
				if (DialogueDebug.LogWarnings) Debug.LogWarning(DialogueDebug.Prefix + ": Lua code '" + luaCode + "' threw exception '" + message + "'");
				return new Result(DynValue.Nil);
			}
		}

		/// <summary>A Dialogue System condition: empty is true.</summary>
		internal static bool IsTrue(string condition) => string.IsNullOrWhiteSpace(condition) || Run("return " + condition).AsBool;

		/// <summary>Makes a C# method callable from Lua under the name; Lua numbers and strings are converted to its parameters.</summary>
		public static void RegisterFunction(string functionName, object target, MethodInfo method)
		{
			if (method == null)
			{
				if (DialogueDebug.LogWarnings) Debug.LogWarning(DialogueDebug.Prefix + ": Can't register Lua function " + functionName + "(): no such method");
				return;
			}
			Environment.Globals.Set(functionName, DynValue.NewCallback((context, args) => Call(target, method, args), functionName));
		}

		public static void UnregisterFunction(string functionName)
		{
			if (env != null) env.Globals.Remove(functionName);
		}

		static DynValue Call(object target, MethodInfo method, CallbackArguments args)
		{
			ParameterInfo[] ps = method.GetParameters();
			object[] values = new object[ps.Length];
			for (int i = 0; i < ps.Length; i++)
			{
				Result a = new Result(i < args.Count ? args[i] : DynValue.Nil);
				Type t = ps[i].ParameterType;
				if (t == typeof(string)) values[i] = a.isNil ? null : a.AsString;
				else if (t == typeof(bool)) values[i] = a.AsBool;
				else if (t == typeof(float) || t == typeof(double)) values[i] = Convert.ChangeType(a.Number, t);
				else if (t.IsPrimitive) values[i] = Convert.ChangeType(Math.Truncate(a.Number), t);
				else values[i] = a.isNil ? null : (i < args.Count ? args[i].ToObject() : null);
			}
			return ToLua(method.Invoke(method.IsStatic ? null : target, values));
		}

		internal static DynValue ToLua(object value)
		{
			switch (value)
			{
				case null: return DynValue.Nil;
				case DynValue d: return d;
				case bool b: return DynValue.NewBoolean(b);
				case string s: return DynValue.NewString(s);
				case JsonElement j:
					switch (j.ValueKind)
					{
						case JsonValueKind.String: return DynValue.NewString(j.GetString());
						case JsonValueKind.Number: return DynValue.NewNumber(j.GetDouble());
						case JsonValueKind.True: return DynValue.True;
						case JsonValueKind.False: return DynValue.False;
						default: return DynValue.Nil;
					}
				case IConvertible c when !(value is char) && !(value is DateTime): return DynValue.NewNumber(c.ToDouble(CultureInfo.InvariantCulture));
				default: return DynValue.NewString(value.ToString());
			}
		}

		/// <summary>Sets Variable, Actor, Item/Quest and Conversation back to the database's initial values.</summary>
		internal static void ResetTables()
		{
			Script s = Environment;
			DialogueDatabase db = DialogueManager.MasterDatabase;
			Table variables = new Table(s);
			variables.Set("Alert", DynValue.NewString(""));
			foreach (KeyValuePair<string, object> v in db.variables) variables.Set(DialogueLua.Index(v.Key), ToLua(v.Value));
			Table actors = new Table(s);
			foreach (Actor a in db.actors)
			{
				Table t = Fields(s, a.fields);
				t.Set("Name", DynValue.NewString(a.name));
				t.Set("IsPlayer", DynValue.NewBoolean(a.isPlayer));
				actors.Set(DialogueLua.Index(a.name), DynValue.NewTable(t));
			}
			Table items = new Table(s);
			foreach (Item item in db.items)
			{
				Table t = Fields(s, item.fields);
				t.Set("Name", DynValue.NewString(item.name));
				if (t.Get("State").IsNil()) t.Set("State", DynValue.NewString("unassigned"));
				t.Set("Entry_Count", DynValue.NewNumber(item.entries.Count));
				for (int i = 0; i < item.entries.Count; i++)
				{
					t.Set("Entry_" + (i + 1), DynValue.NewString(item.entries[i].text ?? ""));
					t.Set("Entry_" + (i + 1) + "_State", DynValue.NewString(item.entries[i].state ?? "unassigned"));
				}
				items.Set(DialogueLua.Index(item.name), DynValue.NewTable(t));
			}
			Table conversations = new Table(s);
			foreach (Conversation c in db.conversations)
			{
				Table t = new Table(s);
				t.Set("Title", DynValue.NewString(c.title));
				conversations.Set(c.id, DynValue.NewTable(t));
			}
			s.Globals.Set("Variable", DynValue.NewTable(variables));
			s.Globals.Set("Actor", DynValue.NewTable(actors));
			s.Globals.Set("Item", DynValue.NewTable(items));
			s.Globals.Set("Quest", DynValue.NewTable(items));
			s.Globals.Set("Conversation", DynValue.NewTable(conversations));
		}

		static Table Fields(Script s, Dictionary<string, object> fields)
		{
			Table t = new Table(s);
			if (fields != null) foreach (KeyValuePair<string, object> f in fields) t.Set(DialogueLua.Index(f.Key), ToLua(f.Value));
			return t;
		}

		// The Dialogue System's own quest functions for conditions and scripts.
		static void AddQuestFunctions()
		{
			Func<CallbackArguments, int, Result> arg = (a, i) => new Result(i < a.Count ? a[i] : DynValue.Nil);
			env.Globals.Set("CurrentQuestState", DynValue.NewCallback((c, a) =>
				DynValue.NewString(QuestLog.StateName(QuestLog.GetQuestState(arg(a, 0).AsString)))));
			env.Globals.Set("CurrentQuestEntryState", DynValue.NewCallback((c, a) =>
				DynValue.NewString(QuestLog.StateName(QuestLog.GetQuestEntryState(arg(a, 0).AsString, arg(a, 1).AsInt)))));
			env.Globals.Set("SetQuestState", DynValue.NewCallback((c, a) =>
			{
				QuestLog.SetQuestState(arg(a, 0).AsString, QuestLog.StringToState(arg(a, 1).AsString));
				return DynValue.Nil;
			}));
			env.Globals.Set("SetQuestEntryState", DynValue.NewCallback((c, a) =>
			{
				QuestLog.SetQuestEntryState(arg(a, 0).AsString, arg(a, 1).AsInt, QuestLog.StringToState(arg(a, 2).AsString));
				return DynValue.Nil;
			}));
		}
	}

	public static class DialogueLua
	{
		/// <summary>A name as a Lua table key: characters other than letters, digits and '_' become '_'.</summary>
		internal static string Index(string name)
		{
			if (string.IsNullOrEmpty(name)) return string.Empty;
			StringBuilder sb = new StringBuilder(name);
			for (int i = 0; i < sb.Length; i++) if (!char.IsLetterOrDigit(sb[i]) && sb[i] != '_') sb[i] = '_';
			return sb.ToString();
		}

		internal static Table Tab(string name)
		{
			DynValue t = Lua.Environment.Globals.Get(name);
			if (t.Type == DataType.Table) return t.Table;
			Table created = new Table(Lua.Environment);
			Lua.Environment.Globals.Set(name, DynValue.NewTable(created));
			return created;
		}

		public static void SetVariable(string variable, object value)
		{
			Tab("Variable").Set(Index(variable), Lua.ToLua(value));
		}

		public static Lua.Result GetVariable(string variable) => new Lua.Result(Tab("Variable").Get(Index(variable)));

		public static Lua.Result GetQuestField(string questName, string fieldName)
		{
			DynValue quest = Tab("Item").Get(Index(questName));
			return new Lua.Result(quest.Type == DataType.Table ? quest.Table.Get(Index(fieldName)) : DynValue.Nil);
		}

		public static void SetQuestField(string questName, string fieldName, object value)
		{
			Table items = Tab("Item");
			DynValue quest = items.Get(Index(questName));
			if (quest.Type != DataType.Table)
			{
				quest = DynValue.NewTable(Lua.Environment);
				quest.Table.Set("Name", DynValue.NewString(questName));
				items.Set(Index(questName), quest);
			}
			quest.Table.Set(Index(fieldName), Lua.ToLua(value));
		}
	}

	/// <summary>
	/// The Dialogue System's QuestState also has Grantable and ReturnToNPC. This one stops at
	/// Abandoned, so StringToState turns those state names into Unassigned.
	/// </summary>
	[Flags]
	public enum QuestState { Unassigned = 1, Active = 2, Success = 4, Failure = 8, Abandoned = 16 }

	public static class QuestLog
	{
		internal static string StateName(QuestState state) => state.ToString().ToLowerInvariant();

		internal static QuestState StringToState(string s)
		{
			if (string.Equals(s, "done", StringComparison.OrdinalIgnoreCase)) return QuestState.Success;
			return Enum.TryParse(s, true, out QuestState q) && Enum.IsDefined(typeof(QuestState), q) ? q : QuestState.Unassigned;
		}

		public static QuestState GetQuestState(string questName) => StringToState(DialogueLua.GetQuestField(questName, "State").AsString);

		public static void SetQuestState(string questName, QuestState state)
		{
			DialogueLua.SetQuestField(questName, "State", StateName(state));
			DialogueManager.SendUpdateTracker();
		}

		public static bool IsQuestActive(string questName) => GetQuestState(questName) == QuestState.Active;

		public static int GetQuestEntryCount(string questName) => DialogueLua.GetQuestField(questName, "Entry_Count").AsInt;

		/// <summary>Entry text (1-based), with its markup parsed.</summary>
		public static string GetQuestEntry(string questName, int entryNumber) => FormattedText.Parse(DialogueLua.GetQuestField(questName, "Entry_" + entryNumber).AsString).text;

		public static QuestState GetQuestEntryState(string questName, int entryNumber) => StringToState(DialogueLua.GetQuestField(questName, "Entry_" + entryNumber + "_State").AsString);

		public static void SetQuestEntryState(string questName, int entryNumber, QuestState state)
		{
			DialogueLua.SetQuestField(questName, "Entry_" + entryNumber + "_State", StateName(state));
			DialogueManager.SendUpdateTracker();
		}

		/// <summary>The names of the quests (items not marked Is_Item) whose state is one of the flags, sorted by name.</summary>
		public static string[] GetAllQuests(QuestState flags)
		{
			List<string> names = new List<string>();
			foreach (TablePair p in DialogueLua.Tab("Item").Pairs)
			{
				if (p.Value.Type != DataType.Table || new Lua.Result(p.Value.Table.Get("Is_Item")).AsBool) continue;
				if ((StringToState(new Lua.Result(p.Value.Table.Get("State")).AsString) & flags) == 0) continue;
				DynValue name = p.Value.Table.Get("Name");
				names.Add(name.IsNil() ? new Lua.Result(p.Key).AsString : new Lua.Result(name).AsString);
			}
			names.Sort(StringComparer.Ordinal);
			return names.ToArray();
		}
	}

	public enum DatabaseResetOptions { RevertToDefault, KeepAllLoaded }

	public static class PersistentDataManager
	{
		static readonly string[] SavedTables = { "Variable", "Item", "Actor" };

		/// <summary>Lua code that restores the Variable, Item and Actor tables field by field.</summary>
		public static string GetSaveData()
		{
			StringBuilder sb = new StringBuilder();
			foreach (string table in SavedTables)
			{
				foreach (TablePair p in DialogueLua.Tab(table).Pairs.OrderBy(p => p.Key.ToPrintString(), StringComparer.Ordinal))
				{
					string key = table + "[" + Literal(p.Key) + "]";
					if (p.Value.Type == DataType.Table)
					{
						sb.Append(key).Append(" = ").Append(key).Append(" or {}; ");
						foreach (TablePair f in p.Value.Table.Pairs.OrderBy(f => f.Key.ToPrintString(), StringComparer.Ordinal))
							if (Literal(f.Value) != null) sb.Append(key).Append('[').Append(Literal(f.Key)).Append("] = ").Append(Literal(f.Value)).Append("; ");
					}
					else if (Literal(p.Value) != null) sb.Append(key).Append(" = ").Append(Literal(p.Value)).Append("; ");
				}
				sb.Append('\n');
			}
			return sb.ToString();
		}

		static string Literal(DynValue v)
		{
			switch (v.Type)
			{
				case DataType.String:
					return "\"" + v.String.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n").Replace("\r", "\\r").Replace("\0", "\\0") + "\"";
				case DataType.Number: return v.Number.ToString("R", CultureInfo.InvariantCulture);
				case DataType.Boolean: return v.Boolean ? "true" : "false";
				default: return null;
			}
		}

		/// <summary>Resets the tables to the database's values (RevertToDefault), then runs the save data.</summary>
		public static void ApplySaveData(string saveData, DatabaseResetOptions databaseResetOptions = DatabaseResetOptions.RevertToDefault)
		{
			if (databaseResetOptions == DatabaseResetOptions.RevertToDefault) Lua.ResetTables();
			if (!string.IsNullOrEmpty(saveData)) Lua.Run(saveData);
			DialogueManager.SendUpdateTracker();
		}

		public static void Record()
		{
			Engine.SendToAll("OnRecordPersistentData", null);
		}

		public static void Apply()
		{
			Engine.SendToAll("OnApplyPersistentData", null);
		}

		public static void LevelWillBeUnloaded()
		{
			Engine.SendToAll("OnLevelWillBeUnloaded", null);
		}
	}

	public static class SymbolExtensions
	{
		/// <summary>The method that the lambda's body calls, e.g. GetMethodInfo(() => sqrt(0)).</summary>
		public static MethodInfo GetMethodInfo(Expression<Action> expression) => ((MethodCallExpression)expression.Body).Method;
	}
}
