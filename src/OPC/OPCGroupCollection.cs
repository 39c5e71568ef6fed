/*
 * Holds a component's OPCGroup objects as a typed list over CollectionBase. Any added group still
 * at the default name "Group" is given a numbered name above those already in use.
 */
namespace Solvonex.OPC
{
    using Solvonex.Classes;
    using Solvonex.Interfaces;
    using System;
    using System.Globalization;

    public class OPCGroupCollection : CollectionBase
    {
        public OPCGroupCollection() : base(null)
        {
        }

        public OPCGroupCollection(IComponentBase componentBase) : base(componentBase)
        {
        }

        public void Add(OPCGroup value)
        {
            base.List.Add(value);
        }

        public bool Contains(OPCGroup value)
        {
            return base.List.Contains(value);
        }

        public void CopyTo(OPCGroup[] array, int index)
        {
            ((System.Collections.ICollection) this).CopyTo(array, index);
        }

        protected override string GetPlugInClassName()
        {
            return "Solvonex.Design.OPCGroupCollectionEditorPlugIn";
        }

        protected override string GetPlugInTitle()
        {
            return "OPC Group Collection";
        }

        public int IndexOf(OPCGroup value)
        {
            return base.List.IndexOf(value);
        }

        public void Insert(int index, OPCGroup value)
        {
            base.List.Insert(index, value);
        }

        /// <summary>
        /// Reset empties the collection rather than restoring any defaults.
        /// </summary>
        public override void Reset()
        {
            base.Clear();
        }

        public void Remove(OPCGroup value)
        {
            base.List.Remove(value);
        }

        /// <summary>
        /// Only a group still named "Group" is renamed. For each existing name that starts with
        /// "Group" in any letter case, the rest must parse as a plain invariant-culture number,
        /// with only surrounding spaces allowed; the largest wins. Unparsable rests, including the
        /// empty rest of a bare "Group", count for nothing. With "Group 1", "group 3" and "Group A"
        /// present the maximum is 3, so the new name is built from 4.
        /// </summary>
        protected override void SetupObjectBeforeAmbientControlBaseConnection(object value)
        {
            base.SetupObjectBeforeAmbientControlBaseConnection(value);
            OPCGroup group = value as OPCGroup;
            if (group.Name == "Group")
            {
                int highest = 0;
                foreach (OPCGroup existing in this)
                {
                    if (existing.Name.ToUpper().StartsWith("Group".ToUpper()))
                    {
                        string rest = existing.Name.Substring("Group".Length);
                        double number;
                        if (double.TryParse(rest, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite, CultureInfo.InvariantCulture, out number) && ((int)number > highest))
                        {
                            highest = (int)number;
                        }
                    }
                }
                group.Name = "Group " + Convert2.ToString(highest + 1);
            }
        }

        public OPCGroup this[int index]
        {
            get
            {
                return (base.List[index] as OPCGroup);
            }
            set
            {
                base.List[index] = value;
            }
        }
    }
}
