/*
 * Dialog that lists the names of all controls on a form so one can be picked. Setup fills the list
 * from the form's control tree and then sorts it. OK is enabled only while an entry is selected,
 * and a double click also closes the dialog with OK. ControlName is a plain stored string that
 * nothing in this form sets or reads.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Solvonex.OPC
{
	public class ControlNameSelectorForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.StatusBar StatusBar;
		private System.Windows.Forms.Button ButtonOk;
		private System.Windows.Forms.Button ButtonCancel;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Panel panel3;
        public System.Windows.Forms.ListBox ControlNameListBox;

		private string m_ControlName;

		public ControlNameSelectorForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ControlNameSelectorForm));
			this.StatusBar = new System.Windows.Forms.StatusBar();
			this.panel2 = new System.Windows.Forms.Panel();
			this.panel1 = new System.Windows.Forms.Panel();
			this.ButtonCancel = new System.Windows.Forms.Button();
			this.ButtonOk = new System.Windows.Forms.Button();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.panel3 = new System.Windows.Forms.Panel();
			this.ControlNameListBox = new System.Windows.Forms.ListBox();
			this.panel2.SuspendLayout();
			this.panel1.SuspendLayout();
			this.panel3.SuspendLayout();
			this.SuspendLayout();
			// 
			// StatusBar
			// 
			this.StatusBar.Location = new System.Drawing.Point(0, 308);
			this.StatusBar.Name = "StatusBar";
			this.StatusBar.Size = new System.Drawing.Size(224, 18);
			this.StatusBar.TabIndex = 4;
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.panel3);
			this.panel2.Controls.Add(this.panel1);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel2.Location = new System.Drawing.Point(0, 0);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(224, 308);
			this.panel2.TabIndex = 5;
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.ButtonCancel);
			this.panel1.Controls.Add(this.ButtonOk);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel1.Location = new System.Drawing.Point(0, 282);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(224, 26);
			this.panel1.TabIndex = 2;
			// 
			// ButtonCancel
			// 
			this.ButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.ButtonCancel.Location = new System.Drawing.Point(128, 2);
			this.ButtonCancel.Name = "ButtonCancel";
			this.ButtonCancel.TabIndex = 1;
			this.ButtonCancel.Text = "Cancel";
			// 
			// ButtonOk
			// 
			this.ButtonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.ButtonOk.Enabled = false;
			this.ButtonOk.Location = new System.Drawing.Point(24, 2);
			this.ButtonOk.Name = "ButtonOk";
			this.ButtonOk.TabIndex = 0;
			this.ButtonOk.Text = "OK";
			// 
			// imageList1
			// 
			this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// panel3
			// 
			this.panel3.Controls.Add(this.ControlNameListBox);
			this.panel3.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel3.Location = new System.Drawing.Point(0, 0);
			this.panel3.Name = "panel3";
			this.panel3.Size = new System.Drawing.Size(224, 282);
			this.panel3.TabIndex = 3;
			// 
			// ControlNameListBox
			// 
			this.ControlNameListBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ControlNameListBox.Location = new System.Drawing.Point(0, 0);
			this.ControlNameListBox.Name = "ControlNameListBox";
			this.ControlNameListBox.Size = new System.Drawing.Size(224, 277);
			this.ControlNameListBox.TabIndex = 4;
			this.ControlNameListBox.DoubleClick += new System.EventHandler(this.ControlNameListBox_DoubleClick);
			this.ControlNameListBox.SelectedIndexChanged += new System.EventHandler(this.ControlNameListBox_SelectedIndexChanged);
			// 
			// ControlNameSelectorForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(224, 326);
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.StatusBar);
			this.Name = "ControlNameSelectorForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Control Name";
			this.panel2.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.panel3.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		public string ControlName
		{
			get { return m_ControlName; }
			set { m_ControlName = value; }
		}

		public void Setup(Form form)
		{
			ControlNameListBox.Items.Clear();
			AddControls(form.Controls);
			ControlNameListBox.Sorted = true;
		}

		/// <summary>
		/// Adds each container's children before the container itself. A name used by several
		/// controls appears once per control. Setup turns sorting on after filling, which sorts the
		/// whole list at that point.
		/// </summary>
		public void AddControls(Control.ControlCollection controlCollection)
		{
			foreach (Control control in controlCollection)
			{
				if (control.Controls.Count > 0) AddControls(control.Controls);
				ControlNameListBox.Items.Add(control.Name);
			}
		}

		private void ControlNameListBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			this.ButtonOk.Enabled = (this.ControlNameListBox.SelectedIndex != -1);
		}

		private void ControlNameListBox_DoubleClick(object sender, System.EventArgs e)
		{
			// On a modal dialog this closes the form with OK, the same as the OK button.
			this.DialogResult = DialogResult.OK;
		}
	}
}
