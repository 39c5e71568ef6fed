/*
 * Event argument types for OPC groups and items. Each stores its values in the constructor and
 * exposes them only as read-only properties; item arguments carry the item together with the data,
 * timestamp and quality read for that update.
 */
using System;
using Solvonex.OPC;

namespace Solvonex.Classes
{
	//*************************************
	public class OPCGroupEventArgs : EventArgs
	{
		OPCGroup m_Group = null;

		//***************************
		public OPCGroupEventArgs(OPCGroup value)
		{
			m_Group = value;
		}

		//***************************
		public OPCGroup Group
		{
			get
			{
				return(m_Group);
			}
		}
	}
	//*************************************
	public class OPCItemEventArgs : EventArgs
	{
		/// <summary>
		/// The data value is stored as passed in, so a reference-type value is shared with the
		/// caller.
		/// </summary>
		OPCItem m_Item = null;
		object m_Data = null;
		DateTime m_TimeStamp;
		int m_Quality;

		//***************************
		public OPCItemEventArgs(OPCItem item,object data, DateTime timeStamp ,int quality )
		{
			m_Item = item;
			m_Data = data;
			m_TimeStamp = timeStamp;
			m_Quality = quality;
		}

		//***************************
		public OPCItem Item
		{
			get
			{
				return(m_Item);
			}
		}
		//***************************
		public object Data
		{
			get
			{
				return(m_Data);
			}
		}
		//***************************
		public DateTime TimeStamp
		{
			get
			{
				return(m_TimeStamp);
			}
		}
		//***************************
		public int Quality
		{
			get
			{
				return(m_Quality);
			}
		}
	}
}
