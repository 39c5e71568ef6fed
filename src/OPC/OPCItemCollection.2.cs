/*
 * Keeps a component's OPC items in order and gives typed access, adding, inserting, removing and
 * searching as OPCItem. Storage, design-time editing and change tracking belong to the base class,
 * which gets its editor title and plug-in class name from the two overrides. The parameterless
 * constructor passes a null component to the base.
 */
using System;
using System.Collections;
using Solvonex.Classes;
using Solvonex.Interfaces;

namespace Solvonex.OPC
{
	public class OPCItemCollection : CollectionBase
	{
		//**********************************************
		protected override string GetPlugInTitle()
		{
			return "OPC Item Collection";
		}
		//**********************************************
		protected override string GetPlugInClassName()
		{
			return "Solvonex.Design.OPCItemCollectionEditorPlugIn";
		}
		//**********************************************
		public OPCItemCollection() : base(null)
		{
		}
		//**********************************************
		public OPCItemCollection(IComponentBase componentBase) : base(componentBase)
		{
		}
		//**********************************************
		public new OPCItem this[int index]
		{
			// The getter casts with as, so an entry that is not an OPCItem reads back as null.
			get { return (List[index] as OPCItem);}
			set { List[index] = value;}
		}
		//**********************************************
		new public void CopyTo(OPCItem[] array,int index)
		{
			((System.Collections.ICollection)this).CopyTo(array,index);
		}
		//**********************************************
		public void Add(OPCItem value)
		{
			List.Add(value);
		}
		//**********************************************
		public void Insert(int index, OPCItem value)
		{
			List.Insert(index,value);
		}
		//**********************************************
		public void Remove(OPCItem value)
		{
			List.Remove(value);
		}
		//**********************************************
		public int IndexOf(OPCItem value)
		{
			return(List.IndexOf(value));
		}
		//**********************************************
		public bool Contains(OPCItem value)
		{
			return(List.Contains(value));
		}
		//**********************************************
		public override void Reset()
		{
			// Reset removes every item through the base Clear.
			base.Clear();
		}

		//**********************************************
	}
}
