/*
 * Designer of the library's components: its default action (a double-click on the component)
 * opens the component's plug-in editor.
 */
using System.ComponentModel.Design;
using Solvonex.Design.Plugin;

namespace Solvonex.Design
{
	public class ComponentBaseDesigner : ComponentDesigner
	{
		public override void DoDefaultAction()
		{
			PlugInEditorForm.Edit(Component, Component, null);
		}
	}
}
