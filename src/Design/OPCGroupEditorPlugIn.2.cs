using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Solvonex.OPC;

using Solvonex.Design.Plugin;
using Solvonex.Design.Plugin.EditorControls;

namespace Solvonex.Design
{
    /// <summary>
    /// Summary description for OPCGroupEditorPlugIn.
    /// </summary>
    [DesignerCategory("Form")]
    [ToolboxItem(false)]
    public class OPCGroupEditorPlugIn : PlugInStandard 
    {
        private FocusLabel label2;
        private FocusLabel label1;

        private EditBox NameTextBox;
        private EditBox ComputerNameTextBox;
        private FocusLabel focusLabel1;
        private FocusLabel focusLabel2;
        private EditBox OPCServerNameEditBox;
        private EditBox UpdateRateEditBox;

        private Button ComputerNameSelectorButton;
        private Button OPCServerNameSelectorButton;

        private System.ComponentModel.Container components = null;


        public OPCGroupEditorPlugIn()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        private void OPCGroupEditorPlugIn_Load(object sender, EventArgs e)
        {
            if (OPCDLLInterop.SessionHandle == -1)
                OPCDLLInterop.SessionHandle = OPCDLLInterop.EditorSessionStart();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                if (components != null)
                {
                    components.Dispose();
                }

            // stop session if one is runnning
            if (OPCDLLInterop.SessionHandle != -1)
            {
                OPCDLLInterop.EditorSessionStop(OPCDLLInterop.SessionHandle);
                OPCDLLInterop.SessionHandle = -1;
            }

            base.Dispose( disposing );
        }

        #region sub plug in overrides

        /// <summary>
        /// Nothing special to do here, however when coding your own PlugIns, replace this code with
        /// substantial code that adds all subplugins to this plugin instance. For arrays and collections
        /// remember to add it with read only ( or as required) and a title for the popup of type "Name[index]".
        /// </summary>
        public override void CreateSubPlugIns()
        {
            AddSubPlugIn(new OPCItemCollectionEditorPlugIn(), "Items", false);
        }

        public override void SetSubPlugInsValue()
        {
            SubPlugIns[0].Value = (Value as OPCGroup).Items;
        }

        #endregion


