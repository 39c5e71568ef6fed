/*
 * Base of the library's typed collections: an IList over a List of objects that belongs to an
 * owning component. Inserting an object first lets the derived collection set it up
 * (SetupObjectBeforeAmbientControlBaseConnection), then gives it the owner as its ComponentBase and
 * raises ObjectAdded; removing or clearing raises ObjectRemoved for each object taken out. Setting
 * the owner through ICollectionBase hands it on to every object already held.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using Solvonex.Interfaces;
using Solvonex.Design.Plugin;

namespace Solvonex.Classes
{
	[Editor(typeof(PlugInEditor), typeof(UITypeEditor))]
	public abstract class CollectionBase : IList, ICollectionBase, IPlugInOwner
	{
		#region Private Members

		private List<object> m_List = new List<object>();
		private IComponentBase m_ComponentBase;

		#endregion

		#region Events

		public event AddRemoveObjectEventHandler ObjectAdded;

		public event AddRemoveObjectEventHandler ObjectRemoved;

		#endregion

		#region Create

		protected CollectionBase(IComponentBase componentBase)
		{
			m_ComponentBase = componentBase;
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

		IComponentBase ICollectionBase.ComponentBase
		{
			get { return m_ComponentBase; }
			set
			{
				m_ComponentBase = value;
				foreach (object item in m_List) Connect(item, value);
			}
		}

		private static void Connect(object value, IComponentBase componentBase)
		{
			SubClassBase subClass = value as SubClassBase;
			if (subClass != null) subClass.Owner = componentBase;
		}

		#endregion

		#region Object Setup

		/// <summary>
		/// Runs for each inserted object before it joins the list and gets the owner.
		/// </summary>
		protected virtual void SetupObjectBeforeAmbientControlBaseConnection(object value)
		{
		}

		public virtual void Reset()
		{
		}

		#endregion

		#region List

		protected IList List
		{
			get { return this; }
		}

		public int Count
		{
			get { return m_List.Count; }
		}

		public void Clear()
		{
			while (m_List.Count > 0) RemoveAt(m_List.Count - 1);
		}

		public void RemoveAt(int index)
		{
			object value = m_List[index];
			m_List.RemoveAt(index);
			Connect(value, null);
			if (ObjectRemoved != null) ObjectRemoved(this, new ObjectEventArgs(value));
		}

		public IEnumerator GetEnumerator()
		{
			return m_List.GetEnumerator();
		}

		object IList.this[int index]
		{
			get { return m_List[index]; }
			set
			{
				RemoveAt(index);
				((IList)this).Insert(index, value);
			}
		}

		int IList.Add(object value)
		{
			((IList)this).Insert(m_List.Count, value);
			return m_List.Count - 1;
		}

		void IList.Insert(int index, object value)
		{
			SetupObjectBeforeAmbientControlBaseConnection(value);
			m_List.Insert(index, value);
			Connect(value, m_ComponentBase);
			if (ObjectAdded != null) ObjectAdded(this, new ObjectEventArgs(value));
		}

		void IList.Remove(object value)
		{
			int index = m_List.IndexOf(value);
			if (index != -1) RemoveAt(index);
		}

		bool IList.Contains(object value)
		{
			return m_List.Contains(value);
		}

		int IList.IndexOf(object value)
		{
			return m_List.IndexOf(value);
		}

		bool IList.IsReadOnly
		{
			get { return false; }
		}

		bool IList.IsFixedSize
		{
			get { return false; }
		}

		void ICollection.CopyTo(Array array, int index)
		{
			((ICollection)m_List).CopyTo(array, index);
		}

		bool ICollection.IsSynchronized
		{
			get { return false; }
		}

		object ICollection.SyncRoot
		{
			get { return this; }
		}

		#endregion
	}
}
