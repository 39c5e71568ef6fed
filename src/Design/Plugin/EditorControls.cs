/*
 * Controls of the editor panels. EditBox and ComboBox show the property of the panel's Value that
 * PropertyName names and write an edit back to it: when the user leaves the box, on a new choice
 * in the list, or on ForceUpdate. The ComboBox lists the names of an enum property. FocusLabel
 * gives the focus to its FocusControl when clicked. LoadingBegin and LoadingEnd bracket a
 * control's set-up, during which nothing is written.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Solvonex.Design.Plugin.EditorControls
{
	//************************************
	internal interface IEditorControl
	{
		void Bind(object instance);
	}

	//************************************
	/// <summary>
	/// The property of an edited object that one editor control shows, read and written as text.
	/// </summary>
	internal class PropertyBinding
	{
		public string PropertyName = string.Empty;
		public object Instance;
		public int Loading;

		public PropertyDescriptor Property
		{
			get
			{
				if (Instance == null) return null;
				return TypeDescriptor.GetProperties(Instance)[PropertyName];
			}
		}

		public string Read()
		{
			PropertyDescriptor property = Property;
			if (property == null) return string.Empty;
			return property.Converter.ConvertToString(property.GetValue(Instance));
		}

		/// <summary>
		/// Text that the property's type can't take leaves the property as it was.
		/// </summary>
		public void Write(string text)
		{
			PropertyDescriptor property = Property;
			if (property == null || Loading > 0) return;
			try
			{
				property.SetValue(Instance, property.Converter.ConvertFromString(text));
			}
			catch (Exception e)
			{
				if (!(e is FormatException) && !(e.InnerException is FormatException) && !(e is ArgumentException)) throw;
			}
		}
	}

	//************************************
	[ToolboxItem(false)]
	public class EditBox : TextBox, IEditorControl
	{
		private PropertyBinding m_Binding = new PropertyBinding();

		[DefaultValue("")]
		public string PropertyName
		{
			get { return m_Binding.PropertyName; }
			set { m_Binding.PropertyName = value; }
		}

		[Browsable(false)]
		public string AsString
		{
			get { return Text; }
			set { Text = value; }
		}

		public void LoadingBegin() { m_Binding.Loading++; }

		public void LoadingEnd() { m_Binding.Loading--; }

		void IEditorControl.Bind(object instance)
		{
			m_Binding.Instance = instance;
			Text = m_Binding.Read();
		}

		/// <summary>
		/// Writes the text to the property and shows what the property then holds.
		/// </summary>
		public void ForceUpdate()
		{
			m_Binding.Write(Text);
			Text = m_Binding.Read();
		}

		protected override void OnValidated(EventArgs e)
		{
			ForceUpdate();
			base.OnValidated(e);
		}
	}

	//************************************
	[ToolboxItem(false)]
	public class ComboBox : System.Windows.Forms.ComboBox, IEditorControl
	{
		private PropertyBinding m_Binding = new PropertyBinding();

		[DefaultValue("")]
		public string PropertyName
		{
			get { return m_Binding.PropertyName; }
			set { m_Binding.PropertyName = value; }
		}

		[Browsable(false)]
		public string AsString
		{
			get { return Text; }
			set
			{
				int index = Items.IndexOf(value);
				if (index != -1) SelectedIndex = index;
				else Text = value;
			}
		}

		public void LoadingBegin() { m_Binding.Loading++; }

		public void LoadingEnd() { m_Binding.Loading--; }

		void IEditorControl.Bind(object instance)
		{
			m_Binding.Instance = instance;
			LoadingBegin();
			Items.Clear();
			PropertyDescriptor property = m_Binding.Property;
			if (property != null && property.PropertyType.IsEnum)
				Items.AddRange(Enum.GetNames(property.PropertyType));
			AsString = m_Binding.Read();
			LoadingEnd();
		}

		public void ForceUpdate()
		{
			m_Binding.Write(Text);
			LoadingBegin();
			AsString = m_Binding.Read();
			LoadingEnd();
		}

		protected override void OnSelectedIndexChanged(EventArgs e)
		{
			base.OnSelectedIndexChanged(e);
			if (m_Binding.Loading == 0) ForceUpdate();
		}
	}

	//************************************
	[ToolboxItem(false)]
	public class FocusLabel : Label
	{
		private Control m_FocusControl;

		[DefaultValue(null)]
		public Control FocusControl
		{
			get { return m_FocusControl; }
			set { m_FocusControl = value; }
		}

		public void LoadingBegin() { SuspendLayout(); }

		public void LoadingEnd() { ResumeLayout(); }

		protected override void OnClick(EventArgs e)
		{
			base.OnClick(e);
			if (m_FocusControl != null) m_FocusControl.Focus();
		}
	}
}
