/*
 * The plug-in editor: a dialog that shows the panel that a component, sub-class object or
 * collection names through its plug-in class name, titled by its plug-in title. OriginalInstance
 * is the component whose designer or property grid opened the editor. PlugInEditor opens it from
 * the property grid's "..." button; ComponentBaseDesigner opens it as the component's default
 * action.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Solvonex.Classes;

namespace Solvonex.Design.Plugin
{
	//************************************
	internal interface IPlugInOwner
	{
		string PlugInTitle { get; }
		string PlugInClassName { get; }
	}

	//************************************
	public class PlugInEditorForm : Form
	{
		private object m_OriginalInstance;

		public PlugInEditorForm(object originalInstance, object value)
		{
			m_OriginalInstance = originalInstance;

			IPlugInOwner owner = (IPlugInOwner)value;
			PlugInStandard plugIn = (PlugInStandard)Activator.CreateInstance(GetType().Assembly.GetType(owner.PlugInClassName, true));

			Button okButton = new Button();
			okButton.Text = "OK";
			okButton.DialogResult = DialogResult.OK;
			okButton.Dock = DockStyle.Bottom;

			Panel panel = new Panel();
			panel.AutoScroll = true;
			panel.Dock = DockStyle.Fill;
			panel.Controls.Add(plugIn);

			Text = owner.PlugInTitle;
			ClientSize = new System.Drawing.Size(plugIn.Width + 24, 480);
			StartPosition = FormStartPosition.CenterParent;
			AcceptButton = okButton;
			Controls.Add(panel);
			Controls.Add(okButton);

			plugIn.Value = value;
		}

		public object OriginalInstance
		{
			get { return m_OriginalInstance; }
		}

		/// <summary>
		/// Shows the editor for value and then marks the component as changed in its designer.
		/// </summary>
		internal static void Edit(object originalInstance, object value, IWindowsFormsEditorService editorService)
		{
			using (PlugInEditorForm form = new PlugInEditorForm(originalInstance, value))
			{
				if (editorService != null) editorService.ShowDialog(form);
				else form.ShowDialog();
			}
			SubClassBase.NotifyChanged(originalInstance as IComponent);
		}
	}

	//************************************
	/// <summary>
	/// The property grid's "..." editor of components, sub-class objects and collections.
	/// </summary>
	public class PlugInEditor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}

		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			object instance = (context != null) ? context.Instance : null;
			SubClassBase subClass = instance as SubClassBase;
			object originalInstance = (subClass != null) ? subClass.Owner : instance;

			IWindowsFormsEditorService editorService = null;
			if (provider != null) editorService = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;

			PlugInEditorForm.Edit(originalInstance, value, editorService);
			return value;
		}
	}
}
