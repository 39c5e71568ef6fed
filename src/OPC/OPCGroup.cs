/*
 * Represents one named group of data points as a designer component and mirrors it onto a native
 * group. Activate passes the name, computer, server and update rate to OPCDLLInterop.GroupAdd and
 * keeps the returned handle; a nonzero handle is what Connected means. While connected, callbacks
 * through IOPCGroupUpdate raise BeforeUpdate and AfterUpdate, then forward the same arguments to
 * the owning component if it implements IOPCData. Deactivate releases connected items before
 * deleting the native group. The item collection keeps each item's Group pointing at the group
 * that holds it.
 */
namespace Solvonex.OPC
{
    using Solvonex.Classes;
    using Solvonex.Delegates;
    using Solvonex.Design;
    using Solvonex.Interfaces;
    using System;
    using System.ComponentModel;

    [Description("OPC Group"), TypeConverter(typeof(CollectionItemConverter))]
    public class OPCGroup : SubClassBase, IOPCGroupUpdate, IOPCGroup
    {
        /// <summary>
        /// Native group handle. 0 means not connected, and Deactivate writes 0 back after deleting
        /// the group.
        /// </summary>
        private int m_Handle;
        private string m_Name;
        private string m_ComputerName;
        private string m_OPCServerName;
        private int m_UpdateRate;
        private OPCItemCollection m_Items;
        private OPCData m_OPCData;
        public event OPCGroupEventHandler BeforeUpdate;

        public event OPCGroupEventHandler AfterUpdate;

        public OPCGroup() : base()
        {
            DoCreate();
        }

        /// <summary>
        /// Releases the native group and its connected items through Deactivate, then empties and
        /// drops the item collection.
        /// </summary>
        public void Dispose()
        {
            Deactivate();
            if (m_Items != null)
            {
                m_Items.Clear();
                m_Items = null;
            }
        }

        /// <summary>
        /// Hooks the collection's add and remove events, so any item put into Items gets this group
        /// as its Group and any item taken out gets null.
        /// </summary>
        protected override void CreateObjects()
        {
            base.CreateObjects();
            m_Items = new OPCItemCollection();
            Items.ObjectAdded += new AddRemoveObjectEventHandler(Items_ObjectAdded);
            Items.ObjectRemoved += new AddRemoveObjectEventHandler(Items_ObjectRemoved);
        }

        /// <summary>
        /// Can only be set through IOPCGroup. The public OPCData property reads the same field but
        /// has no setter.
        /// </summary>
        OPCData IOPCGroup.OPCData
        {
            get
            {
                return m_OPCData;
            }
            set
            {
                m_OPCData = value;
            }
        }

        public void Activate()
        {
            this.Activate(true);
        }

        /// <summary>
        /// Refuses a connected group or one whose OPCServerName is empty; with allowExceptions
        /// false these refusals are silent. For example, a new group still at its default empty
        /// server name does nothing here but throws through the parameterless overload. A -1 handle
        /// from GroupAdd leaves the group not connected and throws only when allowExceptions is
        /// true.
        /// </summary>
        public void Activate(bool allowExceptions)
        {
            if (Connected)
            {
                if (allowExceptions)
                {
                    throw new Exception("Can not activate a group that is already connected");
                }
            }
            else if (OPCServerName == string.Empty)
            {
                if (allowExceptions)
                {
                    throw new Exception("Can not activate a group with an empty OPCServerName.");
                }
            }
            else
            {
                m_Handle = OPCDLLInterop.GroupAdd(Name, ComputerName, OPCServerName, UpdateRate, this);
                if (m_Handle == -1)
                {
                    m_Handle = 0;
                    if (allowExceptions)
                    {
                        throw new Exception("Failed to activate group (" + Name + ").");
                    }
                }
            }
        }

        /// <summary>
        /// Local AfterUpdate subscribers run first, then the owner's DoAfterGroupUpdate receives
        /// the same args object. An owner that is not IOPCData is skipped. BeforeUpdate below keeps
        /// the same order.
        /// </summary>
        void IOPCGroupUpdate.AfterUpdate(int handle)
        {
            OPCGroupEventArgs args = new OPCGroupEventArgs(this);
            if (this.AfterUpdate != null)
            {
                this.AfterUpdate(this, args);
            }
            if (base.ComponentBase != null)
            {
                IOPCData opcData = base.ComponentBase as IOPCData;
                if (opcData != null)
                {
                    opcData.DoAfterGroupUpdate(args);
                }
            }
        }

        void IOPCGroupUpdate.BeforeUpdate(int handle)
        {
            OPCGroupEventArgs args = new OPCGroupEventArgs(this);
            if (this.BeforeUpdate != null)
            {
                this.BeforeUpdate(this, args);
            }
            if (base.ComponentBase != null)
            {
                IOPCData opcData = base.ComponentBase as IOPCData;
                if (opcData != null)
                {
                    opcData.DoBeforeGroupUpdate(args);
                }
            }
        }

        /// <summary>
        /// Connected items are deactivated first, so none is left referring to the group being
        /// deleted. Resetting the handle to 0 then makes Connected false.
        /// </summary>
        public void Deactivate()
        {
            if (Connected)
            {
                foreach (OPCItem item in Items)
                {
                    if (item.Connected)
                    {
                        item.Deactivate();
                    }
                }
                OPCDLLInterop.GroupDelete(m_Handle);
                m_Handle = 0;
            }
        }

        protected override string GetPlugInClassName()
        {
            return "Solvonex.Design.OPCGroupEditorPlugIn";
        }

        protected override string GetPlugInTitle()
        {
            return "OPC Group";
        }

