// Stand-in for the PHP runtime's operators (PHP.Core.Operators): PHP's + and the calls, object creation and
// member access of compiled scripts, on PHP classes through their registered members and on CLR objects
// through reflection. Written from the scripts' calls.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using PHP.Core.Emit;
using PHP.Core.Reflection;

namespace PHP.Core
{
	public static class Operators
	{
		public enum GetItemKinds { Get }

		/// <summary>PHP's +: the union of two arrays, the left side's keys winning, else the sum of two numbers.</summary>
		public static object Add(object x, object y)
		{
			if (x is PhpArray left && y is PhpArray right)
			{
				var union = (PhpArray)PhpVariable.Copy(left, CopyReason.Unknown);
				foreach (DictionaryEntry entry in right)
					if (!union.ContainsKey(entry.Key)) union.Add(entry.Key, PhpVariable.Copy(entry.Value, CopyReason.Unknown));
				return union;
			}
			if (x is PhpArray || y is PhpArray) throw new PhpException("Unsupported operand types");
			x = Convert.ObjectToNumber(x);
			y = Convert.ObjectToNumber(y);
			if (x is long a && y is long b)
			{
				long sum = unchecked(a + b);
				if (((a ^ sum) & (b ^ sum)) < 0) return (double)a + b;
				return sum >= int.MinValue && sum <= int.MaxValue ? (object)(int)sum : sum;
			}
			return System.Convert.ToDouble(x) + System.Convert.ToDouble(y);
		}

		public static object GetItem(object array, object key, GetItemKinds kind)
		{
			return ClrObject.Unwrap(array) is PhpArray items ? items[key] : null;
		}

		public static DTypeDesc MakeGenericTypeInstantiation(DTypeDesc genericType, params DTypeDesc[] args)
		{
			return DTypeDesc.Create(genericType.RealType.MakeGenericType(args.Select(arg => arg.RealType).ToArray()).TypeHandle);
		}

		/// <summary>Creates a CLR object from the top frame's arguments; a delegate type takes a callback [object, "method"].</summary>
		public static object New(DTypeDesc type, DTypeDesc caller, ScriptContext context, NamingContext naming)
		{
			if (!typeof(Delegate).IsAssignableFrom(type.RealType)) return NewClr(type, context);
			var callback = (PhpArray)ClrObject.Unwrap(context.Stack.PopFrame()[0]);
			var handler = new PhpCallback { Target = callback[0], Method = Convert.ObjectToString(callback[1]), Context = context };
			return ClrObject.Wrap(Delegate.CreateDelegate(type.RealType, handler, "Handle"));
		}

		public static object NewClr(DTypeDesc type, ScriptContext context)
		{
			object[] args = context.Stack.PopFrame();
			if (args.Length == 0 && type.RealType.IsValueType) return ClrObject.Wrap(Activator.CreateInstance(type.RealType));
			return ClrObject.Wrap(Bind(type.RealType.GetConstructors(), null, args, type.RealType.Name));
		}

		public static PhpReference InvokeMethod(object obj, string name, DTypeDesc caller, ScriptContext context)
		{
			object target = ClrObject.Unwrap(obj);
			if (target == null) throw new PhpException("Call to a member function " + name + "() on a non-object");
			return Invoke(target.GetType(), target, name, context);
		}

		public static PhpReference InvokeStaticMethod(DTypeDesc type, string name, DObject self, DTypeDesc caller, ScriptContext context)
		{
			return Invoke(type.RealType, null, name, context);
		}

		/// <summary>A registered PHP method reads its own frame; a CLR method takes the top frame as its arguments.</summary>
		private static PhpReference Invoke(Type type, object target, string name, ScriptContext context)
		{
			if (PhpTypeDesc.Find(type, name + "()") is RoutineDelegate routine) return new PhpReference(routine(target, context.Stack));
			object[] args = context.Stack.PopFrame();
			BindingFlags flags = BindingFlags.Public | BindingFlags.IgnoreCase | (target == null ? BindingFlags.Static : BindingFlags.Instance);
			MethodBase[] methods = type.GetMember(name, MemberTypes.Method, flags).Cast<MethodBase>().ToArray();
			if (methods.Length == 0) throw new PhpException("Call to undefined method " + type.Name + "::" + name + "()");
			return new PhpReference(ClrObject.Wrap(Bind(methods, target, args, type.Name + "::" + name)));
		}

