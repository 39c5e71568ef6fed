/*
 * Binds one named value in a group on an OPC server and relays its updates. Activate registers the
 * item through OPCDLLInterop and keeps the returned handle; a nonzero handle counts as connected,
 * and the links are connected only after that. When new data arrives, IOPCItemUpdate.NewData reads
 * value, timestamp and quality by handle, pushes the value to every link, raises AfterUpdate, and
 * passes the same arguments to the owning component if it implements IOPCData. Adding or removing
 * a link sets or clears the link's back-reference to this item. Deactivate disconnects the links,
 * removes the signal and resets the handle to zero.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using Solvonex.Design;
using Solvonex.Delegates;
using Solvonex.Classes;

namespace Solvonex.OPC
{
	[Description("OPC Item")]
	[TypeConverter(typeof(CollectionItemConverter))]
	public class OPCItem : SubClassBase , IOPCItemUpdate , IOPCItem 
	{
		//**********************************************
		protected override string GetPlugInTitle()
		{
			return "OPC Item";
		}
		//***********************************************************************
		protected override string GetPlugInClassName()
		{
			return "Solvonex.Design.OPCItemEditorPlugIn";
		}
		//**********************************************
		OPCGroup IOPCItem.Group
		{
			get
			{
				return m_Group;
			}
			set
			{
				m_Group = value;
			}
		}
		//**********************************************
		private int m_Handle = 0;
		private OPCGroup m_Group = null;
		private string m_Name= null;
		VarEnum m_DataType;
		private object m_Data=null;
		private DateTime m_TimeStamp;
		private int m_Quality;

		private OPCLinkCollection m_Links = null;


		//**********************************************
		public event OPCItemEventHandler AfterUpdate;
		
		//**********************************************
		public OPCItem() 
		{
			DoCreate();
		}
		//**********************************************
		public void Dispose()
		{
			Deactivate();
		}

		//**********************************************
		protected override void CreateObjects()
		{
			base.CreateObjects ();

			m_Links = new OPCLinkCollection();
			// These handlers keep each link's Item pointing at the collection that holds it.
			m_Links.ObjectAdded+=new AddRemoveObjectEventHandler(Links_ObjectAdded);
			m_Links.ObjectRemoved+=new AddRemoveObjectEventHandler(Links_ObjectRemoved);
		}
		//**********************************************
		protected override void SetDefaults()
		{
			base.SetDefaults ();

			// New items start as "Item???" with an empty data type until configured.
			Name = "Item???";
			DataType = VarEnum.VT_EMPTY ;
		}
		//***********************************************************************
		bool ShouldSerializeName()
		{
			return PropertyShouldSerialize("Name");
		}
		//***********************************************************************
		void ResetName()
		{
			PropertyReset("Name");
		}
		//***********************************************************************
		public string Name 
		{
			get
			{
				return m_Name;
			}
			set
			{	
				// Null becomes empty and other names are trimmed, so " Tank1 " is stored as
				// "Tank1"; the change notice fires only if the stored name differs.
				if (value==null)
				{
					value=string.Empty;
				}
				else
				{
					value=value.Trim();
				}

				PropertyUpdateDefault("Name",value);
				if (Name!=value)
				{
					m_Name = value;
					DoPropertyChange(this,"Name");
				}
			}
		}
		//***********************************************************************
		bool ShouldSerializeDataType()
		{
			return PropertyShouldSerialize("DataType");
		}
		//***********************************************************************
		void ResetDataType()
		{
			PropertyReset("DataType");
		}
		//***********************************************************************
		public VarEnum DataType 
		{
			get
			{
				return m_DataType;
			}
			set
			{	
				PropertyUpdateDefault("DataType",value);
				if (DataType!=value)
				{
					m_DataType = value;
					DoPropertyChange(this,"DataType");
				}
			}
		}
		//***********************************************************************
		bool ShouldSerializeLinks()
		{
			// Links are written out only when there is at least one.
			if (Links.Count==0)
			{
				return false;
			}
			return true;
		}

		//***********************************************************************
		[Category("Solvonex")]
		[Description("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public OPCLinkCollection Links 
		{
			get
			{
				return m_Links;
			}
		}
		//***********************************************************************
		private void Links_ObjectAdded(object sender, ObjectEventArgs e)
		{
			(e.Object as IOPCLink).Item=this;
		}
		//***********************************************************************
		private void Links_ObjectRemoved(object sender, ObjectEventArgs e)
		{
			(e.Object as IOPCLink).Item=null;
		}
		//**********************************************
		public override string ToString()
		{	
			string s;

			// An empty name shows as "<No Name>".
			if (Name==string.Empty)
			{
				s="<No Name>";
			}
			else
			{
				s=Name;
			}
			return(s);
		}
		public OPCGroup Group
		{
			get
			{
				return(m_Group);
			}
		}
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public DateTime TimeStamp 
		{
			get
			{
				return(m_TimeStamp);
			}
		}
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int Quality
		{
			get
			{
				return(m_Quality);
			}
		}
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object Data
		{
			get
			{
				return(m_Data);
			}
			set
			{
				// Writing sends the value to the server only while connected and does not change
				// m_Data; reading returns the last value received from the server.
				if (Connected==true)
				{
					OPCDLLInterop.SignalSendData(m_Handle,value);
				}
			}
		}
		public bool Connected
		{
			get
			{
				if (m_Handle==0)
				{
					return(false);
				}
				else
				{
					return(true);
				}
			}
		}
		//*********************************
		public void Activate(bool allowExceptions)
		{
			// Without a group the method returns silently, even when allowExceptions is true.
			if (Group==null)
			{
				return;
			}

			if (Connected==true)
			{
				if (allowExceptions==true)
				{
					throw(new Exception("Can not activate a group that is already connected"));
				}
				else
				{
					return;
				}
			}

			if (Group.OPCServerName==string.Empty)
			{
				if (allowExceptions==true)
				{
					throw(new Exception("Can't activate an item with a group where the OPCServerName is empty."));
				}
				else
				{
					return;
				}
			}

			// The item is added under its own name and its group's name, and this object is passed
			// for the data callbacks.
			m_Handle=OPCDLLInterop.SignalAdd("","",Name,Group.Name,0,false,DataType,this);
			// -1 marks a failed add; with allowExceptions false the method returns without
			// connecting any link.
			if (m_Handle==-1)
			{
				if (allowExceptions==true)
				{
					throw(new Exception("Failed to activate item (" + Name + ")."));
				}
				else
				{
					return;
				}
			}

			//////////////////////
			foreach(IOPCLink link in Links)
			{
				link.Connect();
			}
		}
		//*********************************
		public void Activate()
		{
			Activate(true);
		}
		//********************
		public void Deactivate()
		{
			if (Connected==true)
			{
				//////////////////////
				foreach(IOPCLink link in Links)
				{
					// Links are disconnected before the signal is removed.
					link.Disconnect();
				}

				OPCDLLInterop.SignalRemove(m_Handle);
				m_Handle=0;
			}
		}
		//********************
		public void Suspend()
		{
			if (Connected==true)
			{
				OPCDLLInterop.SignalSuspend(m_Handle);
			}
		}
		//********************
		public void Resume()
		{
			if (Connected==true)
			{
				OPCDLLInterop.SignalResume(m_Handle);
			}
		}
		//********************
		public bool Suspended
		{
			get
			{
				// An unconnected item always reports itself as suspended.
				if (Connected==false)
				{
					return(true);
				}
				else
				{
					return(OPCDLLInterop.SignalGetUpdateSuspended(m_Handle));
				}
			}
		}
		//********************
		public void UpdateDataNow()
		{
			if (Connected==true)
			{
				OPCDLLInterop.SignalGetDataNow(m_Handle);
			}
		}

		//**********************************************
		void IOPCItemUpdate.NewData(int handle)
		{
			// The handle comes from the caller rather than m_Handle.
			m_Data = OPCDLLInterop.SignalGetData(handle);
			m_TimeStamp = OPCDLLInterop.SignalGetTimeStamp(handle);
			m_Quality = OPCDLLInterop.SignalGetQuality(handle);
			//////////////////////
			foreach(OPCLink link in Links)
			{
				link.NewData(Data);
			}
			//////////////////////
			OPCItemEventArgs OPCItemArgs;
			// Values are taken from the fields just read, so links, event handlers and the owner
			// all see the same update.
			OPCItemArgs=new OPCItemEventArgs(this,Data,TimeStamp,Quality);
			if (AfterUpdate!=null)
			{
				AfterUpdate(this,OPCItemArgs);
			}
			if (ComponentBase!=null)
			{
				IOPCData OPCData;
				OPCData=ComponentBase as IOPCData;
				if (OPCData!=null)
				{
					OPCData.DoAfterItemUpdate(OPCItemArgs);				
				}
			}
		}
	}
}
