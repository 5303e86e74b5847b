/*
 * Builds and runs a Windows Forms window through a PHP runtime's calling conventions. Each
 * script-visible routine has a stack-based wrapper that reads its arguments from PhpStack, pops
 * the frame and forwards to a typed overload that takes a ScriptContext. ScriptBootstrap registers
 * CreateCtrl, App and MainForm, then runs App.Main. App.Main creates a MainForm and hands it to
 * Application.Run. MainForm lays out its controls through Module.CreateControl. Before each
 * Operators call, its arguments are pushed as a frame with AddFrame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using PHP;
using PHP.Core;
using PHP.Library;
using PHP.Core.Reflection;
using PHP.Core.Emit;
using Convert = PHP.Core.Convert;
using MainForm = HelloWindows.MainForm;
using Form = System.Windows.Forms.Form;
using Application = System.Windows.Forms.Application;

#pragma warning disable 109
#pragma warning disable 162
#pragma warning disable 219

/// <summary>
/// Holds the routine registered as HelloWindows:::CreateCtrl, which creates a control by class
/// name, sets its properties and adds it to a collection.
/// </summary>
internal class Module
{
[global::System.Runtime.CompilerServices.SpecialName]
public static object CreateControl(object instance, PhpStack stack)
{
stack.CalleeName = "HelloWindows:::CreateCtrl";
ScriptContext context = stack.Context;
// Arguments are read by position (1 = name, 2 = ctrls, 3 = props) before RemoveFrame pops the
// caller's frame.
object @name = stack.PeekValue(1);
object @ctrls = stack.PeekValue(2);
object @props = stack.PeekValue(3);
stack.RemoveFrame();
return Module.CreateControl(context, @name, @ctrls, @props);
}
[global::System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Never)]
public static object CreateControl(ScriptContext context, object name, object ctrls, object props)
{
// The control is held in a PhpReference so that SetProperty can write through ref @ctl.value, and
// so the same reference can be pushed as the argument to Add.
PhpReference @ctl = new PhpReference();
// Copying with CopyReason.Assigned gives the parameters by-value semantics inside the routine.
name = PhpVariable.Copy(name, CopyReason.Assigned);
ctrls = PhpVariable.Copy(ctrls, CopyReason.Assigned);
props = PhpVariable.Copy(props, CopyReason.Assigned);

{
context.Stack.AddFrame();
// The short name is resolved against the AllNamingContext prefixes, so "TextBox" can match
// System:::Windows:::Forms:::TextBox. UseAutoload is allowed, and ThrowErrors reports a name that
// cannot be resolved as an error.
@ctl.value = Operators.New(Convert.ObjectToTypeDesc(@name, ResolveTypeFlags.UseAutoload | ResolveTypeFlags.ThrowErrors, null, context, ScriptBootstrap.AllNamingContext), null, context, ScriptBootstrap.AllNamingContext);
PhpArray propsArray = @props as PhpArray;
PhpArray keys = null;
// If props is not an array, a cast warning is raised and keys stays null. The foreach check below
// then reports an invalid argument and no properties are set, but the control is still created and
// added.
if (propsArray == null) PhpException.InvalidImplicitCast(@props, "array", "array_keys"); else keys = PhpArrays.Keys(propsArray);
IPhpEnumerable enumerable = keys as IPhpEnumerable;
if (enumerable == null) PhpException.InvalidForeachArgument();
else
{
// Iterates over the values of the keys array, which are the property names. For example, {Left:10,
// Top:10} gives "Left" then "Top", and each is set to props[key] on the control.
IDictionaryEnumerator enumerator = enumerable.GetForeachEnumerator(false, false, null);
while (enumerator.MoveNext())
{
object key = enumerator.Value;
Operators.SetProperty(PhpVariable.Copy(Operators.GetItem(@props, key, Operators.GetItemKinds.Get), CopyReason.Unknown), ref @ctl.value, Convert.ObjectToString(key), null, context);
}
}
// Pushes the control reference as the single argument to ctrls->Add and returns the unwrapped
// control.
context.Stack.AddFrame(@ctl); Operators.InvokeMethod(@ctrls, @"Add", null, context);return @ctl.value;
}
}
}

/// <summary>
/// Holds the naming contexts and the startup sequence: register the declarations, then run
/// App.Main.
/// </summary>
internal sealed class ScriptBootstrap
{
internal static readonly NamingContext FormsNamingContext;
internal static readonly NamingContext AllNamingContext;

internal ScriptBootstrap() { }
static ScriptBootstrap()
{
// These prefix lists are used to resolve unqualified class names. AllNamingContext also covers
// System and System.Drawing, and it is the context passed to every Operators.New call in this
// file.
FormsNamingContext = new NamingContext(new string[] { "System:::Windows:::Forms:::", "HelloWindows:::" });
AllNamingContext = new NamingContext(new string[] { "System:::", "System:::Drawing:::", "System:::Windows:::Forms:::", "HelloWindows:::" });

}
internal static void RegisterDeclarations(ApplicationContext appContext)
{
// Binds script-visible names to the stack-based wrappers. Main does this on
// ApplicationContext.Default before Run starts the script.
appContext.DeclareFunction(new RoutineDelegate(Module.CreateControl),"HelloWindows:::CreateCtrl",PhpMemberAttributes.Public | PhpMemberAttributes.Static);
appContext.DeclareType(App.TypeDesc,"App");
appContext.DeclareType(MainForm.TypeDesc,"HelloWindows:::MainForm");
}
[STAThread()]
static void Main() { RegisterDeclarations(ApplicationContext.Default); Run(); }
/// <summary>
/// Entry point.
/// </summary>
[STAThread()]
static public void Run()
{
// Starts the script through App.Main's stack-based wrapper.
ScriptContext.RunApplication(new RoutineDelegate(App.Main),null,null);}
}

#region App
[global::PHP.Core.ImplementsType]
[global::System.Serializable()]
public class App : PhpObject
{
[global::System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Never)]
public new static readonly PhpTypeDesc/*!*/ TypeDesc;
#region User members of App: fields, methods, ... (no code changes here)
#region PHP Methods Wrappers: (%%REDECLARE===no%%)
[global::System.Runtime.CompilerServices.SpecialName()]
public static object Main(object instance, PhpStack stack)
{
// Main takes no arguments, so the wrapper only pops the frame and forwards the call.
stack.CalleeName = "Main";
ScriptContext context = stack.Context;
stack.RemoveFrame();
return App.Main(context);
}
[global::System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Never)]
public static object Main(ScriptContext context)
{

{
// Pushes an empty argument frame for Application.EnableVisualStyles.
context.Stack.AddFrame();
Operators.InvokeStaticMethod(DTypeDesc.Create(typeof(Application).TypeHandle),@"EnableVisualStyles", null, App.TypeDesc, context);
// This empty frame is the one popped by the RemoveFrame inside the __construct wrapper called
// below.
context.Stack.AddFrame();
// Passing true as newInstance runs field initialisation; the script-level constructor is then
// invoked explicitly.
MainForm form = new MainForm(context,true);
MainForm.__construct(form, context.Stack);
// The wrapped form is the only argument to Application.Run, which runs the message loop until that
// form closes.
context.Stack.AddFrame(ClrObject.Wrap(form));
Operators.InvokeStaticMethod(DTypeDesc.Create(typeof(Application).TypeHandle),@"Run", null, App.TypeDesc, context); return null;
}
}
#endregion



