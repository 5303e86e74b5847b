// Stand-in for the PHP runtime's type descriptors and objects (PHP.Core.Reflection, PHP.Core.Emit) and the
// library functions (PHP.Library) that the compiled scripts call. Written from the scripts' calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using PHP.Core;
using PHP.Core.Emit;

namespace PHP.Core.Reflection
{
	public delegate object RoutineDelegate(object instance, PhpStack stack);

	[Flags]
	public enum PhpMemberAttributes { Public = 1, Static = 2, Constructor = 4 }

	/// <summary>The descriptor of a type, one per type.</summary>
	public class DTypeDesc
	{
		private static readonly Dictionary<Type, DTypeDesc> descs = new Dictionary<Type, DTypeDesc>();
		internal Type RealType { get; private set; }

		/// <summary>A compiled PHP class (one with __PopulateTypeDesc) gets a PhpTypeDesc filled with its members.</summary>
		public static DTypeDesc Create(RuntimeTypeHandle handle)
		{
			lock (descs)
			{
				Type type = Type.GetTypeFromHandle(handle);
				if (descs.TryGetValue(type, out DTypeDesc desc)) return desc;
				MethodInfo populate = type.GetMethod("__PopulateTypeDesc", BindingFlags.NonPublic | BindingFlags.Static);
				desc = populate == null ? new DTypeDesc() : new PhpTypeDesc();
				desc.RealType = type;
				descs[type] = desc;
				populate?.Invoke(null, new object[] { desc });
				return desc;
			}
		}
	}

	public class PhpTypeDesc : DTypeDesc
	{
		// Methods under "name()", properties under "name" with their getter and setter.
		private readonly Dictionary<string, object> members = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

		public static new PhpTypeDesc Create(RuntimeTypeHandle handle) { return (PhpTypeDesc)DTypeDesc.Create(handle); }
		public void AddMethod(string name, PhpMemberAttributes attributes, RoutineDelegate routine) { members[name + "()"] = routine; }
		public void AddProperty(string name, PhpMemberAttributes attributes, GetterDelegate getter, SetterDelegate setter) { members[name] = new Delegate[] { getter, setter }; }

		/// <summary>The PHP member registered for the type or its nearest base type, or null.</summary>
		internal static object Find(Type type, string key)
		{
			for (; type != null; type = type.BaseType)
				if (DTypeDesc.Create(type.TypeHandle) is PhpTypeDesc desc && desc.members.TryGetValue(key, out object member)) return member;
			return null;
		}
	}

	public abstract class DObject
	{
		protected DTypeDesc typeDesc;
		internal virtual object RealObject { get { return this; } }

		/// <summary>Runs the registered __construct on the arguments of the top frame, else drops that frame.</summary>
		public void InvokeConstructor(ScriptContext context, DTypeDesc caller)
		{
			if (PhpTypeDesc.Find(RealObject.GetType(), "__construct()") is RoutineDelegate constructor) constructor(RealObject, context.Stack);
			else context.Stack.RemoveFrame();
		}
	}

	/// <summary>A CLR object seen by PHP code; a list enumerates its items, a dictionary its entries.</summary>
	public sealed class ClrObject : DObject, IPhpEnumerable
	{
		private readonly object realObject;
		private ClrObject(object realObject) { this.realObject = realObject; }
		internal override object RealObject { get { return realObject; } }

		public static ClrObject Create(object instance) { return new ClrObject(instance); }
		public static object WrapDynamic(object instance) { return Wrap(instance); }

		/// <summary>Wraps a CLR object; null and PHP values stay as they are.</summary>
		public static object Wrap(object instance)
		{
			return instance == null || IsScalar(instance) || instance is PhpArray || instance is DObject || instance is PhpResource ? instance : new ClrObject(instance);
		}

		internal static bool IsScalar(object value) { return value is string || value is int || value is long || value is double || value is bool; }

		/// <summary>The value behind a reference and the CLR object behind a wrapper.</summary>
		internal static object Unwrap(object value)
		{
			if (value is PhpReference reference) value = reference.value;
			return value is DObject obj ? obj.RealObject : value;
		}

		public IDictionaryEnumerator GetForeachEnumerator(bool keyed, bool aliasedValues, DTypeDesc caller)
		{
			var items = new PhpArray(0, 0);
			if (realObject is IDictionary dictionary)
				foreach (DictionaryEntry entry in dictionary) items.Add(entry.Key, Wrap(entry.Value));
			else
				foreach (object item in realObject as IEnumerable ?? new object[0]) items.Add(Wrap(item));
			return items.GetForeachEnumerator(keyed, aliasedValues, caller);
		}
	}
}

namespace PHP.Core.Emit
{
	public delegate object GetterDelegate(object instance);
	public delegate void SetterDelegate(object instance, object value);
}

namespace PHP.Library
{
	public static class PhpArrays
	{
		/// <summary>array_keys</summary>
		public static PhpArray Keys(PhpArray array)
		{
			var keys = new PhpArray(array.Count, 0);
			foreach (DictionaryEntry entry in array) keys.Add(entry.Key);
			return keys;
		}
	}

	public static class PhpFile
	{
		/// <summary>fgets: the next line with its "\n", or false at the end.</summary>
		public static object ReadLine(PhpResource resource)
		{
			string line = resource.Reader.ReadLine();
			return line == null ? (object)false : line + "\n";
		}
	}
}
