/*
 * Runs a PHP-style script on .NET by handing DemoScript.Main to ScriptContext.RunApplication.
 * DemoScript.Main registers three routines with the context, runs Demo2, and then waits for one
 * line from STDIN. Each routine has two overloads. The stack overload reads its arguments from the
 * PhpStack, removes the frame and calls the typed overload. Demo2 builds a PHP array of 1 to 5,
 * and CreateList copies it into a generic List of the named element type. Demo2 then echoes each
 * item. Demo1 fills a Dictionary of strings through dynamic Add calls and looks up one key.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using PHP.Core;
using PHP.Core.Reflection;
using PHP.Library;

#pragma warning disable 429, 169

#region Global Code

/// <summary>
/// Global declarations.
/// </summary>
/// <remarks>Located in <B>Program.php</B></remarks>
internal sealed class Launcher
{
	#region External Data

	/// <summary>
	/// Set once in the static constructor. CreateList passes it to resolve the element type and
	/// create the list.
	/// </summary>
	internal static readonly NamingContext Namespaces;

	#endregion

	#region Initialization

	internal Launcher()
	{
	}

	static Launcher()
	{
		// The namespace string uses the runtime's ":::" separator and is the only entry given to
		// the naming context.
		string[] namespaceLocation = new string[] { @"System:::Collections:::Generic:::" };
		Namespaces = new NamingContext(namespaceLocation);
	}

	#endregion

	#region Run

	[STAThread]
	static void Main(string[] args) { Run(args); }

	[STAThread]
	public static void Run(string[] args)
	{
		string path = @"C:\Brareto\Presentations\Phalanger (DNG)\UsingDotNetObjects";
		string file = "Program.php";

		// The script's entry delegate, file name and directory all go to the runtime, which runs
		// Main with a ScriptContext.
		ScriptContext.RunApplication(new MainRoutineDelegate(App.Demos.DemoScript.Main), file, path);
	}
	#endregion

}
#endregion

namespace App.Demos
{
	#region Global Code

	public sealed class DemoScript : IPhpScript
	{
		#region Initialization
		internal DemoScript()
		{
		}
		#endregion

		#region Main

		public static object Main(ScriptContext/*!*/ context, Dictionary<string, object> locals, DObject @this, DTypeDesc self, bool handlePhpExceptions)
		{
			// Registers the routines under their names with the context before any script code
			// runs.
			DeclareRoutines(context);

			Demo2(context);

			// fgets(STDIN)
			object stdin = context.GetConstantValue("STDIN");
			// If STDIN is not a resource, an invalid-cast error is reported and no line is read.
			// Either way Main then returns 1.
			PhpResource resource = stdin as PhpResource;
			if (resource == null)
				PhpException.InvalidImplicitCast(stdin, "resource", "fgets");
			else
				PhpFile.ReadLine(resource);

			return 1;
		}

		private static void DeclareRoutines(ScriptContext/*!*/ context)
		{
			context.DeclareFunction(new RoutineDelegate(Demo1), "Demo1", PhpMemberAttributes.Static);
			context.DeclareFunction(new RoutineDelegate(CreateList), "CreateList", PhpMemberAttributes.Static);
			context.DeclareFunction(new RoutineDelegate(Demo2), "Demo2", PhpMemberAttributes.Static);
		}
		#endregion

		#region Routines

		public static object Demo1(object instance, PhpStack/*!*/ stack)
		{
			// Demo1 takes no arguments, so nothing is peeked before the frame is removed.
			stack.CalleeName = "Demo1";
			ScriptContext context = stack.Context;
			stack.RemoveFrame();
			return Demo1(context);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public static object Demo1(ScriptContext/*!*/ context)
		{
			object l;
			PhpReference cz = new PhpReference();
			// This empty frame supplies the constructor arguments for NewClr. Each later AddFrame
			// pushes the arguments that the next InvokeMethod call consumes.
			context.Stack.AddFrame();
			l = Operators.NewClr(DTypeDesc.Create(typeof(global::System.Collections.Generic.Dictionary<string, string>).TypeHandle), context);

			//   l.Add("cz","Ahoj svete!") ;
			context.Stack.AddFrame("cz", "Ahoj svete!");
			Operators.InvokeMethod(l, "Add", null, context);

			//   l.Add("en","Hello world!") ;
			context.Stack.AddFrame("en", "Hello world!");
			Operators.InvokeMethod(l, "Add", null, context);

			//   l.Add("fr","Salut le Monde!") ;
			context.Stack.AddFrame("fr", "Salut le Monde!");
			Operators.InvokeMethod(l, "Add", null, context);

			//   l.Add("de","Hallo Welt!") ;
			context.Stack.AddFrame("de", "Hallo Welt!");
			Operators.InvokeMethod(l, "Add", null, context);

			//   l.Add(42,"Something evil!") ;
			context.Stack.AddFrame(42, "Something evil!");
			Operators.InvokeMethod(l, "Add", null, context);

			//   l.Add(new Random(),"Something evil!") ;
			context.Stack.AddFrame();
			context.Stack.AddFrame(new PhpReference(Operators.NewClr(DTypeDesc.Create(typeof(global::System.Random).TypeHandle), context)), "Something evil!");
			Operators.InvokeMethod(l, "Add", null, context);

			//   cz = "";
			cz.value = "";

			//  if(l.TryGetValue("cz",out cz)) echo cz;
			context.Stack.AddFrame("cz", cz);
			// cz is passed as a PhpReference so that TryGetValue's out value lands in cz.value.
			// When the "cz" key is present, this echoes "Ahoj svete!".
			if (PHP.Core.Convert.ObjectToBoolean(Operators.InvokeMethod(l, "TryGetValue", null, context).value))
			{
				context.Echo(cz.value);
			}

			return null;
		}

		public static object CreateList(object instance, PhpStack/*!*/ stack)
		{
			stack.CalleeName = "CreateList";
			ScriptContext context = stack.Context;
			// Argument 1 is the element type and argument 2 is the values. Both must be read
			// before RemoveFrame discards the frame.
			object t = stack.PeekValue(1);
			object vals = stack.PeekValue(2);
			stack.RemoveFrame();
			return CreateList(context, t, vals);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public static object CreateList(ScriptContext/*!*/ context, object t, object vals)
		{
			object l;
			PhpReference value = new PhpReference();
			// Copied as by-value parameters, so changes here don't reach the caller's variables.
			t = PhpVariable.Copy(t, CopyReason.PassedByCopy);
			vals = PhpVariable.Copy(vals, CopyReason.PassedByCopy);
			context.Stack.AddFrame();
			// Resolves t with autoload, throwing on failure, then builds List<t> and creates it
			// with the empty frame pushed above.
			l = Operators.New(Operators.MakeGenericTypeInstantiation(DTypeDesc.Create(typeof(global::System.Collections.Generic.List<>).TypeHandle), PHP.Core.Convert.ObjectToTypeDesc(t, ResolveTypeFlags.UseAutoload | ResolveTypeFlags.ThrowErrors, null, context, Launcher.Namespaces)), null, context, Launcher.Namespaces);

			IPhpEnumerable enumerable = vals as IPhpEnumerable;
			// A non-enumerable vals reports an error and still returns the empty list.
			if (enumerable == null)
				PhpException.InvalidForeachArgument();
			else
			{
				//   foreach(vals as value) l.Add(value) ;
				System.Collections.IDictionaryEnumerator/*!*/ enumerator = enumerable.GetForeachEnumerator(false, false, null);
				while (enumerator.MoveNext())
				{
					// One PhpReference is reused for every item. Each Add receives it as its
					// single argument.
					value.value = enumerator.Value;
					context.Stack.AddFrame(value);
					Operators.InvokeMethod(l, "Add", null, context);
				}
			}

			return l;
		}

		public static object Demo2(object instance, PhpStack/*!*/ stack)
		{
			stack.CalleeName = "Demo2";
			ScriptContext context = stack.Context;
			stack.RemoveFrame();
			return Demo2(context);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public static object Demo2(ScriptContext/*!*/ context)
		{
			object value;
			// SetArrayItem appends each value, so the keys are 0 to 4 and the values are 1 to 5.
			PhpArray values = new PhpArray(5, 0);
			values.SetArrayItem(1);
			values.SetArrayItem(2);
			values.SetArrayItem(3);
			values.SetArrayItem(4);
			values.SetArrayItem(5);
			// Calls the typed overload directly, bypassing the stack, and requests a List of
			// Int32.
			object l = CreateList(context, "System:::Int32", values);

			IPhpEnumerable enumerable = l as IPhpEnumerable;
			if (enumerable == null)
				PhpException.InvalidForeachArgument();
			else
			{
				//   foreach(l as value) echo "Item: ",value,"\n" ;
				for (System.Collections.IDictionaryEnumerator/*!*/ enumerator = enumerable.GetForeachEnumerator(false, false, null); enumerator.MoveNext(); )
				{
					value = enumerator.Value;
					context.Echo("Item: ");
					context.Echo(value);
					context.Echo("\n");
				}
			}

			return null;
		}
		#endregion
	}
	#endregion
}
