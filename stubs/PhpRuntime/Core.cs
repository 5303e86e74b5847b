// Stand-in for the PHP runtime (PHP.Core) that the compiled scripts call: script contexts, the argument
// stack, PHP values and their conversions. Written from the scripts' calls; only what they use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using PHP.Core.Reflection;

namespace PHP.Core
{
	public delegate object MainRoutineDelegate(ScriptContext context, Dictionary<string, object> locals, DObject self, DTypeDesc includer, bool handle);

	public interface IPhpScript { }

	public enum CopyReason { Unknown, Assigned, PassedByCopy }

	[Flags]
	public enum ResolveTypeFlags { UseAutoload = 1, ThrowErrors = 2 }

	public sealed class ImplementsTypeAttribute : Attribute { }

	public class PhpReference
	{
		public object value;
		public PhpReference() { }
		public PhpReference(object value) { this.value = value; }
		public object Value { get { return value; } set { this.value = value; } }
	}

	public class PhpSmartReference : PhpReference { }

	public class PhpResource
	{
		internal readonly TextReader Reader;
		internal PhpResource(TextReader reader) { Reader = reader; }
	}

	public sealed class NamingContext
	{
		internal readonly string[] Prefixes;
		public NamingContext(string[] prefixes) { Prefixes = prefixes; }
	}

	/// <summary>Argument frames of PHP calls; the callee reads its frame and removes it.</summary>
	public sealed class PhpStack
	{
		private readonly List<object[]> frames = new List<object[]>();
		internal PhpStack(ScriptContext context) { Context = context; }
		public string CalleeName { get; set; }
		public ScriptContext Context { get; private set; }
		public void AddFrame(params object[] args) { frames.Add(args); }
		public void RemoveFrame() { frames.RemoveAt(frames.Count - 1); }

		/// <summary>Argument i (1-based) of the top frame; a missing argument is null.</summary>
		public object PeekValue(int i)
		{
			object[] frame = frames[frames.Count - 1];
			object value = i <= frame.Length ? frame[i - 1] : null;
			return value is PhpReference r ? r.value : value;
		}

		internal object[] PopFrame()
		{
			object[] frame = frames[frames.Count - 1];
			RemoveFrame();
			return frame;
		}
	}

	/// <summary>Functions and types declared for the whole application; names are case-insensitive.</summary>
	public sealed class ApplicationContext
	{
		public static readonly ApplicationContext Default = new ApplicationContext();
		internal readonly Dictionary<string, RoutineDelegate> Functions = new Dictionary<string, RoutineDelegate>(StringComparer.OrdinalIgnoreCase);
		internal readonly Dictionary<string, DTypeDesc> Types = new Dictionary<string, DTypeDesc>(StringComparer.OrdinalIgnoreCase);
		public void DeclareFunction(RoutineDelegate routine, string name, PhpMemberAttributes attributes) { Functions[name] = routine; }
		public void DeclareType(PhpTypeDesc type, string name) { Types[name] = type; }
	}

	public sealed class ScriptContext
	{
		[ThreadStatic]
		private static ScriptContext current;
		private readonly ApplicationContext declared = new ApplicationContext();
		private PhpResource stdin;

		private ScriptContext() { Stack = new PhpStack(this); Output = Console.Out; }

		/// <summary>The context of this thread, made on first use.</summary>
		public static ScriptContext CurrentContext { get { return current ?? (current = new ScriptContext()); } }
		public TextWriter Output { get; set; }
		public PhpStack Stack { get; private set; }

		public void Echo(object value) { Output.Write(Convert.ObjectToString(value)); }

		public void DeclareFunction(RoutineDelegate routine, string name, PhpMemberAttributes attributes) { declared.DeclareFunction(routine, name, attributes); }

		public object IncludeScript(string path, Type scriptType)
		{
			var main = (MainRoutineDelegate)Delegate.CreateDelegate(typeof(MainRoutineDelegate), scriptType, "Main");
			return main(this, new Dictionary<string, object>(), null, null, true);
		}

		/// <summary>Calls a declared function with the given arguments; an unknown name is a fatal error.</summary>
		public PhpReference Call(string name, params object[] args)
		{
			if (!declared.Functions.TryGetValue(name, out RoutineDelegate routine) && !ApplicationContext.Default.Functions.TryGetValue(name, out routine))
				throw new PhpException("Call to undefined function " + name + "()");
			Stack.AddFrame(args);
			return new PhpReference(routine(null, Stack));
		}

		public object GetConstantValue(string name)
		{
			return name == "STDIN" ? stdin ?? (stdin = new PhpResource(Console.In)) : null;
		}

		/// <summary>Runs a script's main routine in a new context of this thread; a fatal error ends it with its message.</summary>
		public static void RunApplication(MainRoutineDelegate main, string path, string sourceRoot)
		{
			ScriptContext context = current = new ScriptContext();
			try
			{
				main(context, new Dictionary<string, object>(), null, null, true);
			}
			catch (PhpException e)
			{
				context.Output.Write("\nFatal error: " + e.Message + "\n");
			}
			context.Output.Flush();
		}

		public static void RunApplication(RoutineDelegate main, string path, string sourceRoot)
		{
			RunApplication((context, locals, self, includer, handle) => { context.Stack.AddFrame(); return main(null, context.Stack); }, path, sourceRoot);
		}
	}

	/// <summary>A fatal PHP error; the static members report warnings on the current output and return.</summary>
	public class PhpException : Exception
	{
		public PhpException(string message) : base(message) { }

		internal static void Warning(string message) { ScriptContext.CurrentContext.Output.Write("\nWarning: " + message + "\n"); }

