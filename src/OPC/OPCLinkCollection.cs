/*
 * Typed list of OPCLink objects on the library's CollectionBase, with each member passing straight
 * to the underlying List. OPCItem subscribes to its ObjectAdded and ObjectRemoved events to keep
 * each link's Item set, and Reset empties the collection.
 */
using System;
using Solvonex.Interfaces;
using Solvonex.Classes;

namespace Solvonex.OPC
{
    public class OPCLinkCollection : CollectionBase
    {
        protected override string GetPlugInTitle()
        {
            return "OPC Link Collection";
        }

        protected override string GetPlugInClassName()
        {
            return "Solvonex.Design.OPCLinkCollectionEditorPlugIn";
        }

        #region Constructor

        /// <summary>
        /// Creates a collection with no owning component.
        /// </summary>
        public OPCLinkCollection() : base(null)
        {
        }

        public OPCLinkCollection(IComponentBase componentBase)
            : base(componentBase)
        {
        }

        #endregion

        #region Indexer Property

        public OPCLink this[int index]
        {
            // Returns null instead of throwing when the stored element is not an OPCLink.
            get { return List[index] as OPCLink; }
            set { List[index] = value; }
        }

        #endregion

        #region Public Methods

        public void CopyTo(OPCLink[] array, int index)
        {
            ((System.Collections.ICollection)this).CopyTo(array, index);
        }

        public void Add(OPCLink value)
        {
            List.Add(value);
        }

        public void Insert(int index, OPCLink value)
        {
            List.Insert(index, value);
        }

        public void Remove(OPCLink value)
        {
            List.Remove(value);
        }

        public int IndexOf(OPCLink value)
        {
            return List.IndexOf(value);
        }

        public bool Contains(OPCLink value)
        {
            return List.Contains(value);
        }

        public override void Reset()
        {
            Clear();
        }

        #endregion
    }
}