#region Static Initializer, .ctor && __PopulateTypeDesc
static App()
{
TypeDesc = PhpTypeDesc.Create(typeof(App).TypeHandle);
}

/// <summary>
/// On demand static initializer.
/// </summary>
/// <param name="context">Current script context.</param>
[global::System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Never)]
public static new void __InitializeStaticFields(ScriptContext context)
{
}

[global::System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Never)]
public App(ScriptContext context, bool newInstance): base(context, newInstance)
{
// Only an exact App instance gets App.TypeDesc; a subclass keeps the type descriptor assigned by
// its own constructor.
if (this.GetType() == typeof(App)) typeDesc = App.TypeDesc;
__InitializeNonStaticFields(context);
__InitializeStaticFields(context);
}
[global::System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Never)]
public App(ScriptContext/*!*/context, DTypeDesc caller) : this(context,true){InvokeConstructor(context, caller);}
/// <summary>Deserialization constructor.</summary>
protected App(System.Runtime.Serialization.SerializationInfo info,System.Runtime.Serialization.StreamingContext context): base(info, context)
{
// Deserialization skips instance-field setup and runs the static initializer on the current
// context.
__InitializeStaticFields(ScriptContext.CurrentContext);
}
private void __InitializeNonStaticFields(ScriptContext context)
{
}

private static void __PopulateTypeDesc(PhpTypeDesc typeDesc)
{
// Exposes Main to scripts as a public static method that goes through its stack-based wrapper.
typeDesc.AddMethod("Main", PhpMemberAttributes.Public | PhpMemberAttributes.Static, new RoutineDelegate(Main));
}
#endregion


#endregion
}
#endregion

