/*
 * Tests the compiled PHP script library in two ways. One way starts built executables under Mono
 * and compares their printed output. The other includes script.php into the current ScriptContext
 * and calls its functions directly. Test parallelization is off for the whole assembly, and the
 * include-based tests share ScriptContext.CurrentContext and set its Output.
 */
using System;
using System.Diagnostics;
using System.IO;
using PHP.Core;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class PhpScriptsTests
{
	/// <summary>Starts a program of the build under Mono, with the given standard input, and returns what it prints.</summary>
	internal static string Start(string exe, string input)
	{
		var start = new ProcessStartInfo("mono", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, exe))
		{ UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true };
		using (Process process = Process.Start(start))
		{
			process.StandardInput.Write(input);
			// Closing standard input marks its end, and reading all output before WaitForExit
			// keeps a full pipe from stalling the child.
			process.StandardInput.Close();
			string output = process.StandardOutput.ReadToEnd();
			process.WaitForExit();
			return output;
		}
	}

	[Fact]
	public void CSharpAppCallsTheScriptFunctions()
	{
		Assert.Equal("Starting script.php!\nHello world!42.8\n", Start("CSharpApp.exe", "\n"));
	}
}

public class ScriptLibraryTests
{
	private static ScriptContext Include(StringWriter output)
	{
		ScriptContext context = ScriptContext.CurrentContext;
		context.Output = output;
		context.IncludeScript("script.php", typeof(PhpScripts.MainScript));
		return context;
	}

	private static PhpArray Array(params object[] values)
	{
		// Values are added in order with consecutive integer keys from 0.
		var array = new PhpArray(values.Length, 0);
		foreach (object value in values) array.Add(value);
		return array;
	}

	[Fact]
	public void StartedScriptDeclaresItsFunctions()
	{
		Assert.Equal("Starting script.php!\n", PhpScriptsTests.Start("PhalangerLegacy.exe", ""));
		var output = new StringWriter();
		ScriptContext context = Include(output);
		// Including the script runs its top level first, so its start message precedes Hello
		// world! in the captured output.
		context.Call("HELLO");
		Assert.Equal("Starting script.php!\nHello world!", output.ToString());
		// The string "5" converts numerically, so 5 + 3 = 8.
		Assert.Equal(8, context.Call("add", "5", 3).Value);
		Assert.Throws<PhpException>(() => context.Call("subtract", 1, 2));
	}

	[Fact]
	public void AddKeepsPhpRules()
	{
		ScriptContext context = Include(new StringWriter());
		// The leading-numeric string " 1.5 apples" gives 1.5 and true gives 1, so the sum is 2.5;
		// null and a non-numeric string both count as 0.
		Assert.Equal(2.5, context.Call("add", " 1.5 apples", true).Value);
		Assert.Equal(0, context.Call("add", null, "none").Value);
		// int.MaxValue + 1 widens to the long 2147483648, while long.MaxValue + 1 overflows into a
		// double near 9.22e18.
		Assert.Equal(2147483648L, context.Call("add", int.MaxValue, 1).Value);
		Assert.Equal(9.2233720368547758E+18, context.Call("add", long.MaxValue, 1).Value);
	}

	[Fact]
	public void AddOfArraysIsTheirUnionAndSharesNoArray()
	{
		PhpArray inner = Array(7);
		PhpArray left = Array(inner);
		// PHP array + keeps the left-hand keys: left has key 0, and the right side adds only key 1
		// with value 6, giving two entries.
		var union = (PhpArray)Include(new StringWriter()).Call("add", left, Array(5, 6)).Value;
		Assert.Equal(2, union.Count);
		// The nested array must come back as a copy holding 7, not as the same inner object.
		Assert.NotSame(inner, union[0]);
		Assert.Equal(7, ((PhpArray)union[0])["0"]);
		Assert.Equal(6, union[1]);
		// left still has one entry, so the union did not change its operand.
		Assert.Equal(1, left.Count);
	}
}
