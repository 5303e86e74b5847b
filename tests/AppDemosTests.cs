/*
 * Checks a compiled PHP demo: started as a program it lists five items, and once included into
 * this thread's context its functions are called by name and their output is checked.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PHP.Core;
using PHP.Core.Reflection;
using Xunit;

public class AppDemosTests
{
	[Fact]
	public void StartedProgramListsTheItemsAndReadsALine()
	{
		Assert.Equal("Item: 1\nItem: 2\nItem: 3\nItem: 4\nItem: 5\n", PhpScriptsTests.Start("AppDemos.exe", "done\n"));
	}

	private static ScriptContext Include(StringWriter output)
	{
		ScriptContext context = ScriptContext.CurrentContext;
		context.Output = output;
		// Including runs the script's main routine, which reads a line, so the input is supplied
		// first.
		Console.SetIn(new StringReader("done\n"));
		context.IncludeScript("Program.php", typeof(App.Demos.DemoScript));
		// Discards the main routine's echoes so that each test sees only its own call's output.
		output.GetStringBuilder().Clear();
		return context;
	}

	[Fact]
	public void Demo1FillsADictionaryAndEchoesThroughAnOutParameter()
	{
		var output = new StringWriter();
		Include(output).Call("Demo1");
		// Two parts mean exactly one warning, with the greeting echoed after it.
		string[] parts = output.ToString().Split(new[] { "Warning: " }, StringSplitOptions.None);
		Assert.Equal(2, parts.Length);
		Assert.EndsWith("Ahoj svete!", parts[1]);
	}

	[Fact]
	public void CreateListClosesListOverTheNamedType()
	{
		var output = new StringWriter();
		ScriptContext context = Include(output);
		var values = new PhpArray(2, 0) { "a", "b" };
		var list = ((ClrObject)context.Call("CreateList", "System:::String", values).Value).RealObject;
		Assert.Equal(new List<string> { "a", "b" }, list);
		Assert.Throws<PhpException>(() => context.Call("CreateList", "System:::Nothing", values));
		// A non-array argument only causes a warning in foreach, so the list comes back empty.
		Assert.Empty((List<int>)((ClrObject)context.Call("CreateList", "System:::Int32", 5).Value).RealObject);
		Assert.Contains("Warning: Invalid argument supplied for foreach()", output.ToString());
	}
}
