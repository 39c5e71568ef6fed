/*
 * Edits one OPCGroup at design time with boxes for Name, ComputerName, OPCServerName and
 * UpdateRate, two "..." buttons that open browse dialogs through OPCDLLInterop, and a nested item
 * collection editor fed from the group's Items. On Load the panel opens an editor session in the
 * static OPCDLLInterop.SessionHandle if none is open (-1). On Dispose, when no other loaded panel
 * still uses it, it stops that session and sets the handle back to -1. Both selector buttons pass
 * that handle, so they depend on Load having run first.
 */
using System;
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
	public class OPCGroupEditorPlugIn : PlugInStandard
	{
		#region VARIABLES //--------------------------------------------------------------------------

		private global::Solvonex.Design.Plugin.EditorControls.FocusLabel label2;
		private global::Solvonex.Design.Plugin.EditorControls.FocusLabel label1;
		private global::Solvonex.Design.Plugin.EditorControls.EditBox NameTextBox;
		private global::Solvonex.Design.Plugin.EditorControls.EditBox ComputerNameTextBox;
		private global::Solvonex.Design.Plugin.EditorControls.FocusLabel focusLabel1;
		private global::Solvonex.Design.Plugin.EditorControls.FocusLabel focusLabel2;
		private global::Solvonex.Design.Plugin.EditorControls.EditBox OPCServerNameEditBox;
		private global::Solvonex.Design.Plugin.EditorControls.EditBox UpdateRateEditBox;
		private Button ComputerNameSelectorButton;
		private Button OPCServerNameSelectorButton;
        private System.ComponentModel.Container components = null;
		/// <summary>True once Load has counted this panel among the shared session's users.</summary>
		private bool m_SessionUser;

		#endregion VARIABLES //-----------------------------------------------------------------------

		#region CONSTRUCTION //-----------------------------------------------------------------------

		public OPCGroupEditorPlugIn()
		{
			InitializeComponent();
		}

		#endregion CONSTRUCTION //--------------------------------------------------------------------
		#region PRIVATE METHODS //--------------------------------------------------------------------

		/// <summary>
		/// A new session starts only when the shared handle is -1, so a session that another editor
		/// panel already opened is reused.
		/// </summary>
		private void OPCGroupEditorPlugIn_Load(object sender, EventArgs e)
		{
			if (OPCDLLInterop.SessionHandle == -1)
				OPCDLLInterop.SessionHandle = OPCDLLInterop.EditorSessionStart(); 
			m_SessionUser = true;
			OPCDLLInterop.SessionUsers++;
		}

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }

			// This runs whether or not disposing is true, and setting the handle back to -1 lets
			// the next Load open a fresh session.
			if (m_SessionUser)
			{
				m_SessionUser = false;
				OPCDLLInterop.SessionUsers--;
			}
			if(OPCDLLInterop.SessionHandle != -1 && OPCDLLInterop.SessionUsers == 0)
			{
				OPCDLLInterop.EditorSessionStop(OPCDLLInterop.SessionHandle);
				OPCDLLInterop.SessionHandle = -1;
			}

            base.Dispose(disposing);
        }

		#endregion PRIVATE METHODS //-----------------------------------------------------------------
		#region PROTECTED METHODS //------------------------------------------------------------------

		public override void CreateSubPlugIns()
		{
			AddSubPlugIn(new OPCItemCollectionEditorPlugIn(), "Items", false);
		}

		/// <summary>
		/// Value must be an OPCGroup, or the as-cast gives null and reading Items throws;
		/// SubPlugIns[0] is the item collection editor added in CreateSubPlugIns.
		/// </summary>
		public override void	SetSubPlugInsValue()
		{
			SubPlugIns[0].Value = (Value as OPCGroup).Items;
		} 

		#endregion PROTECTED METHODS //---------------------------------------------------------------
		#region GUI EVENTS //-------------------------------------------------------------------------

		/// <summary>
		/// Each EditBox and FocusLabel is set up between LoadingBegin and LoadingEnd, and
		/// FocusControl pairs each label with the box beside it; the ComputerName and OPCServerName
		/// property names match the OPCGroup properties that the item editor's name selector reads.
		/// </summary>
		private void InitializeComponent()
		{
			NameTextBox = new Solvonex.Design.Plugin.EditorControls.EditBox();
			this.label2 = new Solvonex.Design.Plugin.EditorControls.FocusLabel();
			ComputerNameTextBox = new Solvonex.Design.Plugin.EditorControls.EditBox();
			this.label1 = new Solvonex.Design.Plugin.EditorControls.FocusLabel();
			this.focusLabel1 = new Solvonex.Design.Plugin.EditorControls.FocusLabel();
			this.OPCServerNameEditBox = new Solvonex.Design.Plugin.EditorControls.EditBox();
			this.focusLabel2 = new Solvonex.Design.Plugin.EditorControls.FocusLabel();
			this.UpdateRateEditBox = new Solvonex.Design.Plugin.EditorControls.EditBox();
			ComputerNameSelectorButton = new Button();
			OPCServerNameSelectorButton = new Button();
			this.SuspendLayout();
			this.NameTextBox.LoadingBegin();
			// 
			// NameTextBox
			// 
			this.NameTextBox.Location = new System.Drawing.Point(104, 72);
			this.NameTextBox.Name = "NameTextBox";
			this.NameTextBox.PropertyName = "Name";
			this.NameTextBox.Size = new System.Drawing.Size(200, 20);
			this.NameTextBox.TabIndex = 0;
			this.NameTextBox.LoadingEnd();
			this.label2.LoadingBegin();
			// 
			// label2
			// 
			this.label2.FocusControl = this.NameTextBox;
			this.label2.Location = new System.Drawing.Point(67, 74);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(37, 15);
			this.label2.Text = "Name";
			this.label2.LoadingEnd();
			this.ComputerNameTextBox.LoadingBegin();
			// 
			// ComputerNameTextBox
			// 
			this.ComputerNameTextBox.Location = new System.Drawing.Point(104, 96);
			this.ComputerNameTextBox.Name = "ComputerNameTextBox";
			this.ComputerNameTextBox.PropertyName = "ComputerName";
			this.ComputerNameTextBox.Size = new System.Drawing.Size(200, 20);
			this.ComputerNameTextBox.TabIndex = 1;
			this.ComputerNameTextBox.LoadingEnd();
			this.label1.LoadingBegin();
			// 
			// label1
			// 
			this.label1.FocusControl = this.ComputerNameTextBox;
			this.label1.Location = new System.Drawing.Point(16, 98);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(88, 15);
			this.label1.Text = "Computer Name";
			this.label1.LoadingEnd();
			this.focusLabel1.LoadingBegin();
			// 
			// focusLabel1
			// 
			this.focusLabel1.FocusControl = this.OPCServerNameEditBox;
			this.focusLabel1.Location = new System.Drawing.Point(5, 122);
			this.focusLabel1.Name = "focusLabel1";
			this.focusLabel1.Size = new System.Drawing.Size(99, 15);
			this.focusLabel1.Text = "OPC Server Name";
			this.focusLabel1.LoadingEnd();
			this.OPCServerNameEditBox.LoadingBegin();
			// 
			// OPCServerNameEditBox
			// 
			this.OPCServerNameEditBox.Location = new System.Drawing.Point(104, 120);
			this.OPCServerNameEditBox.Name = "OPCServerNameEditBox";
			this.OPCServerNameEditBox.PropertyName = "OPCServerName";
			this.OPCServerNameEditBox.Size = new System.Drawing.Size(200, 20);
			this.OPCServerNameEditBox.TabIndex = 2;
			this.OPCServerNameEditBox.LoadingEnd();
			this.focusLabel2.LoadingBegin();
			// 
			// focusLabel2
			// 
			this.focusLabel2.FocusControl = this.UpdateRateEditBox;
			this.focusLabel2.Location = new System.Drawing.Point(35, 146);
			this.focusLabel2.Name = "focusLabel2";
			this.focusLabel2.Size = new System.Drawing.Size(69, 15);
			this.focusLabel2.Text = "Update Rate";
			this.focusLabel2.LoadingEnd();
			this.UpdateRateEditBox.LoadingBegin();
			// 
			// UpdateRateEditBox
			// 
			this.UpdateRateEditBox.Location = new System.Drawing.Point(104, 144);
			this.UpdateRateEditBox.Name = "UpdateRateEditBox";
			this.UpdateRateEditBox.PropertyName = "UpdateRate";
			this.UpdateRateEditBox.Size = new System.Drawing.Size(56, 20);
			this.UpdateRateEditBox.TabIndex = 3;
			this.UpdateRateEditBox.LoadingEnd();
			ComputerNameSelectorButton.Location = new System.Drawing.Point(304, 96);
			ComputerNameSelectorButton.Name = "ComputerNameSelectorButton";
			ComputerNameSelectorButton.Size = new System.Drawing.Size(24, 23);
			ComputerNameSelectorButton.TabIndex = 7;
			ComputerNameSelectorButton.Text = "...";
			ComputerNameSelectorButton.Click += new EventHandler(ComputerNameSelectorButton_Click);
			OPCServerNameSelectorButton.Location = new System.Drawing.Point(304, 120);
			OPCServerNameSelectorButton.Name = "OPCServerNameSelectorButton";
			OPCServerNameSelectorButton.Size = new System.Drawing.Size(24, 23);
			OPCServerNameSelectorButton.TabIndex = 8;
			OPCServerNameSelectorButton.Text = "...";
			OPCServerNameSelectorButton.Click += new EventHandler(OPCServerNameSelectorButton_Click);
			this.Controls.Add(OPCServerNameSelectorButton);
			this.Controls.Add(ComputerNameSelectorButton);
			this.Controls.Add(this.focusLabel2);
			this.Controls.Add(this.UpdateRateEditBox);
			this.Controls.Add(this.focusLabel1);
			this.Controls.Add(this.OPCServerNameEditBox);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.ComputerNameTextBox);
			this.Controls.Add(this.NameTextBox);
			this.Controls.Add(this.label2);
			this.Name = "OPCGroupEditorPlugIn";
			this.Size = new System.Drawing.Size(352, 400);
			this.Load += new System.EventHandler(this.OPCGroupEditorPlugIn_Load);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// The current box text goes in as the starting value along with the panel's window handle,
		/// and the returned string replaces the box value before ForceUpdate.
		/// </summary>
		private void ComputerNameSelectorButton_Click(object sender, EventArgs e)
		{
			ComputerNameTextBox.AsString = OPCDLLInterop.EditorGetComputerName(OPCDLLInterop.SessionHandle, Handle, ComputerNameTextBox.Text);
			ComputerNameTextBox.ForceUpdate();
		}

		private void OPCServerNameSelectorButton_Click(object sender, EventArgs e)
		{
			// The computer name comes from ComputerNameTextBox.Text, so the server lookup uses
			// whatever computer that box currently shows.
			OPCServerNameEditBox.AsString = OPCDLLInterop.EditorGetOPCServerName(OPCDLLInterop.SessionHandle, Handle, ComputerNameTextBox.Text, OPCServerNameEditBox.Text);
			OPCServerNameEditBox.ForceUpdate();
		}

		#endregion GUI EVENTS //----------------------------------------------------------------------
	}

}