        private void InitializeComponent()
        {
            NameTextBox = new EditBox();
            label2 = new FocusLabel();
            ComputerNameTextBox = new EditBox();
            label1 = new FocusLabel();
            focusLabel1 = new FocusLabel();
            OPCServerNameEditBox = new EditBox();
            focusLabel2 = new FocusLabel();
            UpdateRateEditBox = new EditBox();
            ComputerNameSelectorButton = new Button();
            OPCServerNameSelectorButton = new Button();
            this.SuspendLayout();

            // 
            // NameTextBox
            // 
            this.NameTextBox.LoadingBegin();
            this.NameTextBox.Location = new System.Drawing.Point(104, 72);
            this.NameTextBox.Name = "NameTextBox";
            this.NameTextBox.PropertyName = "Name";
            this.NameTextBox.Size = new System.Drawing.Size(200, 20);
            this.NameTextBox.TabIndex = 0;
            this.NameTextBox.LoadingEnd();
            // 
            // label2
            // 
            this.label2.LoadingBegin();
            this.label2.FocusControl = NameTextBox;
            this.label2.Location = new System.Drawing.Point(67, 74);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(37, 15);
            this.label2.Text = "Name";
            this.label2.LoadingEnd();
            // 
            // ComputerNameTextBox
            // 
            this.ComputerNameTextBox.LoadingBegin();
            this.ComputerNameTextBox.Location = new System.Drawing.Point(104, 96);
            this.ComputerNameTextBox.Name = "ComputerNameTextBox";
            this.ComputerNameTextBox.PropertyName = "ComputerName";
            this.ComputerNameTextBox.Size = new System.Drawing.Size(200, 20);
            this.ComputerNameTextBox.TabIndex = 1;
            this.ComputerNameTextBox.LoadingEnd();
            // 
            // label1
            // 
            this.label1.LoadingBegin();
            this.label1.FocusControl = ComputerNameTextBox;
            this.label1.Location = new System.Drawing.Point(16, 98);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(88, 15);
            this.label1.Text = "Computer Name";
            this.label1.LoadingEnd();
            // 
            // focusLabel1
            // 
            this.focusLabel1.LoadingBegin();
            this.focusLabel1.FocusControl = OPCServerNameEditBox;
            this.focusLabel1.Location = new System.Drawing.Point(5, 122);
            this.focusLabel1.Name = "focusLabel1";
            this.focusLabel1.Size = new System.Drawing.Size(99, 15);
            this.focusLabel1.Text = "OPC Server Name";
            this.focusLabel1.LoadingEnd();
            // 
            // OPCServerNameEditBox
            // 
            this.OPCServerNameEditBox.LoadingBegin();
            this.OPCServerNameEditBox.Location = new System.Drawing.Point(104, 120);
            this.OPCServerNameEditBox.Name = "OPCServerNameEditBox";
            this.OPCServerNameEditBox.PropertyName = "OPCServerName";
            this.OPCServerNameEditBox.Size = new System.Drawing.Size(200, 20);
            this.OPCServerNameEditBox.TabIndex = 2;
            this.OPCServerNameEditBox.LoadingEnd();
            // 
            // focusLabel2
            // 
            this.focusLabel2.LoadingBegin();
            this.focusLabel2.FocusControl = UpdateRateEditBox;
            this.focusLabel2.Location = new System.Drawing.Point(35, 146);
            this.focusLabel2.Name = "focusLabel2";
            this.focusLabel2.Size = new System.Drawing.Size(69, 15);
            this.focusLabel2.Text = "Update Rate";
            this.focusLabel2.LoadingEnd();
            // 
            // UpdateRateEditBox
            // 
            this.UpdateRateEditBox.LoadingBegin();
            this.UpdateRateEditBox.Location = new System.Drawing.Point(104, 144);
            this.UpdateRateEditBox.Name = "UpdateRateEditBox";
            this.UpdateRateEditBox.PropertyName = "UpdateRate";
            this.UpdateRateEditBox.Size = new System.Drawing.Size(56, 20);
            this.UpdateRateEditBox.TabIndex = 3;
            this.UpdateRateEditBox.LoadingEnd();
            // 
            // ComputerNameSelectorButton
            // 
            this.ComputerNameSelectorButton.Location = new System.Drawing.Point(304, 96);
            this.ComputerNameSelectorButton.Name = "ComputerNameSelectorButton";
            this.ComputerNameSelectorButton.Size = new System.Drawing.Size(24, 23);
            this.ComputerNameSelectorButton.TabIndex = 7;
            this.ComputerNameSelectorButton.Text = "...";
            this.ComputerNameSelectorButton.Click += new EventHandler(ComputerNameSelectorButton_Click);
            // 
            // OPCServerNameSelectorButton
            // 
            this.OPCServerNameSelectorButton.Location = new System.Drawing.Point(304, 120);
            this.OPCServerNameSelectorButton.Name = "OPCServerNameSelectorButton";
            this.OPCServerNameSelectorButton.Size = new System.Drawing.Size(24, 23);
            this.OPCServerNameSelectorButton.TabIndex = 8;
            this.OPCServerNameSelectorButton.Text = "...";
            this.OPCServerNameSelectorButton.Click += new EventHandler(OPCServerNameSelectorButton_Click);

            this.Controls.Add(this.OPCServerNameSelectorButton);
            this.Controls.Add(this.ComputerNameSelectorButton);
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
            this.Load += new EventHandler(OPCGroupEditorPlugIn_Load);
            this.ResumeLayout(false);
            
        }

        private void ComputerNameSelectorButton_Click(object sender, EventArgs e)
        {
           ComputerNameTextBox.AsString = OPCDLLInterop.EditorGetComputerName(OPCDLLInterop.SessionHandle, Handle, ComputerNameTextBox.Text);
           ComputerNameTextBox.ForceUpdate();
        }

        private void OPCServerNameSelectorButton_Click(object sender, EventArgs e)
        {
           OPCServerNameEditBox.AsString = OPCDLLInterop.EditorGetOPCServerName(OPCDLLInterop.SessionHandle, Handle, ComputerNameTextBox.Text, OPCServerNameEditBox.Text);
           OPCServerNameEditBox.ForceUpdate();
        }

    }
}