namespace HelloWindows
{
#region MainForm
[global::PHP.Core.ImplementsType]
[global::System.Serializable()]
public partial class MainForm : Form
{
/// <summary>
/// Reference slots for the text box, button and browser. InitializeComponent fills them, and script
/// code reads or replaces them through the properties registered in __PopulateTypeDesc.
/// </summary>
[global::System.ComponentModel.EditorBrowsableAttribute (EditorBrowsableState.Never)] public PhpReference @txt;
[global::System.ComponentModel.EditorBrowsableAttribute (EditorBrowsableState.Never)] public PhpReference @btn;
[global::System.ComponentModel.EditorBrowsableAttribute (EditorBrowsableState.Never)] public PhpReference @web;
[global::System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Never)]
public new static readonly PhpTypeDesc/*!*/ TypeDesc;
/// <summary>
/// A runtime wrapper around this form, used as the target of Operators calls so that they use the
/// runtime's method dispatch.
/// </summary>
[global::System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Never)]
protected readonly ClrObject NativeObject;
#region User members of MainForm: fields, methods, ... (no code changes here)
#region PHP Methods Wrappers: (%%REDECLARE===no%%)
[global::System.Runtime.CompilerServices.SpecialName()]
public static object __construct(object instance, PhpStack stack)
{
stack.CalleeName = "__construct";
MainForm obj = (MainForm)instance;
ScriptContext context = stack.Context;
stack.RemoveFrame();
return obj.__construct(context);
}
[global::System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Never)]
public virtual object __construct(ScriptContext context)
{

{
// The script constructor does nothing except call InitializeComponent through NativeObject.
context.Stack.AddFrame(); Operators.InvokeMethod(this.NativeObject,@"InitializeComponent", MainForm.TypeDesc, context);return null;
}
}
[global::System.Runtime.CompilerServices.SpecialName()]
public static object InitializeComponent(object instance, PhpStack stack)
{
stack.CalleeName = "InitializeComponent";
MainForm obj = (MainForm)instance;
ScriptContext context = stack.Context;
stack.RemoveFrame();
return obj.InitializeComponent(context);
}
/// <summary>
/// Suspends layout first. Sets ClientSize to a Size built from the pushed (800, 600) frame, and
/// sets Name and Text only after type-checked conversions. Then it creates the three controls. The
/// Anchor values are AnchorStyles sums: 13 = Top+Left+Right, 9 = Top+Right and 15 = all four sides.
/// Click is subscribed through an EventHandler constructed from the pushed callable [this,
/// "btnClicked"]. Finally it calls ResumeLayout(false) and then PerformLayout.
/// </summary>
[global::System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Never)]
public virtual object InitializeComponent(ScriptContext context)
{

{
context.Stack.AddFrame(); Operators.InvokeMethod(this.NativeObject,@"SuspendLayout", MainForm.TypeDesc, context);bool success;context.Stack.AddFrame(800,600);System.Drawing.Size clientSize = Convert.TryObjectToStruct<System.Drawing.Size>(Operators.NewClr(DTypeDesc.Create(typeof(System.Drawing.Size).TypeHandle),context),out success);if (!success)PhpException.PropertyTypeMismatch("System:::Windows:::Forms:::Form","ClientSize");this.ClientSize = clientSize;
string name = Convert.TryObjectToString(@"MainFrom",out success);if (!success)PhpException.PropertyTypeMismatch("System:::Windows:::Forms:::Control","Name");this.Name = name;
string text = Convert.TryObjectToString(@"PHP Web Browser",out success);if (!success)PhpException.PropertyTypeMismatch("System:::Windows:::Forms:::Form","Text");this.Text = text;

{
Operators.SetObjectFieldDirect(Module.CreateControl(context,@"TextBox",ClrObject.WrapDynamic(this.Controls),new PhpArray(0,5){{@"Left",10},{@"Top",10},{@"Width",700},{@"Height",22},{@"Anchor",13}}),this.NativeObject,this.@txt,@"txt",MainForm.TypeDesc);
Operators.SetObjectFieldDirect(Module.CreateControl(context,@"Button",ClrObject.WrapDynamic(this.Controls),new PhpArray(0,6){{@"Left",720},{@"Top",10},{@"Width",70},{@"Height",22},{@"Text","Go!"},{@"Anchor",9}}),this.NativeObject,this.@btn,@"btn",MainForm.TypeDesc);
{
object clickEvent = Operators.GetProperty(Operators.GetObjectFieldDirect(this.NativeObject,this.@btn,@"btn",MainForm.TypeDesc,false),@"Click",MainForm.TypeDesc,false);
context.Stack.AddFrame(new PhpArray(2,0) { PhpVariable.Copy(this.NativeObject,CopyReason.Unknown),"btnClicked" });
context.Stack.AddFrame(new PhpReference(Operators.New(DTypeDesc.Create(typeof(System.EventHandler).TypeHandle),MainForm.TypeDesc,context,ScriptBootstrap.AllNamingContext)));
Operators.InvokeMethod(clickEvent,@"Add", MainForm.TypeDesc, context);
}
Operators.SetObjectFieldDirect(Module.CreateControl(context,@"WebBrowser",ClrObject.WrapDynamic(this.Controls),new PhpArray(0,5){{@"Left",10},{@"Top",40},{@"Width",780},{@"Height",540},{@"Anchor",15}}),this.NativeObject,this.@web,@"web",MainForm.TypeDesc);
context.Stack.AddFrame(false); Operators.InvokeMethod(this.NativeObject,@"ResumeLayout", MainForm.TypeDesc, context);
context.Stack.AddFrame(); Operators.InvokeMethod(this.NativeObject,@"PerformLayout", MainForm.TypeDesc, context);return null;
}
}
}
/// <summary>
/// The button's Click handler reaches this wrapper through the callable registered in
/// InitializeComponent; the wrapper forwards to the instance overload.
/// </summary>
[global::System.Runtime.CompilerServices.SpecialName()]
public static object btnClicked(object instance, PhpStack stack)
{
stack.CalleeName = "btnClicked";
MainForm obj = (MainForm)instance;
ScriptContext context = stack.Context;
stack.RemoveFrame();
return obj.btnClicked(context);
}
#endregion



