using System.ComponentModel;
using PHP.Core;
using ScriptType1 = HelloWindows.MainForm;

namespace HelloWindows
{
public partial class MainForm
{
/// <summary>
/// $this->web->Navigate($this->txt->Text): the browser goes to the address in the box.
/// </summary>
[global::System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Never)]
public virtual object btnClicked(ScriptContext context)
{

{
context.Stack.AddFrame(Operators.GetProperty(Operators.GetObjectFieldDirect(this.NativeObject,this.@txt,@"txt",ScriptType1.TypeDescriptor,false),@"Text",ScriptType1.TypeDescriptor,false)); Operators.InvokeMethod(Operators.GetObjectFieldDirect(this.NativeObject,this.@web,@"web",ScriptType1.TypeDescriptor,false),@"Navigate", ScriptType1.TypeDescriptor, context);return null;
}
}
}
}
