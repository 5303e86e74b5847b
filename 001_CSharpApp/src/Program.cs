/*
 * Runs functions of a PHP script from .NET, sending their output to the console and printing the
 * value that one of them returns.
 */
using System;
using PHP.Core;
namespace CSharpApp
{
    class Program
    {
        static void Main(string[] args)
        {
            // Set up the globals object (just calling this initializes it)
            ScriptContext context = ScriptContext.CurrentContext; 
            context.Output = Console.Out; 
            Type helloType = typeof(PhpScripts.MainScript); 
            // The script is included before the calls below, which look up its functions by name.
            context.IncludeScript("script.php", helloType); 
            context.Call("hello"); 
            PhpReference result = context.Call("add", 18.5, 24.3); 
            Console.WriteLine(result.Value); 
            Console.ReadLine();
        }
    }
}
