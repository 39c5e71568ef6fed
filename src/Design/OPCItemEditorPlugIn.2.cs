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
    /// Summary description for OPCItemEditorPlugIn.
    /// </summary>
    [DesignerCategory("Form")] 
    [ToolboxItem(false)]
    public class OPCItemEditorPlugIn : PlugInStandard 
    {
        private FocusLabel label2;
        private EditBox NameTextBox;
        private Solvonex.Design.Plugin.EditorControls.ComboBox DataTypeComboBox;
        private FocusLabel focusLabel1;
        private Button ItemNameSelectorButton;

        private System.ComponentModel.Container components = null;

        public OPCItemEditorPlugIn()
        {
            InitializeComponent();
        }

        private void OPCItemEditorPlugIn_Load(object sender, EventArgs e)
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
            AddSubPlugIn(new OPCLinkCollectionEditorPlugIn(), "Links", false);
        }

        public override void SetSubPlugInsValue()
        {
            SubPlugIns[0].Value = (Value as OPCItem).Links;
        }

        #endregion

        private void InitializeComponent()
        {
            NameTextBox = new EditBox();
            label2 = new FocusLabel();
            DataTypeComboBox = new Solvonex.Design.Plugin.EditorControls.ComboBox();
            focusLabel1 = new FocusLabel();
            ItemNameSelectorButton = new Button();
            this.SuspendLayout();

            // 
            // NameTextBox
            // 
            this.NameTextBox.LoadingBegin();
            this.NameTextBox.Location = new System.Drawing.Point(104, 72);
            this.NameTextBox.Name = "NameTextBox";
            this.NameTextBox.PropertyName = "Name";
            this.NameTextBox.Size = new System.Drawing.Size(160, 20);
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
            // DataTypeComboBox
            // 
            this.DataTypeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.DataTypeComboBox.Location = new System.Drawing.Point(104, 104);
            this.DataTypeComboBox.MaxDropDownItems = 20;
            this.DataTypeComboBox.Name = "DataTypeComboBox";
            this.DataTypeComboBox.PropertyName = "DataType";
            this.DataTypeComboBox.Size = new System.Drawing.Size(160, 21);
            this.DataTypeComboBox.TabIndex = 1;
            // 
            // focusLabel1
            // 
            this.focusLabel1.LoadingBegin();
            this.focusLabel1.FocusControl = DataTypeComboBox;
            this.focusLabel1.Location = new System.Drawing.Point(46, 106);
            this.focusLabel1.Name = "focusLabel1";
            this.focusLabel1.Size = new System.Drawing.Size(58, 15);
            this.focusLabel1.Text = "Data Type";
            this.focusLabel1.LoadingEnd();
            // 
            // ItemNameSelectorButton
            // 
            this.ItemNameSelectorButton.Location = new System.Drawing.Point(264, 72);
            this.ItemNameSelectorButton.Name = "ItemNameSelectorButton";
            this.ItemNameSelectorButton.Size = new System.Drawing.Size(24, 23);
            this.ItemNameSelectorButton.TabIndex = 8;
            this.ItemNameSelectorButton.Text = "...";
            this.ItemNameSelectorButton.Click += new EventHandler(ItemNameSelectorButton_Click);

            this.Controls.Add(this.ItemNameSelectorButton);
            this.Controls.Add(this.DataTypeComboBox);
            this.Controls.Add(this.focusLabel1);
            this.Controls.Add(this.NameTextBox);
            this.Controls.Add(this.label2);
            this.Name = "OPCItemEditorPlugIn";
            this.Size = new System.Drawing.Size(328, 400);
            this.Load += new EventHandler(OPCItemEditorPlugIn_Load);
            this.ResumeLayout(false);

        }

        private void ItemNameSelectorButton_Click(object sender, EventArgs e)
        {
            OPCItem Item = Value as OPCItem;
            string ComputerName = Item.Group.ComputerName;
            string OPCServerName= Item.Group.OPCServerName;

            NameTextBox.AsString = OPCDLLInterop.EditorGetItemName(OPCDLLInterop.SessionHandle, Handle, ComputerName, OPCServerName, NameTextBox.Text);
            NameTextBox.ForceUpdate();
        }
    }
}