        private void Items_ObjectAdded(object sender, ObjectEventArgs e)
        {
            (e.Object as IOPCItem).Group = this;
        }

        private void Items_ObjectRemoved(object sender, ObjectEventArgs e)
        {
            (e.Object as IOPCItem).Group = null;
        }

        /// <summary>
        /// The Windows Forms designer finds Reset and ShouldSerialize methods by property name and
        /// uses them to restore defaults and to decide what to write into designer code. Here they
        /// defer to the base class's per-property default tracking.
        /// </summary>
        private void ResetComputerName()
        {
            base.PropertyReset("ComputerName");
        }

        private void ResetItems()
        {
            Items.Reset();
        }

        private void ResetName()
        {
            base.PropertyReset("Name");
        }

        private void ResetOPCServerName()
        {
            base.PropertyReset("OPCServerName");
        }

        private void ResetUpdateRate()
        {
            base.PropertyReset("UpdateRate");
        }

        public void Suspend()
        {
            if (Connected)
            {
                OPCDLLInterop.GroupSuspend(m_Handle);
            }
        }

        public void Resume()
        {
            if (Connected)
            {
                OPCDLLInterop.GroupResume(m_Handle);
            }
        }

        /// <summary>
        /// The name "Group" is what OPCGroupCollection renames to a numbered name. The empty
        /// OPCServerName keeps Activate from registering the group until a server is set.
        /// </summary>
        protected override void SetDefaults()
        {
            base.SetDefaults();
            Name = "Group";
            ComputerName = "Local";
            OPCServerName = "";
            UpdateRate = 500;
        }

        private bool ShouldSerializeComputerName()
        {
            return base.PropertyShouldSerialize("ComputerName");
        }

        /// <summary>
        /// Items is written to designer code only when it holds at least one item.
        /// </summary>
        private bool ShouldSerializeItems()
        {
            return (Items.Count != 0);
        }

        private bool ShouldSerializeName()
        {
            return base.PropertyShouldSerialize("Name");
        }

        private bool ShouldSerializeOPCServerName()
        {
            return base.PropertyShouldSerialize("OPCServerName");
        }

        private bool ShouldSerializeUpdateRate()
        {
            return base.PropertyShouldSerialize("UpdateRate");
        }

        public override string ToString()
        {
            if (this.Name == string.Empty)
            {
                return "<No Name>";
            }
            return this.Name;
        }

        public bool Connected
        {
            get
            {
                return (m_Handle != 0);
            }
        }

        /// <summary>
        /// Setting the owner also passes it to the item collection, so the group and its items
        /// share one owning component.
        /// </summary>
        protected override IComponentBase ComponentBase
        {
            get
            {
                return base.ComponentBase;
            }
            set
            {
                base.ComponentBase = value;
                ((ICollectionBase) m_Items).ComponentBase = this.ComponentBase;
            }
        }

        public string ComputerName
        {
            get
            {
                return m_ComputerName;
            }
            // Null becomes an empty string and other values are trimmed, so " Local " is stored as
            // "Local". The value reaches PropertyUpdateDefault before the comparison, and a change
            // event fires only when the stored text differs. Nothing here sends the new value to
            // an already connected native group.
            set
            {
                if (value == null)
                {
                    value = string.Empty;
                }
                else
                {
                    value = value.Trim();
                }
                base.PropertyUpdateDefault("ComputerName", value);
                if (this.ComputerName != value)
                {
                    m_ComputerName = value;
                    base.DoPropertyChange(this, "ComputerName");
                }
            }
        }

        [Category("Solvonex"), Description(""), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public OPCItemCollection Items
        {
            get
            {
                return m_Items;
            }
        }

        public string Name
        {
            get
            {
                return m_Name;
            }
            // Same normalisation and change rules as ComputerName. An empty name makes ToString
            // return "<No Name>".
            set
            {
                if (value == null)
                {
                    value = string.Empty;
                }
                else
                {
                    value = value.Trim();
                }
                base.PropertyUpdateDefault("Name", value);
                if (this.Name != value)
                {
                    m_Name = value;
                    base.DoPropertyChange(this, "Name");
                }
            }
        }

        public OPCData OPCData
        {
            get
            {
                return m_OPCData;
            }
        }

        public string OPCServerName
        {
            get
            {
                return m_OPCServerName;
            }
            // Same normalisation; an empty or whitespace-only value leaves the group unable to
            // activate.
            set
            {
                if (value == null)
                {
                    value = string.Empty;
                }
                else
                {
                    value = value.Trim();
                }
                base.PropertyUpdateDefault("OPCServerName", value);
                if (this.OPCServerName != value)
                {
                    m_OPCServerName = value;
                    base.DoPropertyChange(this, "OPCServerName");
                }
            }
        }

        /// <summary>
        /// A group with no native handle reports itself as suspended; otherwise the native library
        /// is asked.
        /// </summary>
        public bool Suspended
        {
            get
            {
                if (!Connected)
                {
                    return true;
                }
                return OPCDLLInterop.GroupGetSuspended(m_Handle);
            }
        }

        public int UpdateRate
        {
            get
            {
                return m_UpdateRate;
            }
            // The rate is neither checked nor normalised. Once stored, it is sent to the native
            // group straight away if connected.
            set
            {
                base.PropertyUpdateDefault("UpdateRate", value);
                if (this.UpdateRate != value)
                {
                    m_UpdateRate = value;
                    base.DoPropertyChange(this, "UpdateRate");
                    if (Connected)
                    {
                        OPCDLLInterop.GroupSetUpdateRate(m_Handle, m_UpdateRate);
                    }
                }
            }
        }
    }
}