#region Static Initializer, .ctor && __PopulateTypeDesc
static MainForm()
{
// PhpTypeDesc.Create takes the runtime type handle of MainForm.
TypeDesc = PhpTypeDesc.Create(typeof(MainForm).TypeHandle);
}

/// <summary>
/// On demand static initializer.
/// </summary>
/// <param name="context">Current script context.</param>
[global::System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Never)]
public static new void __InitializeStaticFields(ScriptContext context)
{
}

#region .ctor
[global::System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Never)]
public MainForm(ScriptContext context, bool newInstance)
{
// NativeObject is created first, because every later Operators call on this form targets it.
this.NativeObject = ClrObject.Create(this);
this.__InitializeNonStaticFields(context);
__InitializeStaticFields(context);
}
[global::System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Never)]
public MainForm(ScriptContext/*!*/context, DTypeDesc caller) : this(context,true){this.NativeObject.InvokeConstructor(context, caller);}

#endregion
private void __InitializeNonStaticFields(ScriptContext context)
{
// Each slot starts as an empty smart reference until SetObjectFieldDirect stores a control in it.
this.@txt=new PhpSmartReference();
this.@btn=new PhpSmartReference();
this.@web=new PhpSmartReference();
}

private static void __PopulateTypeDesc(PhpTypeDesc typeDesc)
{
typeDesc.AddMethod("__construct", PhpMemberAttributes.Public | PhpMemberAttributes.Constructor, new RoutineDelegate(__construct));
typeDesc. AddMethod("InitializeComponent", PhpMemberAttributes.Public, new RoutineDelegate(InitializeComponent));
typeDesc. AddMethod("btnClicked", PhpMemberAttributes.Public, new RoutineDelegate(btnClicked));

// Each property maps to a getter and setter pair. The setters cast to PhpReference, so assigning
// anything else raises InvalidCastException.
typeDesc.AddProperty("txt",PhpMemberAttributes.Public,new GetterDelegate(MainForm.GetTextBox),new SetterDelegate(MainForm.SetTextBox)); typeDesc.AddProperty("btn",PhpMemberAttributes.Public,new GetterDelegate(MainForm.GetButton),new SetterDelegate(MainForm.SetButton)); typeDesc.AddProperty("web",PhpMemberAttributes.Public,new GetterDelegate(MainForm.GetWebBrowser),new SetterDelegate(MainForm.SetWebBrowser)); }

internal static object GetTextBox(object instance) { return ((MainForm)instance).@txt; }
internal static void SetTextBox(object instance, object value) { ((MainForm)instance).@txt = (PhpReference)value; }
internal static object GetButton(object instance) { return ((MainForm)instance).@btn; }
internal static void SetButton(object instance, object value) { ((MainForm)instance).@btn = (PhpReference)value; }
internal static object GetWebBrowser(object instance) { return ((MainForm)instance).@web; }
internal static void SetWebBrowser(object instance, object value) { ((MainForm)instance).@web = (PhpReference)value; }
#endregion


#endregion
}
#endregion
}
