/*
 * Launches the compiled PHP script: Main forwards its arguments to Run, which passes
 * MainScript.Main, "script.php" and a fixed directory to ScriptContext.RunApplication.
 */
using System;
using PHP.Core;
using PhpScripts;

internal sealed class ScriptLauncher
{
	internal ScriptLauncher()
	{
	}

	[STAThread]
	static void Main(string[] args) { Run(args); }

	[STAThread]
	public static void Run(string[] args)
	{
		ScriptContext.RunApplication(new MainRoutineDelegate(MainScript.Main), "script.php", "C:\\Brareto\\Presentations\\Phalanger (DNG)\\UsingPhpLegacy\\PhalangerLegacy");
	}
}
