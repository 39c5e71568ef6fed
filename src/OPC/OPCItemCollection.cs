/*
 * Typed list of OPCItem objects built on the library's CollectionBase. Its add, insert, remove,
 * search and copy members pass straight to the underlying List. The plug-in title and class name
 * identify the designer editor, and Reset empties the list.
 */
using System;
using Solvonex.Interfaces;
using Solvonex.Classes;

namespace Solvonex.OPC
{
    public class OPCItemCollection : CollectionBase
    {
        protected override string GetPlugInTitle()
        {
            return "OPC Item Collection";
        }

        protected override string GetPlugInClassName()
        {
            return "Solvonex.Design.OPCItemCollectionEditorPlugIn";
        }

        #region Constructor

        /// <summary>
        /// Creates a collection with no owning component.
        /// </summary>
        public OPCItemCollection() : base(null)
        {
        }

        public OPCItemCollection(IComponentBase componentBase)
            : base(componentBase)
        {
        }

        #endregion

        #region Indexer Property

        public OPCItem this[int index]
        {
            // Returns null instead of throwing when the stored element is not an OPCItem.
            get { return List[index] as OPCItem; }
            set { List[index] = value; }
        }

        #endregion

        #region Public Methods

        public void CopyTo(OPCItem[] array, int index)
        {
            ((System.Collections.ICollection)this).CopyTo(array, index);
        }

        public void Add(OPCItem value)
        {
            List.Add(value);
        }

        public void Insert(int index, OPCItem value)
        {
            List.Insert(index, value);
        }

        public void Remove(OPCItem value)
        {
            List.Remove(value);
        }

        public int IndexOf(OPCItem value)
        {
            return List.IndexOf(value);
        }

        public bool Contains(OPCItem value)
        {
            return List.Contains(value);
        }

        /// <summary>
        /// Reset clears every item, so nothing is kept from earlier contents.
        /// </summary>
        public override void Reset()
        {
            Clear();
        }

        #endregion
    }
}
