using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Solvonex.Classes;
using Solvonex.Design;
using Solvonex.Interfaces;
using Solvonex.Delegates;


namespace Solvonex.OPC
{
    // OPCGroup class
    [TypeConverter(typeof(Solvonex.Design.CollectionItemConverter))]
    [Description("OPC Group")]
    public class OPCGroup : SubClassBase, IOPCGroupUpdate, IOPCGroup 
    {
        #region private property storage

        private int m_Handle;   // not persisted - returned by OPC Group add function

        private string m_Name;
        private string m_ComputerName;
        private string m_OPCServerName;
        private int m_UpdateRate;

        private OPCItemCollection m_Items;

        // control pointers
        private OPCData m_OPCData;

        #endregion

        #region Plug In Editor Overrides

        protected override string GetPlugInTitle()
        {
            return "OPC Group";
        }

        protected override string GetPlugInClassName()
        {
            return "Solvonex.Design.OPCGroupEditorPlugIn";
        }

        #endregion

        #region IOPCGroup

        OPCData IOPCGroup.OPCData
        {
            set { m_OPCData = value; }
            get { return m_OPCData; }
        }

        #endregion

        #region events

        // user events
        /// <summary>
        /// Raised before the items in this group are updated.
        /// </summary>
        public event OPCGroupEventHandler BeforeUpdate;

        /// <summary>
        /// Raised after the items in this group have been updated.
        /// </summary>
        public event OPCGroupEventHandler AfterUpdate;

        #endregion

        public OPCGroup()
        {
            DoCreate(); // Sequence of called events: CreateObjects, SetDefaults.
        }

        public void Dispose()      
        {
            // remove all objects in the collections, this will remove all of the OPC Items.
            if (m_Items != null) { m_Items.Clear(); m_Items = null; }

            // deactivate OPC Group
            Deactivate();
        }

        protected override void CreateObjects()
        {
            base.CreateObjects();

            // create objects
            m_Items = new OPCItemCollection();

            // attach to update events
            Items.ObjectAdded += new AddRemoveObjectEventHandler(Items_ObjectAdded);
            Items.ObjectRemoved += new AddRemoveObjectEventHandler(Items_ObjectRemoved);
        }

        protected override void SetDefaults()
        {
            base.SetDefaults();

            // set local property defaults
            Name = "Group";
            ComputerName = "Local";
            OPCServerName = "";
            UpdateRate = 500;
        }

        #region exposed properties and functions

        #region Name

        private bool ShouldSerializeName() { return PropertyShouldSerialize("Name"); }
        private void ResetName() { PropertyReset("Name"); }

        public string Name
        {
            get
            {
                return m_Name;
            }
            set
            {
                if (value == null)
                    value = string.Empty;
                else
                    value = value.Trim();

                PropertyUpdateDefault("Name", value);

                if (Name != value)
                {
                    m_Name = value;

                    DoPropertyChange(this, "Name");
                }
            }
        }

        #endregion

        #region ComputerName

        private bool ShouldSerializeComputerName() { return PropertyShouldSerialize("ComputerName"); }
        private void ResetComputerName() { PropertyReset("ComputerName"); }

        public string ComputerName
        {
            get
            {
                return m_ComputerName;
            }
            set
            {
                if (value == null)
                    value = string.Empty;
                else
                    value = value.Trim();

                PropertyUpdateDefault("ComputerName", value);

                if (ComputerName != value)
                {
                    m_ComputerName = value;

                    DoPropertyChange(this, "ComputerName");
                }
            }
        }

        #endregion

        #region OPCServerName

        private bool ShouldSerializeOPCServerName() { return PropertyShouldSerialize("OPCServerName"); }
        private void ResetOPCServerName() { PropertyReset("OPCServerName"); }

        public string OPCServerName
        {
            get
            {
                return m_OPCServerName;
            }
            set
            {
                if (value == null)
                    value = string.Empty;
                else
                    value = value.Trim();

                PropertyUpdateDefault("OPCServerName", value);

                if (OPCServerName != value)
                {
                    m_OPCServerName = value;

                    DoPropertyChange(this, "OPCServerName");
                }
            }
        }

        #endregion

        #region UpdateRate

        private bool ShouldSerializeUpdateRate() { return PropertyShouldSerialize("UpdateRate"); }
        private void ResetUpdateRate() { PropertyReset("UpdateRate"); }

        public int UpdateRate
        {
            get
            {
                return m_UpdateRate;
            }
            set
            {
                PropertyUpdateDefault("UpdateRate", value);

                if (UpdateRate != value)
                {
                    m_UpdateRate = value;

                    DoPropertyChange(this, "UpdateRate");

                    if (Connected == true)
                        OPCDLLInterop.GroupSetUpdateRate(m_Handle, m_UpdateRate);
                }
            }
        }

