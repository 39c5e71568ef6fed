/*
 * Represents one server item: it registers the item by name and data type with the native OPC
 * layer, keeps the handle that layer returns, and passes incoming values on to its links. Activate
 * needs the item to be in a group whose OPCServerName is set; it adds the signal and then connects
 * every link, and Deactivate undoes both in reverse order. The native layer calls NewData with the
 * handle. That call refreshes the cached value, timestamp and quality, pushes the value to each
 * link, then raises AfterUpdate and the owning IOPCData notification. Writes go the other way
 * through Data, which only forwards to the server.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using Solvonex.Classes;
using Solvonex.Interfaces;
using Solvonex.Delegates;
using Solvonex.Design;

namespace Solvonex.OPC
{
    [Description("OPC Item")]
	[TypeConverter(typeof(CollectionItemConverter))]
	public class OPCItem : SubClassBase, IOPCItemUpdate, IOPCItem
	{
        #region Declarations

        // Item
        private int m_Handle;
        /// <summary>
        /// Set only through the explicit IOPCItem.Group setter; the public Group property is
        /// read-only.
        /// </summary>
        private OPCGroup m_Group;

        // Attributes
        private string m_Name;
        private VarEnum m_DataType;
        /// <summary>
        /// Last value read from the server in NewData. The Data setter never writes here, so
        /// reading Data right after setting it still returns the previous server value.
        /// </summary>
        private object m_Data;
        private DateTime m_TimeStamp;
        private int m_Quality;
        /// <summary>
        /// Created in CreateObjects; adding or removing a link sets or clears that link's
        /// back-reference to this item.
        /// </summary>
        private OPCLinkCollection m_Links;

        #endregion

        #region Events

		/// <summary>
		/// Raised at the end of NewData, after all links have been updated, with the value,
		/// timestamp and quality that were just cached.
		/// </summary>
		public event OPCItemEventHandler AfterUpdate;

        #endregion

        #region Construction / Destruction

        public OPCItem()
		{
            DoCreate();
		}

		/// <summary>
		/// Removes the server signal and disconnects the links when the item is connected;
		/// otherwise it does nothing.
		/// </summary>
		public void Dispose()
		{
            Deactivate();
        }

        #endregion

        #region Create, Destroy And Defaults

        protected override string GetPlugInTitle()
        {
            return "OPC Item";
        }

        protected override string GetPlugInClassName()
        {
            return "Solvonex.Design.OPCItemEditorPlugIn";
        }

        protected override void CreateObjects()
        {
            base.CreateObjects();

            // Create Collections.
            m_Links = new OPCLinkCollection();
            // These handlers keep each link's Item pointing at this item, which the link uses to
            // find its form and to send user edits.
            m_Links.ObjectAdded += new AddRemoveObjectEventHandler(Links_ObjectAdded);
            m_Links.ObjectRemoved += new AddRemoveObjectEventHandler(Links_ObjectRemoved);
        }

		protected override void SetDefaults()
		{
			base.SetDefaults();

            Name = "Item???";
            DataType = VarEnum.VT_EMPTY;
        }

        #endregion

        #region Properties

		public string Name
        {
            get { return m_Name; }
            set
            {
                // Null becomes empty and surrounding blanks are removed, so " Tag1 " and "Tag1"
                // count as the same name and no change is raised.
                if (value == null) value = string.Empty;
                else
                    value = value.Trim();

                // The default store is updated before the comparison, so it runs even when the
                // value is unchanged.
                PropertyUpdateDefault("Name", value);
                if (Name != value)
                {
                    m_Name = value;
                    DoPropertyChange(this, "Name");
                }
            }
        }

        /// <summary>
        /// The designer finds ShouldSerializeName and ResetName by name; the decision is left to
        /// the base-class default tracking.
        /// </summary>
        private bool ShouldSerializeName()
        {
            return PropertyShouldSerialize("Name");
        }

        private void ResetName()
        {
            PropertyReset("Name");
        }

        public VarEnum DataType
        {
            get { return m_DataType; }
            set
            {
                PropertyUpdateDefault("DataType", value);
                if (DataType != value)
                {
                    m_DataType = value;
                    DoPropertyChange(this, "DataType");
                }
            }
        }

        private bool ShouldSerializeDataType()
        {
            return PropertyShouldSerialize("DataType");
        }

        private void ResetDataType()
        {
            PropertyReset("DataType");
        }

        #endregion

        #region Collection Properties

        /// <summary>
        /// Content visibility makes the designer serialize the links inside the collection instead
        /// of replacing the collection object.
        /// </summary>
        [Description("")]
        [Category("Solvonex")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public OPCLinkCollection Links
        {
            get { return m_Links; }
        }

        /// <summary>
        /// Keeps an empty links collection out of the designer code.
        /// </summary>
        private bool ShouldSerializeLinks()
        {
            return Links.Count != 0;
        }

        #endregion

        #region Collection Handle Methods

        private void Links_ObjectAdded(object sender, ObjectEventArgs e)
        {
            (e.Object as IOPCLink).Item = this;
        }

        private void Links_ObjectRemoved(object sender, ObjectEventArgs e)
        {
            (e.Object as IOPCLink).Item = null;
        }

        #endregion

        #region ToString

        /// <summary>
        /// Gives "&lt;No Name&gt;" for an empty name, so an unnamed item still shows a readable
        /// label.
        /// </summary>
        public override string ToString()
        {
            string idString;
            if (Name == string.Empty) idString = "<No Name>";
            else idString = Name;

            return idString;
        }

        #endregion

        #region IOPCItem Interface
        OPCGroup IOPCItem.Group
        {
            get { return m_Group; }
            set { m_Group = value; }
        }

        #endregion

        #region Public Properties

        public OPCGroup Group { get { return m_Group; } }

        /// <summary>
        /// Runtime values from the server; hidden so the designer never writes them to code.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DateTime TimeStamp { get { return m_TimeStamp; } }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int Quality { get { return m_Quality; } }

        // Sending Data
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object Data
        {
            get { return m_Data; }
            // The value is sent to the server by handle and is not stored here. When the item is
            // not connected, the assignment is dropped without an error.
            set
            {
                if (Connected)
                {
                    OPCDLLInterop.SignalSendData(m_Handle, value);
                }
            }
        }

        /// <summary>
        /// Handle 0 means no signal is registered; Deactivate resets it to 0.
        /// </summary>
        public bool Connected { get { return m_Handle != 0; } }

        #endregion

        #region Public Methods

        /// <summary>
        /// A missing group always returns silently. With allowExceptions false, every other failed
        /// check also returns, leaving the item unconnected. With true, an item that is already
        /// connected, an empty server name and a failed add each throw. Links are connected only
        /// after the signal has been added.
        /// </summary>
        public void Activate(bool allowExceptions)
        {
            // If the group is nothing. Exit this routine.
            if (Group == null) return;

            // Check If already connected.
            if (Connected)
            {
                // Throw an exception if required.
                if (allowExceptions) throw new Exception("Can not activate a group that is already connected");
                else return;
            }

            // Ensure Group was successfully activated.
            if (Group.OPCServerName == string.Empty)
            {
                // Throw an exception if required.
                if (allowExceptions) throw new Exception("Can't activate an item with a group where the OPCServerName is empty.");
                else return;
            }

            // Activate Link.
            m_Handle = OPCDLLInterop.SignalAdd("", "", Name, Group.Name, 0, false, DataType, this);

            // Ensure Item was successfully activated.
            if (m_Handle == -1)
            {
                // A failed add leaves the item not connected.
                m_Handle = 0;

                // Throw an exception if required.
                if (allowExceptions) throw new Exception("Failed to activate item (" + Name + ").");
                else return;
            }

            // Connect links.
            foreach (IOPCLink link in Links)
                link.Connect();
        }

        /// <summary>
        /// Throwing form, for callers that must know that activation failed.
        /// </summary>
        public void Activate()
        {
            Activate(true);
        }

        /// <summary>
        /// Links are disconnected first, so none of them writes further values. The handle then
        /// goes back to 0, which makes Connected false and lets Activate run again.
        /// </summary>
        public void Deactivate()
        {
            // Check if link is connected.
            if (Connected)
            {
                // Disconnect links
                foreach (IOPCLink link in Links)
                    link.Disconnect();

                // Remove Signal.
                OPCDLLInterop.SignalRemove(m_Handle);
                m_Handle = 0;
            }
        }

        public void Suspend()
        {
            if (Connected) OPCDLLInterop.SignalSuspend(m_Handle);
        }

        public void Resume()
        {
            if (Connected) OPCDLLInterop.SignalResume(m_Handle);
        }

        /// <summary>
        /// Reports true when not connected, so an unconnected item counts as not receiving updates.
        /// </summary>
        public bool Suspended
        {
            get
            {
                if (!Connected) return true;
                else return OPCDLLInterop.SignalGetUpdateSuspended(m_Handle);
            }
        }

        /// <summary>
        /// Asks the native layer by handle for an immediate read; nothing happens when the item is
        /// not connected.
        /// </summary>
        public void UpdateDataNow()
        {
            if (Connected) OPCDLLInterop.SignalGetDataNow(m_Handle);
        }

        /// <summary>
        /// Called with the handle of the signal that changed. The values are cached first, so every
        /// link and every event handler sees the same Data, TimeStamp and Quality. Links are
        /// enumerated as OPCLink because NewData is defined on that class, not on the interface.
        /// </summary>
        void IOPCItemUpdate.NewData(int handle)
        {
            // Update Data.
            m_Data = OPCDLLInterop.SignalGetData(handle);
            m_TimeStamp = OPCDLLInterop.SignalGetTimeStamp(handle);
            m_Quality = OPCDLLInterop.SignalGetQuality(handle);

            // Inform Links.
            foreach (OPCLink link in Links)
                link.NewData(Data);

            // Create Event Arg.
            OPCItemEventArgs outputEvent = new OPCItemEventArgs(this, Data, TimeStamp, Quality);

            // Call Value Changed.
            if (AfterUpdate != null) AfterUpdate(this, outputEvent);

            // The owning component is told last, and only when it implements IOPCData.
            if (ComponentBase == null) return;
            IOPCData opcData = ComponentBase as IOPCData;
            if (opcData == null) return;
            opcData.DoAfterItemUpdate(outputEvent);
        }

        #endregion
    }
}
