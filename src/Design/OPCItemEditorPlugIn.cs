/*
 * Edits one OPCItem with a Name box, a "..." button that browses item names, a DataType drop-down
 * list, and a nested link collection editor fed from the item's Links. Like the group editor, it
 * opens an OPCDLLInterop editor session on Load when the shared SessionHandle is -1, and on
 * Dispose, when no other loaded panel still uses it, it stops that session and sets the handle
 * back to -1. The browse button takes its computer and server from the item's owning group, not
 * from any box on this panel.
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
	public class OPCItemEditorPlugIn : PlugInStandard
	{
		#region VARIABLES //--------------------------------------------------------------------------

		private global::Solvonex.Design.Plugin.EditorControls.FocusLabel label2;
		private global::Solvonex.Design.Plugin.EditorControls.EditBox NameTextBox;
        private Solvonex.Design.Plugin.EditorControls.FocusLabel focusLabel1;
        private Solvonex.Design.Plugin.EditorControls.ComboBox DataTypeComboBox;
        private System.ComponentModel.Container components = null;
		/// <summary>True once Load has counted this panel among the shared session's users.</summary>
		private bool m_SessionUser;
        private Button ItemNameSelectorButton;

		#endregion VARIABLES //-----------------------------------------------------------------------

		#region CONSTRUCTION //-----------------------------------------------------------------------

		public OPCItemEditorPlugIn()
		{
			InitializeComponent();
		}

		#endregion CONSTRUCTION //--------------------------------------------------------------------
		#region PRIVATE METHODS //--------------------------------------------------------------------

		private void OPCItemEditorPlugIn_Load(object sender, EventArgs e)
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
			AddSubPlugIn(new OPCLinkCollectionEditorPlugIn(), "Links", false);
		}

		/// <summary>
		/// Value must be an OPCItem, or the as-cast gives null and reading Links throws.
		/// </summary>
		public override void	SetSubPlugInsValue()
		{
			SubPlugIns[0].Value = (Value as OPCItem).Links;
		} 

		#endregion PROTECTED METHODS //---------------------------------------------------------------
		#region GUI EVENTS //-------------------------------------------------------------------------

		/// <summary>
		/// DataTypeComboBox uses DropDownList, so only listed entries can be chosen, and it shows
		/// up to 20 of them before scrolling.
		/// </summary>
		private void InitializeComponent()
		{
			NameTextBox = new Solvonex.Design.Plugin.EditorControls.EditBox();
			this.label2 = new Solvonex.Design.Plugin.EditorControls.FocusLabel();
			DataTypeComboBox = new Solvonex.Design.Plugin.EditorControls.ComboBox();
			this.focusLabel1 = new Solvonex.Design.Plugin.EditorControls.FocusLabel();
			ItemNameSelectorButton = new Button();
			this.SuspendLayout();
			this.NameTextBox.LoadingBegin();
			// 
			// NameTextBox
			// 
			this.NameTextBox.Location = new System.Drawing.Point(104, 72);
			this.NameTextBox.Name = "NameTextBox";
			this.NameTextBox.PropertyName = "Name";
			this.NameTextBox.Size = new System.Drawing.Size(160, 20);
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
			// 
			// DataTypeComboBox
			// 
			this.DataTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.DataTypeComboBox.Location = new System.Drawing.Point(104,104);
			this.DataTypeComboBox.MaxDropDownItems = 20;
			this.DataTypeComboBox.Name = "DataTypeComboBox";
			this.DataTypeComboBox.PropertyName = "DataType";
			this.DataTypeComboBox.Size = new System.Drawing.Size(160, 21);
			this.DataTypeComboBox.TabIndex = 1;
			this.focusLabel1.LoadingBegin();
			// 
			// focusLabel1
			// 
			this.focusLabel1.FocusControl = this.DataTypeComboBox;
			this.focusLabel1.Location = new System.Drawing.Point(46, 106);
			this.focusLabel1.Name = "focusLabel1";
			this.focusLabel1.Size = new System.Drawing.Size(58, 15);
			this.focusLabel1.Text = "Data Type";
			this.focusLabel1.LoadingEnd();
			ItemNameSelectorButton.Location = new System.Drawing.Point(264, 72);
			ItemNameSelectorButton.Name = "ItemNameSelectorButton";
			ItemNameSelectorButton.Size = new System.Drawing.Size(24, 23);
			ItemNameSelectorButton.TabIndex = 8;
			ItemNameSelectorButton.Text = "...";
			ItemNameSelectorButton.Click += new System.EventHandler(ItemNameSelectorButton_Click);
			this.Controls.Add(ItemNameSelectorButton);
			// 
			// Item
			// 
			this.Controls.Add(this.DataTypeComboBox);
			this.Controls.Add(this.focusLabel1);
			this.Controls.Add(this.NameTextBox);
			this.Controls.Add(this.label2);
			this.Name = "OPCItemEditorPlugIn";
			this.Size = new System.Drawing.Size(328, 400);
			this.Load += new System.EventHandler(this.OPCItemEditorPlugIn_Load);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Value must be an OPCItem that belongs to a group, because a null item or a null Group
		/// makes the lookups below throw.
		/// </summary>
		private void ItemNameSelectorButton_Click(object sender, EventArgs e)
		{
			OPCItem item = Value as OPCItem;

			string _szComputer = item.Group.ComputerName;
			string _szServer = item.Group.OPCServerName;

			// The current Name text goes in as the starting value, and the returned string
			// replaces it before ForceUpdate.
			NameTextBox.AsString = OPCDLLInterop.EditorGetItemName(OPCDLLInterop.SessionHandle, Handle, _szComputer, _szServer, NameTextBox.Text);
			NameTextBox.ForceUpdate();
		}
		#endregion GUI EVENTS //----------------------------------------------------------------------
	}

}
