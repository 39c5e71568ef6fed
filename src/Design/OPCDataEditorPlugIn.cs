/*
 * Top-level editor panel for an OPCData component. It has no controls of its own, sets its title
 * to "Panel Editor", and hosts a group collection editor fed from the component's Groups, which
 * leads on to the item and link editors.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Text;
using System.Design;
using Solvonex.OPC;
using Solvonex.Design;
using Solvonex.Design.Plugin;

using Solvonex.Design.Plugin.EditorControls;

namespace Solvonex.Design
{
[ToolboxItem(false)]
[DesignerCategory("Form")]
public class OPCDataEditorPlugIn : PlugInStandard
{
    private System.ComponentModel.Container components = null;

    public OPCDataEditorPlugIn()
    {
        InitializeComponent();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (components != null)
                components.Dispose();
        }

        base.Dispose(disposing);
    }

    #region GUI EVENTS //-------------------------------------------------------------------------

    private void InitializeComponent()
	{
        this.Name = "OPCDataEditorPlugIn";
        this.Size = new System.Drawing.Size(448, 184);
        this.Title = "Panel Editor";
    }

	#endregion GUI EVENTS //----------------------------------------------------------------------
	#region PROTECTED METHODS //------------------------------------------------------------------

	public override void CreateSubPlugIns()
	{
		AddSubPlugIn(new OPCGroupCollectionEditorPlugIn(), "Groups", false);
	}

	/// <summary>
	/// Value must be an OPCData, and SubPlugIns[0] is the group collection editor added in
	/// CreateSubPlugIns, its only sub-plugin.
	/// </summary>
	public override void	SetSubPlugInsValue()
	{
		SubPlugIns[0].Value = (Value as OPCData).Groups;
	} 

	#endregion PROTECTED METHODS //---------------------------------------------------------------
}

}
