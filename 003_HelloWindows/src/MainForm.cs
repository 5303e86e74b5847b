/*
 * Handles the button click by reading the text box's Text and making the web browser control
 * navigate to it.
 */
using System.ComponentModel;
using PHP.Core;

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
// The Text value is pushed as a frame first, because InvokeMethod takes the top frame as
// Navigate's arguments.
context.Stack.AddFrame(Operators.GetProperty(Operators.GetObjectFieldDirect(this.NativeObject,this.@txt,@"txt",MainForm.TypeDesc,false),@"Text",MainForm.TypeDesc,false)); Operators.InvokeMethod(Operators.GetObjectFieldDirect(this.NativeObject,this.@web,@"web",MainForm.TypeDesc,false),@"Navigate", MainForm.TypeDesc, context);return null;
}
}
}
}