        #endregion

        #region Items

        private bool ShouldSerializeItems() { return (Items.Count == 0) ? false : true; } 
        private void ResetItems() { Items.Reset(); }

        [Category("Solvonex")]
        [Description("")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)] // Need to have for collections.
        public OPCItemCollection Items
        {
            get { return m_Items; }
        }

        #endregion

        public OPCData OPCData
        {
            get { return m_OPCData; }
        }

        public bool Connected
        {
            get { return (m_Handle == 0) ? false : true; }
        }

        /// <summary>
        /// Activates the OPC Group.
        /// </summary>
        /// <param name="allowExceptions">Set to false to avoid throwing an exception</param>
        public void Activate(bool allowExceptions)
        {
            if (Connected == true)
            {
                if (allowExceptions == true)
                    throw new Exception("Can not activate a group that is already connected");

                return;
            }

            if (OPCServerName == string.Empty)
            {
                if (allowExceptions == true)
                    throw new Exception("Can not activate a group with an empty OPCServerName.");

                return;
            }

            // add group to the OPC Interop and call this groups delegated update functions
            m_Handle = OPCDLLInterop.GroupAdd(Name, ComputerName, OPCServerName, UpdateRate, this);
            if (m_Handle == -1)
            {
                // compose error string and raise exception
                if (allowExceptions == true)
                    throw new Exception("Failed to activate group (" + Name + ").");
            }
        }

        /// <summary>
        /// Activates the OPC Group and raises exceptions if there is a problem.
        /// </summary>
        public void Activate()
        {
            Activate(true);
        }

        /// <summary>
        /// Deactivate the OPC Group.
        /// </summary>
        public void Deactivate()
        {
            if (Connected == true)
            {
                // disconnect all linked items
                foreach (OPCItem item in Items)
                    if (item.Connected == true)
                        item.Deactivate();

                OPCDLLInterop.GroupDelete(m_Handle);
                m_Handle = 0;
            }
        }

        /// <summary>
        /// Suspend communication to the OPC Group.
        /// </summary>
        public void Suspend()
        {
            if (Connected == true)
                OPCDLLInterop.GroupSuspend(m_Handle);
        }

        /// <summary>
        /// Resume communication to the OPC Group.
        /// </summary>
        public void Resume()
        {
            if (Connected == true)
                OPCDLLInterop.GroupResume(m_Handle);
        }

        public bool Suspended
        {
            get 
            {
                if (Connected ==false) return true;

                return OPCDLLInterop.GroupGetSuspended(m_Handle); 
            }
        }

        #endregion

        #region IOPCGroupUpdate

        // called before the items in this group have been updated.
        void IOPCGroupUpdate.BeforeUpdate(int handle)
        {
             OPCGroupEventArgs groupArgs = new OPCGroupEventArgs(this);
 
             if (this.BeforeUpdate != null) BeforeUpdate(this, groupArgs);

             // call container specific event
             if (this.ComponentBase != null)
                 if (this.ComponentBase is IOPCData)
                     ((IOPCData)this.ComponentBase).DoBeforeGroupUpdate(groupArgs);
        }

        // called after the items in this group have been updated.
        void IOPCGroupUpdate.AfterUpdate(int handle)
        {
            OPCGroupEventArgs groupArgs = new OPCGroupEventArgs(this);
            
            // send event
            if (this.AfterUpdate != null) AfterUpdate(this, groupArgs);

            // call container specific event
            if (this.ComponentBase != null)
                if (this.ComponentBase is IOPCData)
                    ((IOPCData)this.ComponentBase).DoAfterGroupUpdate(groupArgs);
        }

        #endregion

        public override string ToString()
        {
            string result;

            if (Name == string.Empty)
                result = "<No Name>";
            else
                result = Name;

            return result;
        }

        #region Collections events

        // items events
        private void Items_ObjectAdded(object sender, ObjectEventArgs e)
        {
            (e.Object as IOPCItem).Group = this;
        }

        private void Items_ObjectRemoved(object sender, ObjectEventArgs e)
        {
            (e.Object as IOPCItem).Group = null;
        }

        #endregion

        // this is automatically set when a component containing this object is added.
        protected override Solvonex.Interfaces.IComponentBase ComponentBase 
        { 
            get { return base.ComponentBase; }
            set
            {
                // this line is critical to allow events to call back to the container control
                base.ComponentBase = value; // Telling a sub class what his parent component is. Set by the parent.
                // pass this to all of the collections
                ((ICollectionBase)m_Items).ComponentBase = this.ComponentBase; // One layer down.
            }
        }

    }  // OPCGroup class

}  // Solvonex.OPC name space