		public static void InvalidImplicitCast(object value, string type, string function)
		{
			Warning(function + "() expects " + type + ", " + (value == null ? "null" : value.GetType().Name) + " given");
		}

		public static void InvalidForeachArgument() { Warning("Invalid argument supplied for foreach()"); }

		public static void PropertyTypeMismatch(string className, string propertyName)
		{
			Warning("Cannot assign a value of another type to " + className + "::$" + propertyName);
		}
	}

	public interface IPhpEnumerable
	{
		IDictionaryEnumerator GetForeachEnumerator(bool keyed, bool aliasedValues, DTypeDesc caller);
	}

	/// <summary>PHP's ordered array; integer keys and strings that spell them are one key.</summary>
	public class PhpArray : IPhpEnumerable, IEnumerable
	{
		private readonly OrderedDictionary items = new OrderedDictionary();
		private int nextIndex;

		public PhpArray(int intCapacity, int stringCapacity) { }
		public int Count { get { return items.Count; } }
		public object this[object key] { get { return items[Key(key)]; } }
		internal bool ContainsKey(object key) { return items.Contains(Key(key)); }
		public void Add(object value) { SetArrayItem(value); }
		public void SetArrayItem(object value) { Add(nextIndex, value); }

		public void Add(object key, object value)
		{
			key = Key(key);
			items[key] = value;
			if (key is int i && i >= nextIndex) nextIndex = i + 1;
		}

		public IDictionaryEnumerator GetForeachEnumerator(bool keyed, bool aliasedValues, DTypeDesc caller) { return items.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }

		private static object Key(object key)
		{
			if (key is string s)
				return int.TryParse(s, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out int i) && i.ToString(CultureInfo.InvariantCulture) == s ? (object)i : s;
			return key == null ? "" : (object)(int)System.Convert.ToDouble(key, CultureInfo.InvariantCulture);
		}
	}

	public static class PhpVariable
	{
		/// <summary>Arrays are values in PHP: they are copied, with the arrays inside them; other values pass as they are.</summary>
		public static object Copy(object value, CopyReason reason)
		{
			if (!(value is PhpArray array)) return value;
			var copy = new PhpArray(0, 0);
			for (IDictionaryEnumerator e = array.GetForeachEnumerator(true, false, null); e.MoveNext(); )
				copy.Add(e.Key, Copy(e.Value, reason));
			return copy;
		}
	}

	public static class Convert
	{
		private static readonly Regex numericPrefix = new Regex(@"^\s*[+-]?(\d+(\.\d*)?|\.\d+)([eE][+-]?\d+)?");

		/// <summary>PHP's string form: null and false give "", true gives "1", numbers in the invariant culture.</summary>
		public static string ObjectToString(object value)
		{
			value = ClrObject.Unwrap(value);
			if (value == null || false.Equals(value)) return "";
			if (true.Equals(value)) return "1";
			if (value is double d) return d.ToString("G14", CultureInfo.InvariantCulture);
			if (value is PhpArray) return "Array";
			return System.Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		/// <summary>PHP's number form: a long, or a double where the value has a fraction or exponent.</summary>
		internal static object ObjectToNumber(object value)
		{
			value = ClrObject.Unwrap(value);
			if (value is double) return value;
			if (value is string s)
			{
				string number = numericPrefix.Match(s).Value;
				if (long.TryParse(number, NumberStyles.AllowLeadingWhite | NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out long l)) return l;
				return number.Length == 0 ? 0L : (object)double.Parse(number, NumberStyles.Float, CultureInfo.InvariantCulture);
			}
			return value == null ? 0L : System.Convert.ToInt64(value, CultureInfo.InvariantCulture);
		}

		/// <summary>PHP's truth: null, false, 0, 0.0, "", "0" and an empty array are false.</summary>
		public static bool ObjectToBoolean(object value)
		{
			value = ClrObject.Unwrap(value);
			if (value is string s) return s != "" && s != "0";
			if (value is PhpArray a) return a.Count > 0;
			if (value is bool || value is int || value is long || value is double) return System.Convert.ToDouble(value) != 0;
			return value != null;
		}

		public static string TryObjectToString(object value, out bool success)
		{
			value = ClrObject.Unwrap(value);
			success = value == null || ClrObject.IsScalar(value);
			return success ? ObjectToString(value) : null;
		}

		public static T TryObjectToStruct<T>(object value, out bool success) where T : struct
		{
			value = ClrObject.Unwrap(value);
			success = value is T;
			return success ? (T)value : default(T);
		}

		/// <summary>
		/// Resolves a type name (":::" for "."), as given and then behind each prefix of the naming context:
		/// first among the declared types, then among the loaded assemblies.
		/// </summary>
		public static DTypeDesc ObjectToTypeDesc(object name, ResolveTypeFlags flags, DTypeDesc caller, ScriptContext context, NamingContext naming)
		{
			if (name is DTypeDesc desc) return desc;
			string given = ObjectToString(name);
			var names = new List<string> { given };
			foreach (string prefix in naming == null ? new string[0] : naming.Prefixes) names.Add(prefix + given);
			foreach (string candidate in names)
			{
				if (ApplicationContext.Default.Types.TryGetValue(candidate, out desc)) return desc;
				foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
				{
					Type type = assembly.GetType(candidate.Replace(":::", "."), false, true);
					if (type != null) return DTypeDesc.Create(type.TypeHandle);
				}
			}
			if ((flags & ResolveTypeFlags.ThrowErrors) != 0) throw new PhpException("Class '" + given + "' not found");
			return null;
		}
	}

	public class PhpObject : DObject
	{
		public PhpObject(ScriptContext context, bool newInstance) { }
		protected PhpObject(SerializationInfo info, StreamingContext context) { }
	}
}
