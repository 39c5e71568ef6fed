/*
 * The library's example: a form with a TextBox and a CheckBox, and an OPCData on it whose one
 * group, on the stand-in's OPC server, holds two items, each linked to one of the controls. The
 * form is written as the Windows Forms designer writes it.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace OPCExample
{
	public class MainForm : Form
	{
		private IContainer components;
		private TextBox textBox1;
		private CheckBox checkBox1;
		/// <summary>
		/// The OPCData is handed the form's components container. Designer code below gives it this
		/// form and one group whose two items reach textBox1 and checkBox1 by control name.
		/// </summary>
		private Solvonex.OPC.OPCData opcData1;

		public MainForm()
		{
			// A LicenseException thrown while OPCData is created here leaves this constructor and
			// is caught in Main.
			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			// components is null only if InitializeComponent failed before creating the container.
			if (disposing && components != null) components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			Solvonex.OPC.OPCGroup opcGroup1 = new Solvonex.OPC.OPCGroup();
			Solvonex.OPC.OPCItem opcItem1 = new Solvonex.OPC.OPCItem();
			Solvonex.OPC.OPCLink opcLink1 = new Solvonex.OPC.OPCLink();
			Solvonex.OPC.OPCItem opcItem2 = new Solvonex.OPC.OPCItem();
			Solvonex.OPC.OPCLink opcLink2 = new Solvonex.OPC.OPCLink();
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.checkBox1 = new System.Windows.Forms.CheckBox();
			this.opcData1 = new Solvonex.OPC.OPCData(this.components);
			((System.ComponentModel.ISupportInitialize)(this.opcData1)).BeginInit();
			this.SuspendLayout();
			// 
			// textBox1
			// 
			this.textBox1.Location = new System.Drawing.Point(12, 12);
			this.textBox1.Name = "textBox1";
			this.textBox1.Size = new System.Drawing.Size(200, 20);
			this.textBox1.TabIndex = 0;
			// 
			// checkBox1
			// 
			this.checkBox1.Location = new System.Drawing.Point(12, 44);
			this.checkBox1.Name = "checkBox1";
			this.checkBox1.Size = new System.Drawing.Size(200, 24);
			this.checkBox1.TabIndex = 1;
			this.checkBox1.Text = "Pump running";
			// 
			// opcData1
			// 
			this.opcData1.Form = this;
			opcLink1.ControlName = "textBox1";
			opcLink1.PropertyName = "Text";
			opcItem1.Links.Add(opcLink1);
			opcItem1.Name = "Tank.Level";
			opcLink2.ControlName = "checkBox1";
			opcLink2.PropertyName = "Checked";
			opcItem2.Links.Add(opcLink2);
			opcItem2.Name = "Pump.Running";
			opcGroup1.Items.Add(opcItem1);
			opcGroup1.Items.Add(opcItem2);
			opcGroup1.Name = "Group 1";
			opcGroup1.OPCServerName = "StandIn.OPCServer.1";
			this.opcData1.Groups.Add(opcGroup1);
			// 
			// MainForm
			// 
			this.ClientSize = new System.Drawing.Size(224, 80);
			this.Controls.Add(this.checkBox1);
			this.Controls.Add(this.textBox1);
			this.Name = "MainForm";
			this.Text = "OPC Example";
			((System.ComponentModel.ISupportInitialize)(this.opcData1)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
