/*
 * Base of the objects that a component holds in its collections (groups, items, links). DoCreate
 * builds the objects and sets the defaults, as in ComponentBase. While SetDefaults runs, each
 * PropertyUpdateDefault call records the value as that property's default; PropertyShouldSerialize
 * then tells whether the value now differs from it, and PropertyReset sets it back. ComponentBase
 * is the component that owns the object, handed in by the collection that holds it;
 * DoPropertyChange tells that component's designer host that the component changed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Reflection;
using Solvonex.Interfaces;
using Solvonex.Design.Plugin;

namespace Solvonex.Classes
{
	[Editor(typeof(PlugInEditor), typeof(UITypeEditor))]
	public abstract class SubClassBase : ISubClassBase, IPlugInOwner
	{
		#region Private Members

		private IComponentBase m_ComponentBase;
		private Dictionary<string, object> m_Defaults = new Dictionary<string, object>();
		private bool m_SettingDefaults;

		#endregion

		#region Create

		protected void DoCreate()
		{
			CreateObjects();
			m_SettingDefaults = true;
			try
			{
				SetDefaults();
			}
			finally
			{
				m_SettingDefaults = false;
			}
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

		#region Owner

		protected virtual IComponentBase ComponentBase
		{
			get { return m_ComponentBase; }
			set { m_ComponentBase = value; }
		}

		/// <summary>
		/// The owning component, for the collection that holds this object and for the editors.
		/// </summary>
		internal IComponentBase Owner
		{
			get { return ComponentBase; }
			set { ComponentBase = value; }
		}

		IControlBase ISubClassBase.ControlBase
		{
			get { return ComponentBase as IControlBase; }
		}

		#endregion

		#region Property Defaults

		protected void PropertyUpdateDefault(string propertyName, object value)
		{
			if (m_SettingDefaults) m_Defaults[propertyName] = value;
		}

		protected bool PropertyShouldSerialize(string propertyName)
		{
			object defaultValue;
			if (!m_Defaults.TryGetValue(propertyName, out defaultValue)) return true;

			return !Equals(GetProperty(propertyName).GetValue(this, null), defaultValue);
		}

		protected void PropertyReset(string propertyName)
		{
			object defaultValue;
			if (m_Defaults.TryGetValue(propertyName, out defaultValue))
				GetProperty(propertyName).SetValue(this, defaultValue, null);
		}

		private PropertyInfo GetProperty(string propertyName)
		{
			return GetType().GetProperty(propertyName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		}

		#endregion

		#region Property Change

		/// <summary>
		/// Marks the owning component as changed in its designer, so that designer code is written
		/// again; outside a designer nothing happens.
		/// </summary>
		protected void DoPropertyChange(object sender, string propertyName)
		{
			NotifyChanged(ComponentBase);
		}

		internal static void NotifyChanged(IComponent component)
		{
			if (component == null || component.Site == null) return;

			IComponentChangeService changeService = component.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
			if (changeService != null) changeService.OnComponentChanged(component, null, null, null);
		}

		#endregion
	}
}
