/*
 * Base of the editor panels. Value is the object the panel edits: setting it shows the object in
 * the panel's editor controls (each bound to the property its PropertyName names) and, through
 * CreateSubPlugIns, AddSubPlugIn and SetSubPlugInsValue, in its sub-plug-ins, which stand below
 * its own controls. Master is the editor dialog that holds the panel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Solvonex.Design.Plugin.EditorControls;

namespace Solvonex.Design.Plugin
{
	[ToolboxItem(false)]
	public class PlugInStandard : UserControl
	{
		#region Private Members

		private string m_Title = string.Empty;
		private object m_Value;
		private bool m_SubPlugInsCreated;
		private List<PlugInStandard> m_SubPlugIns = new List<PlugInStandard>();

		#endregion

		#region Properties

		[DefaultValue("")]
		public string Title
		{
			get { return m_Title; }
			set { m_Title = value; Invalidate(); }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object Value
		{
			get { return m_Value; }
			set
			{
				m_Value = value;
				ShowValue();
			}
		}

		[Browsable(false)]
		public PlugInEditorForm Master
		{
			get { return FindForm() as PlugInEditorForm; }
		}

		protected List<PlugInStandard> SubPlugIns
		{
			get { return m_SubPlugIns; }
		}

		#endregion

		#region Sub Plug Ins

		public virtual void CreateSubPlugIns()
		{
		}

		public virtual void SetSubPlugInsValue()
		{
		}

		/// <summary>
		/// Shows the sub-plug-in under a frame with the given title, below everything the panel
		/// already holds; the panel grows with it.
		/// </summary>
		protected void AddSubPlugIn(PlugInStandard plugIn, string title, bool readOnly)
		{
			int top = 0;
			foreach (Control control in Controls) top = Math.Max(top, control.Bottom);

			GroupBox box = new GroupBox();
			box.Text = title;
			box.Location = new Point(0, top + 8);
			box.Width = Width;
			plugIn.Location = new Point(4, 16);
			plugIn.Width = Width - 8;
			plugIn.Enabled = !readOnly;
			box.Controls.Add(plugIn);
			Controls.Add(box);
			m_SubPlugIns.Add(plugIn);

			FitBelow(box, plugIn);
			plugIn.SizeChanged += delegate { FitBelow(box, plugIn); };
		}

		private void FitBelow(Control frame, Control inner)
		{
			frame.Height = inner.Bottom + 4;
			Height = frame.Bottom;
		}

		#endregion

		#region Value

		protected virtual void ShowValue()
		{
			BindEditorControls(Controls);

			if (!m_SubPlugInsCreated)
			{
				m_SubPlugInsCreated = true;
				CreateSubPlugIns();
			}

			if (m_Value != null && m_SubPlugIns.Count > 0) SetSubPlugInsValue();
		}

		private void BindEditorControls(Control.ControlCollection controls)
		{
			foreach (Control control in controls)
			{
				if (control is PlugInStandard) continue;

				IEditorControl editorControl = control as IEditorControl;
				if (editorControl != null) editorControl.Bind(m_Value);

				BindEditorControls(control.Controls);
			}
		}

		#endregion

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			using (Font font = new Font(Font, FontStyle.Bold))
				e.Graphics.DrawString(Title, font, SystemBrushes.ControlText, 8, 8);
		}
	}
}
