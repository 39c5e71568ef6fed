/*
 * Shows a control's properties as a tree so the user can pick a property path, which the dialog
 * returns in PropertyNameTextBox. Setup finds the named control anywhere in the form, then
 * AddLevel walks its properties through TypeDescriptor and builds dotted paths such as
 * "Items(0).Text". AddItem stores each path and whether it can be chosen in the node's Tag.
 * Selecting a node enables OK and copies its path into the text box, and double-click or Enter can
 * close the dialog with OK.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace Solvonex.OPC
{
	/// <summary>
	/// Image index 0 marks a writable property, 1 a nested settings object and 2 the first entry of
	/// a list; the event handlers rely on these values.
	/// </summary>
	public class OPCPropertyNameSelectorForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.StatusBar StatusBar;
		private System.Windows.Forms.Button ButtonOk;
		private System.Windows.Forms.Button ButtonCancel;
		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.Panel panel3;
		public System.Windows.Forms.TextBox PropertyNameTextBox;
		private System.Windows.Forms.Panel panel5;
		private System.Windows.Forms.TreeView TreeView;
		private System.Windows.Forms.Panel panel4;

		public OPCPropertyNameSelectorForm()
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(OPCPropertyNameSelectorForm));
			this.StatusBar = new System.Windows.Forms.StatusBar();
			this.panel2 = new System.Windows.Forms.Panel();
			this.panel4 = new System.Windows.Forms.Panel();
			this.panel3 = new System.Windows.Forms.Panel();
			this.PropertyNameTextBox = new System.Windows.Forms.TextBox();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.panel1 = new System.Windows.Forms.Panel();
			this.ButtonCancel = new System.Windows.Forms.Button();
			this.ButtonOk = new System.Windows.Forms.Button();
			this.panel5 = new System.Windows.Forms.Panel();
			this.TreeView = new System.Windows.Forms.TreeView();
			this.panel2.SuspendLayout();
			this.panel3.SuspendLayout();
			this.panel1.SuspendLayout();
			this.panel5.SuspendLayout();
			this.SuspendLayout();
			// 
			// StatusBar
			// 
			this.StatusBar.Location = new System.Drawing.Point(0, 324);
			this.StatusBar.Name = "StatusBar";
			this.StatusBar.Size = new System.Drawing.Size(224, 18);
			this.StatusBar.TabIndex = 4;
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.panel5);
			this.panel2.Controls.Add(this.panel4);
			this.panel2.Controls.Add(this.panel3);
			this.panel2.Controls.Add(this.panel1);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel2.Location = new System.Drawing.Point(0, 0);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(224, 324);
			this.panel2.TabIndex = 5;
			// 
			// panel4
			// 
			this.panel4.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel4.Location = new System.Drawing.Point(0, 262);
			this.panel4.Name = "panel4";
			this.panel4.Size = new System.Drawing.Size(224, 8);
			this.panel4.TabIndex = 5;
			// 
			// panel3
			// 
			this.panel3.Controls.Add(this.PropertyNameTextBox);
			this.panel3.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel3.Location = new System.Drawing.Point(0, 270);
			this.panel3.Name = "panel3";
			this.panel3.Size = new System.Drawing.Size(224, 20);
			this.panel3.TabIndex = 4;
			// 
			// PropertyNameTextBox
			// 
			this.PropertyNameTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.PropertyNameTextBox.Location = new System.Drawing.Point(0, 0);
			this.PropertyNameTextBox.Name = "PropertyNameTextBox";
			this.PropertyNameTextBox.Size = new System.Drawing.Size(224, 20);
			this.PropertyNameTextBox.TabIndex = 0;
			this.PropertyNameTextBox.Text = "";
			// 
			// imageList1
			// 
			this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.ButtonCancel);
			this.panel1.Controls.Add(this.ButtonOk);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel1.Location = new System.Drawing.Point(0, 290);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(224, 34);
			this.panel1.TabIndex = 2;
			// 
			// ButtonCancel
			// 
			this.ButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.ButtonCancel.Location = new System.Drawing.Point(128, 8);
			this.ButtonCancel.Name = "ButtonCancel";
			this.ButtonCancel.TabIndex = 1;
			this.ButtonCancel.Text = "Cancel";
			// 
			// ButtonOk
			// 
			this.ButtonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.ButtonOk.Enabled = false;
			this.ButtonOk.Location = new System.Drawing.Point(24, 8);
			this.ButtonOk.Name = "ButtonOk";
			this.ButtonOk.TabIndex = 0;
			this.ButtonOk.Text = "OK";
			// 
			// panel5
			// 
			this.panel5.Controls.Add(this.TreeView);
			this.panel5.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel5.Location = new System.Drawing.Point(0, 0);
			this.panel5.Name = "panel5";
			this.panel5.Size = new System.Drawing.Size(224, 262);
			this.panel5.TabIndex = 6;
			// 
			// TreeView
			// 
			this.TreeView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.TreeView.ImageList = this.imageList1;
			this.TreeView.Location = new System.Drawing.Point(0, 0);
			this.TreeView.Name = "TreeView";
			this.TreeView.Size = new System.Drawing.Size(224, 262);
			this.TreeView.TabIndex = 4;
			this.TreeView.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.TreeView_KeyPress);
			this.TreeView.DoubleClick += new System.EventHandler(this.TreeView_DoubleClick);
			this.TreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.TreeView_AfterSelect);
			// 
			// OPCPropertyNameSelectorForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(224, 342);
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.StatusBar);
			this.Name = "OPCPropertyNameSelectorForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Property Name";
			this.panel2.ResumeLayout(false);
			this.panel3.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.panel5.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		//***********************************************************************
		private Control FindControl(Control.ControlCollection list,string controlName)
		{
			// Searches depth-first, trying a control's children before the control itself, so a
			// matching child wins over a matching parent; returns null when nothing matches.
			foreach (Control control in list)
			{
				if (control.Controls.Count!=0)
				{
					Control temp;
					temp=FindControl(control.Controls,controlName);
					if (temp!=null)
					{
						return temp;
					}
				}
				// Compares names in upper case, so "tank1" finds a control named "Tank1".
				if (control.Name.ToUpper().Equals(controlName.ToUpper()))
				{
					return control;
				}
			}
			return null;
		}
		//***********************************************************************
		public void Setup(Form form,string controlName)
		{
			// Clears first, so an unknown control name leaves the tree empty.
			TreeView.Nodes.Clear();

			Control control;
			control=FindControl(form.Controls,controlName);
			if (control==null)
			{
				return;
			}

			AddLevel(control,null,"");
			// Sorting is switched on only after the tree is filled.
			TreeView.Sorted=true;
		}
		//***********************************************************************
		public void AddLevel(object levelInstance,TreeNode CurrentTreeNode,string currentPath)
		{
			TreeNode TreeNode;
			PropertyDescriptorCollection pdc;
			// Every property value is read before the browsable test, so getters of hidden
			// properties still run.
			pdc=TypeDescriptor.GetProperties(levelInstance);
			foreach (PropertyDescriptor pd in pdc)
			{
				object value = pd.GetValue(levelInstance);
				if (pd.IsBrowsable)
				{
					// Content-serialized properties become image 1 nodes that can be chosen only
					// when their value is a Solvonex.Classes.Value, and their own properties are
					// added beneath them under the longer path.
					if (pd.SerializationVisibility==System.ComponentModel.DesignerSerializationVisibility.Content )
					{
						if (currentPath=="")
						{
							TreeNode=AddItem(CurrentTreeNode,pd.Name,pd.Name,1,value is Solvonex.Classes.Value);
						}
						else
						{
							TreeNode=AddItem(CurrentTreeNode,pd.Name,currentPath+"."+pd.Name,1,value is Solvonex.Classes.Value);
						}
						if (currentPath=="")
						{
							AddLevel(pd.GetValue(levelInstance),TreeNode,pd.Name);
						}
						else
						{
							AddLevel(pd.GetValue(levelInstance),TreeNode,currentPath+"."+pd.Name);
						}
					}
					else
					{
						// Read-only plain properties get no node, though a list value can still
						// add its "(0)" entry below.
						if (!pd.IsReadOnly)
						{
							if (currentPath=="")
							{
								TreeNode=AddItem(CurrentTreeNode,pd.Name,pd.Name,0,true);
							}
							else
							{
								TreeNode=AddItem(CurrentTreeNode,pd.Name,currentPath+"."+pd.Name,0,true);
							}
						}
					}

					// Only the first entry of a non-empty list is shown: a property "Items" at the
					// top gives a node "Items(0)", whose child "Text" gets the path
					// "Items(0).Text". This node is a sibling of any content node for the same
					// property.
					if (value is IList)
					{
						IList ilist = (IList)value;
						if (ilist.Count!=0)
						{
							object o;
							o=ilist[0];
							if (currentPath=="")
							{
								TreeNode=AddItem(CurrentTreeNode,pd.Name+"(0)",pd.Name+"(0)",2,false);
							}
							else
							{
								TreeNode=AddItem(CurrentTreeNode,pd.Name+"(0)",currentPath+"."+pd.Name+"(0)",2,false);
							}
							if (currentPath=="")
							{
								AddLevel(o,TreeNode,pd.Name+"(0)");
							}
							else
							{
								AddLevel(o,TreeNode,currentPath+"."+pd.Name+"(0)");
							}
						}
					}
				}
			}
		}
		//***********************************************************************
		private TreeNode AddItem(TreeNode CurrentTreeNode,string name,string path,int imageIndex,bool canChoose)
		{
			TreeNode TreeNode;
			
			OPCPropertyInfo OPCPropertyInfo = new OPCPropertyInfo(path,canChoose);

			TreeNode = new TreeNode(name);
			TreeNode.Tag=OPCPropertyInfo;
			TreeNode.ImageIndex = imageIndex;
			TreeNode.SelectedImageIndex=imageIndex;

			// A null parent puts the node at the root of the tree.
			if (CurrentTreeNode==null)
			{
				TreeView.Nodes.Add(TreeNode);
			}
			else
			{
				CurrentTreeNode.Nodes.Add(TreeNode);
			}
			return TreeNode;
		}
		//***********************************************************************
		private void TreeView_DoubleClick(object sender, System.EventArgs e)
		{
			if (TreeView.SelectedNode==null)
			{
				return;
			}

			// Double-click closes only on writable property nodes.
			if (TreeView.SelectedNode.ImageIndex!=0)
			{
				return;
			}

			DialogResult=DialogResult.OK;
		}
		//***********************************************************************
		private void TreeView_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			OPCPropertyInfo OPCPropertyInfo = e.Node.Tag as OPCPropertyInfo;

			// Nested and list nodes that cannot be chosen disable OK and leave the text box
			// unchanged.
			if (e.Node.ImageIndex != 0 && OPCPropertyInfo.CanChoose == false)
			{
				ButtonOk.Enabled = false;
				return;
			}
			ButtonOk.Enabled = true;
			PropertyNameTextBox.Text = OPCPropertyInfo.Name;
		}
		//***********************************************************************
		private void TreeView_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if (TreeView.SelectedNode==null)
			{
				return;
			}
			// Enter closes only on writable property nodes, as double-click does.
			if (TreeView.SelectedNode.ImageIndex!=0)
			{
				return;
			}
			if (e.KeyChar!='\r')
			{
				return;
			}

			DialogResult=DialogResult.OK;
		}
	}

}