		/// <summary>
		/// Calls the overload whose parameters take the arguments with the fewest conversions, and hands the values of
		/// out and ref parameters back to their references. When none takes them, a warning is written and the result is null.
		/// </summary>
		private static object Bind(MethodBase[] overloads, object target, object[] args, string name)
		{
			MethodBase best = null;
			object[] bestArgs = null;
			int bestCost = int.MaxValue;
			foreach (MethodBase overload in overloads)
			{
				ParameterInfo[] parameters = overload.GetParameters();
				if (parameters.Length != args.Length) continue;
				var converted = new object[args.Length];
				int cost = 0;
				bool fits = true;
				for (int i = 0; i < args.Length && fits; i++)
					fits = parameters[i].IsOut || ToClr(args[i], parameters[i].ParameterType, out converted[i], ref cost);
				if (fits && cost < bestCost)
				{
					best = overload;
					bestArgs = converted;
					bestCost = cost;
				}
			}
			if (best == null)
			{
				PhpException.Warning(name + "() takes none of the given arguments");
				return null;
			}
			object result = best is ConstructorInfo constructor ? constructor.Invoke(bestArgs) : best.Invoke(target, bestArgs);
			for (int i = 0; i < args.Length; i++)
				if (args[i] is PhpReference reference && best.GetParameters()[i].ParameterType.IsByRef) reference.value = ClrObject.Wrap(bestArgs[i]);
			return result;
		}

		/// <summary>PHP to CLR: CLR objects unwrapped, integers to enums, numbers to numbers, scalars to string.</summary>
		private static bool ToClr(object value, Type type, out object result, ref int cost)
		{
			if (type.IsByRef) type = type.GetElementType();
			result = value = ClrObject.Unwrap(value);
			if (value == null) return !type.IsValueType || Nullable.GetUnderlyingType(type) != null;
			if (type.IsInstanceOfType(value)) return true;
			cost++;
			if (type.IsEnum && (value is int || value is long)) result = Enum.ToObject(type, value);
			else if (type == typeof(string) && ClrObject.IsScalar(value)) result = Convert.ObjectToString(value);
			else if (type.IsPrimitive && type != typeof(bool) && type != typeof(char) && (value is int || value is long || value is double))
			{
				try { result = System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture); }
				catch (OverflowException) { return false; }
			}
			else return false;
			return true;
		}

		private static MemberInfo ClrMember(object target, string name)
		{
			return target.GetType().GetMember(name, MemberTypes.Property | MemberTypes.Field | MemberTypes.Event, BindingFlags.Public | BindingFlags.Instance).FirstOrDefault();
		}

		/// <summary>A registered PHP property, else a CLR property or field, else a CLR event to add handlers to.</summary>
		public static object GetProperty(object obj, string name, DTypeDesc caller, bool quiet)
		{
			object target = ClrObject.Unwrap(obj);
			if (target == null) return null;
			if (PhpTypeDesc.Find(target.GetType(), name) is Delegate[] accessors)
			{
				object value = ((GetterDelegate)accessors[0])(target);
				return value is PhpReference reference ? reference.value : value;
			}
			MemberInfo member = ClrMember(target, name);
			if (member is PropertyInfo property) return ClrObject.Wrap(property.GetValue(target, null));
			if (member is FieldInfo field) return ClrObject.Wrap(field.GetValue(target));
			return member is EventInfo e ? ClrObject.Wrap(new ClrEvent { Target = target, Event = e }) : null;
		}

		/// <summary>A registered PHP setter, else a CLR property set from the value converted to its type.</summary>
		public static void SetProperty(object value, ref object obj, string name, DTypeDesc caller, ScriptContext context)
		{
			object target = ClrObject.Unwrap(obj);
			if (PhpTypeDesc.Find(target.GetType(), name) is Delegate[] accessors)
			{
				((SetterDelegate)accessors[1])(target, value);
				return;
			}
			int cost = 0;
			if (ClrMember(target, name) is PropertyInfo property && ToClr(value, property.PropertyType, out object converted, ref cost))
				property.SetValue(target, converted, null);
			else
				PhpException.PropertyTypeMismatch(target.GetType().Name, name);
		}

		public static void SetObjectFieldDirect(object value, DObject obj, PhpReference field, string name, DTypeDesc caller)
		{
			field.value = value;
		}

		public static object GetObjectFieldDirect(DObject obj, PhpReference field, string name, DTypeDesc caller, bool quiet)
		{
			return field.value;
		}

		/// <summary>A CLR event as PHP code sees it: Add subscribes a handler.</summary>
		private sealed class ClrEvent
		{
			public object Target;
			public EventInfo Event;
			public void Add(Delegate handler) { Event.AddEventHandler(Target, handler); }
		}

		/// <summary>The target of a delegate made from a PHP callback: calls that method of that object.</summary>
		private sealed class PhpCallback
		{
			public object Target;
			public string Method;
			public ScriptContext Context;

			public void Handle(object sender, EventArgs e)
			{
				Context.Stack.AddFrame(ClrObject.Wrap(sender), ClrObject.Wrap(e));
				InvokeMethod(Target, Method, null, Context);
			}
		}
	}
}
