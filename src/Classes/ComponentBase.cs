/*
 * Base of the library's components. DoCreate builds the component's objects (CreateObjects) and
 * then gives its properties their defaults (SetDefaults). Form is the form the component works on;
 * designer code sets it, and once designer code ends initialisation (ISupportInitialize.EndInit)
 * Loaded runs. The plug-in title and class name name the editor panel of the component.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using Solvonex.Interfaces;
using Solvonex.Design.Plugin;

namespace Solvonex.Classes
{
	[Editor(typeof(PlugInEditor), typeof(UITypeEditor))]
	public abstract class ComponentBase : Component, IComponentBase, ISupportInitialize, IPlugInOwner
	{
		#region Private Members

		private Form m_Form;

		#endregion

		#region Create

		protected void DoCreate()
		{
			CreateObjects();
			SetDefaults();
		}

		protected virtual void CreateObjects()
		{
		}

		protected virtual void SetDefaults()
		{
		}

		#endregion

		#region Plug In

		protected abstract string GetPlugInTitle();

		protected abstract string GetPlugInClassName();

		string IPlugInOwner.PlugInTitle
		{
			get { return GetPlugInTitle(); }
		}

		string IPlugInOwner.PlugInClassName
		{
			get { return GetPlugInClassName(); }
		}

		#endregion

		#region Form

		[Category("Solvonex")]
		[Description("The form whose controls the component works with.")]
		[DefaultValue(null)]
		public Form Form
		{
			get { return m_Form; }
			set { m_Form = value; }
		}

		public void SetForm(Form form)
		{
			Form = form;
		}

		#endregion

		#region Loaded

		void ISupportInitialize.BeginInit()
		{
		}

		void ISupportInitialize.EndInit()
		{
			Loaded();
		}

		/// <summary>
		/// Runs once designer code has set the component up.
		/// </summary>
		protected virtual void Loaded()
		{
		}

		#endregion
	}
}
