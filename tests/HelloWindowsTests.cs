/*
 * Drives the HelloWindows script's Windows Forms window and its CreateCtrl helper from xUnit. The
 * first test runs the script's private Main on its own STA thread and waits for the form to open.
 * It then does all control work through form.Invoke on the form's thread and checks the layout
 * only after that thread has ended. The second test registers the script's declarations and calls
 * CreateCtrl through the current ScriptContext, capturing PHP warnings in a StringWriter.
 */
extern alias HelloWindows;
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using PHP.Core;
using PHP.Core.Reflection;
using Xunit;
using MainForm = HelloWindows::HelloWindows.MainForm;
using ScriptBootstrap = HelloWindows::ScriptBootstrap;

public class HelloWindowsTests
{
	/// <summary>A browser that records where it is sent.</summary>
	public class Browser
	{
		public string Address;
		public void Navigate(string address) { Address = address; }
	}

	[Fact]
	public void WindowLaysOutItsControlsAndGoNavigates()
	{
		// Main is private and static, so it is found by reflection, and Windows Forms needs the
		// single-threaded apartment set before Start.
		var thread = new Thread(() => typeof(ScriptBootstrap).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null));
		thread.SetApartmentState(ApartmentState.STA);
		thread.Start();
		// Polls every 100 ms for up to 300 tries, about 30 seconds, until the form appears; if it
		// never does, OpenForms[0] below throws.
		for (int i = 0; i < 300 && Application.OpenForms.Count == 0; i++) Thread.Sleep(100);
		var form = (MainForm)Application.OpenForms[0];
		Control box = null, go = null, web = null;
		var browser = new Browser();
		// Controls belong to the form's thread, so they are read, filled and clicked inside
		// Invoke, and the form is closed there before Join waits for that thread.
		form.Invoke((Action)(() =>
		{
			box = form.Controls[0];
			go = form.Controls[1];
			web = form.Controls[2];
			box.Text = "http://localhost/";
			((Button)go).PerformClick();
			// Placing the wrapped Browser in the form's web value lets the second click's
			// navigation be read back from browser.Address at the end.
			form.web.Value = ClrObject.Wrap(browser);
			((Button)go).PerformClick();
			form.Close();
		}));
		thread.Join();
		Assert.Equal("PHP Web Browser", form.Text);
		Assert.Equal(new Size(800, 600), form.ClientSize);
		Assert.IsType<TextBox>(box);
		Assert.Equal(new Point(10, 10), box.Location);
		Assert.Equal(700, box.Width);
		Assert.Equal(AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right, box.Anchor);
		Assert.Equal(new Rectangle(720, 10, 70, 22), go.Bounds);
		Assert.Equal("Go!", go.Text);
		Assert.Equal(AnchorStyles.Top | AnchorStyles.Right, go.Anchor);
		Assert.IsType<WebBrowser>(web);
		Assert.Equal(new Rectangle(10, 40, 780, 540), web.Bounds);
		// 15 is Top, Bottom, Left and Right combined (1 + 2 + 4 + 8), so the browser stretches
		// with the window on every side.
		Assert.Equal((AnchorStyles)15, web.Anchor);
		Assert.Equal("http://localhost/", browser.Address);
	}

	[Fact]
	public void CreateCtrlAddsTheNamedControl()
	{
		ScriptContext context = ScriptContext.CurrentContext;
		var output = new StringWriter();
		context.Output = output;
		typeof(ScriptBootstrap).GetMethod("RegisterDeclarations", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { PHP.Core.ApplicationContext.Default });
		var panel = new Panel();
		object controls = ClrObject.WrapDynamic(panel.Controls);
		// The array holds two string keys: Dock 1 is DockStyle.Top, and the integer Text 42 reads
		// back as "42".
		context.Call("HelloWindows:::CreateCtrl", "Label", controls, new PhpArray(0, 2) { { "Text", 42 }, { "Dock", 1 } });
		// Passing a string instead of an array still adds the CheckBox but produces the array_keys
		// warning checked below.
		context.Call("HelloWindows:::CreateCtrl", "CheckBox", controls, "Text");
		Assert.Equal("42", panel.Controls[0].Text);
		Assert.Equal(DockStyle.Top, panel.Controls[0].Dock);
		Assert.IsType<CheckBox>(panel.Controls[1]);
		Assert.Contains("Warning: array_keys() expects array", output.ToString());
		// An unknown control type name makes the call throw PhpException.
		Assert.Throws<PhpException>(() => context.Call("HelloWindows:::CreateCtrl", "NoSuchControl", controls, new PhpArray(0, 0)));
	}
}
