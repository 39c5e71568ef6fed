using System;
using System.Collections;
using System.ComponentModel;

using Solvonex.OPC;
using Solvonex.Delegates;

namespace Solvonex.OPC
{
    // OPCLink Connection Collection class.
    public class OPCLinkCollection : Solvonex.Classes.CollectionBase
    {
        #region Plug In Editor Overrides

        protected override string GetPlugInTitle()
        {
            return "OPC Link Collection";
        }

        protected override string GetPlugInClassName()
        {
            return "Solvonex.Design.OPCLinkCollectionEditorPlugIn";
        }

        #endregion

        public OPCLinkCollection() : base(null)
        {
        }

        public OPCLinkCollection(Solvonex.Interfaces.IComponentBase componentBase)
            : base(componentBase)
        {
        }

        // return the pLink from the CollectionBase.
        public OPCLink this[int index]
        {
            get
            {
                return this.List[index] as OPCLink; // Does a conversion from object to OPCLink.
            }
            set
            {
                this.List[index] = value;
            }
        }
        public void CopyTo(OPCLink[] array, int index)
        {
            ((ICollection)this).CopyTo(array, index);
        }
        public void Add(OPCLink value)
        {
            this.List.Add(value);  // Upcasts from OPCLink to generic object.
        }
        public void Insert(int index, OPCLink value)
        {
            this.List.Insert(index, value);
        }
        public void Remove(OPCLink value)
        {
            this.List.Remove(value);
        }
        public int IndexOf(OPCLink value)
        {
            return (this.List.IndexOf(value));
        }

        public bool Contains(OPCLink value)
        {

            return (this.List.Contains(value));

        }

        /// <summary>
        /// Have to remove the items in the collection otherwise all under layers stay hanging around.
        /// </summary>
        public override void Reset()
        {
            base.Clear();
        }


    }  // OPCLinkCollection class
}  // Solvonex.OPC name space
