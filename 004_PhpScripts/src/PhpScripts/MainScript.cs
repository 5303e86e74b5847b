using System.Collections.Generic;
using System.ComponentModel;
using PHP.Core;
using PHP.Core.Reflection;

namespace PhpScripts
{
	/// <summary>
	/// Compiled script.
	/// </summary>
	public sealed class MainScript : IPhpScript
	{
		internal MainScript()
		{
		}

		#region Script
	
		/// <summary>
		/// Script's Main helper.
		/// </summary>
		/// <param name="context">Current script context.</param>
		/// <param name="locals">Current script's local variables.</param>
		/// <param name="@this">A reference to $this or <B>null</B> reference.</param>
		/// <param name="self">A current class context or <B>null</B> reference.</param>
		/// <param name="handle"><B>True</B> to handle internal artificial exceptions indicating script termination.</param>
		/// <returns>Value of <c>return</c> statement.</returns>
		public static object/*!*/ Main(ScriptContext/*!*/ context, Dictionary<string, object>/*!*/ locals, DObject @this, DTypeDesc self, bool handle)
		{
			// Registers hello and add before anything is echoed, so both are callable from the
			// start of the script.
			__AddToScriptContext__(context);
	
			context.Echo("Starting script.php!\n");
	
			// Returning 1 matches the value a script without an explicit return yields.
			return 1;
		}
	
		/// <summary>
		/// Script registration routine.
		/// </summary>
		/// <param name="context">Current script's context.</param>
		private static void __AddToScriptContext__(ScriptContext context)
		{
			context.DeclareFunction(new RoutineDelegate(hello), "hello", PhpMemberAttributes.Static);
			context.DeclareFunction(new RoutineDelegate(add), "add", PhpMemberAttributes.Static);
		}
	
		#endregion
		#region Routines
	
		/// <summary>
		/// Routine <c>hello</c>, conveting untyped PHP stack to typed parameters.
		/// </summary>
		public static object hello(object instance, PhpStack stack)
		{
			// Sets the callee name before reading arguments, so errors raised while preparing
			// parameters name this function.
			stack.CalleeName = "hello";
			ScriptContext context = stack.Context;
			#region Parameters Preparation
	
			// there are no parameters
	
			#endregion
			stack.RemoveFrame();
			// The frame is removed before the typed overload runs, so that overload never touches
			// the stack.
			return hello(context);
		}
	
		/// <summary>
		/// Routine <c>hello</c> which represents user PHP function.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static object hello(ScriptContext context/*!*/)
		{
			context.Echo("Hello world!");
			return null;
		}
	
		#endregion
		#region Routines
	
		/// <summary>
		/// Routine <c>add</c>, conveting untyped PHP stack to typed parameters.
		/// </summary>
		public static object add(object instance, PhpStack stack)
		{
			stack.CalleeName = "add";
			ScriptContext context = stack.Context;
			#region Parameters Preparation
	
			// Arguments are 1-based: PeekValue(1) is the first PHP argument, bound to n, and
			// PeekValue(2) is m.
			object n = stack.PeekValue(1);
			object m = stack.PeekValue(2);
			#endregion
			// Arguments are read first because removing the frame discards them.
			stack.RemoveFrame();
			return add(context, n, m);
		}
	
		/// <summary>
		/// Routine <c>add</c> which represents user PHP function.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static object add(ScriptContext context/*!*/, object n, object m)
		{
			// Copying gives by-value semantics, so arrays or strings passed in are not shared with
			// the caller before Operators.Add applies PHP addition rules.
			n = PhpVariable.Copy(n, CopyReason.PassedByCopy);
			m = PhpVariable.Copy(m, CopyReason.PassedByCopy);
			return Operators.Add(n, m);
		}
	
		#endregion
	}
}
