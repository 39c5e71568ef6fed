/*
 * Edits one OPCLink with a ControlName box and a PropertyName box, each with a "..." button that
 * opens a picker dialog built from the Form of the OPCData being edited (Master.OriginalInstance).
 * The property picker is set up with the trimmed control name, so it depends on the control name
 * already entered. Unlike the group and item editors, this panel opens no OPCDLLInterop session,
 * and its Dispose stops none.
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
	public class OPCLinkEditorPlugIn : PlugInStandard
	{
		#region VARIABLES //--------------------------------------------------------------------------

		private Solvonex.Design.Plugin.EditorControls.FocusLabel label2;
		private Solvonex.Design.Plugin.EditorControls.EditBox ControlNameTextBox;
		private Solvonex.Design.Plugin.EditorControls.EditBox PropertyNameEditBox;
		private Solvonex.Design.Plugin.EditorControls.FocusLabel focusLabel1;
		private Button ControlNameSelectorButton;
		private Button PropertyNameSelectorButton;
        private System.ComponentModel.Container components = null;

		#endregion VARIABLES //-----------------------------------------------------------------------

		#region CONSTRUCTION //-----------------------------------------------------------------------

		public OPCLinkEditorPlugIn()
		{
			InitializeComponent();
		}

		#endregion CONSTRUCTION //--------------------------------------------------------------------
		#region PRIVATE METHODS //--------------------------------------------------------------------

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }

            base.Dispose(disposing);
        }

		#endregion PRIVATE METHODS //-----------------------------------------------------------------


		#region GUI EVENTS //-------------------------------------------------------------------------

		private void InitializeComponent()
		{
			this.ControlNameTextBox = new Solvonex.Design.Plugin.EditorControls.EditBox();
			this.label2 = new Solvonex.Design.Plugin.EditorControls.FocusLabel();
			this.PropertyNameEditBox = new Solvonex.Design.Plugin.EditorControls.EditBox();
			this.focusLabel1 = new Solvonex.Design.Plugin.EditorControls.FocusLabel();
			ControlNameSelectorButton = new Button();
			PropertyNameSelectorButton = new Button();
			this.SuspendLayout();
			this.ControlNameTextBox.LoadingBegin();
			// 
			// ControlNameTextBox
			// 
			this.ControlNameTextBox.Location = new System.Drawing.Point(104, 72);
			this.ControlNameTextBox.Name = "ControlNameTextBox";
			this.ControlNameTextBox.PropertyName = "ControlName";
			this.ControlNameTextBox.Size = new System.Drawing.Size(160, 20);
			this.ControlNameTextBox.TabIndex = 0;
			this.ControlNameTextBox.LoadingEnd();
			this.label2.LoadingBegin();
			// 
			// label2
			// 
			this.label2.FocusControl = this.ControlNameTextBox;
			this.label2.Location = new System.Drawing.Point(29, 74);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(75, 15);
			this.label2.Text = "Control Name";
			this.label2.LoadingEnd();
			this.PropertyNameEditBox.LoadingBegin();
			// 
			// PropertyNameEditBox
			// 
			this.PropertyNameEditBox.Location = new System.Drawing.Point(104, 104);
			this.PropertyNameEditBox.Name = "PropertyNameEditBox";
			this.PropertyNameEditBox.PropertyName = "PropertyName";
			this.PropertyNameEditBox.Size = new System.Drawing.Size(160, 20);
			this.PropertyNameEditBox.TabIndex = 1;
			this.PropertyNameEditBox.LoadingEnd();
			this.focusLabel1.LoadingBegin();
			// 
			// focusLabel1
			// 
			this.focusLabel1.FocusControl = this.PropertyNameEditBox;
			this.focusLabel1.Location = new System.Drawing.Point(23, 106);
			this.focusLabel1.Name = "focusLabel1";
			this.focusLabel1.Size = new System.Drawing.Size(81, 15);
			this.focusLabel1.Text = "Property Name";
			this.focusLabel1.LoadingEnd();
			ControlNameSelectorButton.Location = new System.Drawing.Point(264, 72);
			ControlNameSelectorButton.Name = "ControlNameSelectorButton";
			ControlNameSelectorButton.Size = new System.Drawing.Size(24, 23);
			ControlNameSelectorButton.TabIndex = 4;
			ControlNameSelectorButton.Text = "...";
			ControlNameSelectorButton.Click += new EventHandler(ControlNameSelectorButton_Click);
			// 
			// PropertyNameSelectorButton
			// 
			PropertyNameSelectorButton.Location = new System.Drawing.Point(264, 104);
			PropertyNameSelectorButton.Name = "PropertyNameSelectorButton";
			PropertyNameSelectorButton.Size = new System.Drawing.Size(24, 23);
			PropertyNameSelectorButton.TabIndex = 7;
			PropertyNameSelectorButton.Text = "...";
			PropertyNameSelectorButton.Click += new EventHandler(PropertyNameSelectorButton_Click);

			this.Controls.Add(PropertyNameSelectorButton);
			this.Controls.Add(ControlNameSelectorButton);
			// 
			// OPCLink
			// 
			this.Controls.Add(this.PropertyNameEditBox);
			this.Controls.Add(this.focusLabel1);
			this.Controls.Add(this.ControlNameTextBox);
			this.Controls.Add(this.label2);
			this.Name = "OPCLinkEditorPlugIn";
			this.Size = new System.Drawing.Size(336, 200);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Master.OriginalInstance must be an OPCData, or the as-cast gives null and reading Form
		/// throws.
		/// </summary>
		private void ControlNameSelectorButton_Click(object sender, EventArgs e)
		{
			ControlNameSelectorForm form = new ControlNameSelectorForm();

			form.Setup((Master.OriginalInstance as OPCData).Form);
			
			if(form.ShowDialog() == DialogResult.OK)
			{
				// Cancel leaves the box unchanged, and so does OK with nothing selected
				// (SelectedIndex -1); a list entry that is not a string becomes null through the
				// as-cast.
				if(form.ControlNameListBox.SelectedIndex != -1)
				{
					ControlNameTextBox.AsString = form.ControlNameListBox.Items[form.ControlNameListBox.SelectedIndex] as string;
					ControlNameTextBox.ForceUpdate();
				}
			}
			form.Dispose();
		}

		private void PropertyNameSelectorButton_Click(object sender, EventArgs e)
		{
			OPCPropertyNameSelectorForm form = new OPCPropertyNameSelectorForm();
			// The typed control name is trimmed of surrounding whitespace before it reaches the
			// dialog.
			form.Setup((Master.OriginalInstance as OPCData).Form, (ControlNameTextBox.AsString.Trim()));

			// The dialog's box starts with the current property name, and its text is copied back
			// only on OK, so Cancel keeps the old value even if the text was edited.
			form.PropertyNameTextBox.Text = PropertyNameEditBox.AsString;

			if(form.ShowDialog() == DialogResult.OK)
			{
				PropertyNameEditBox.AsString = form.PropertyNameTextBox.Text;
				PropertyNameEditBox.ForceUpdate();
			}
			form.Dispose();
		}
		#endregion GUI EVENTS //----------------------------------------------------------------------
	}

}
