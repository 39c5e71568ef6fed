/*
 * Arguments and handler of a collection's ObjectAdded and ObjectRemoved events, and the
 * culture-independent conversion to text that the collections use for numbered names.
 */
using System;
using System.Globalization;

namespace Solvonex.Classes
{
	//*************************************
	public delegate void AddRemoveObjectEventHandler(object sender, ObjectEventArgs e);

	//*************************************
	public class ObjectEventArgs : EventArgs
	{
		object m_Object;

		//***************************
		public ObjectEventArgs(object value)
		{
			m_Object = value;
		}

		//***************************
		public object Object
		{
			get { return m_Object; }
		}
	}

	//*************************************
	public static class Convert2
	{
		//***************************
		public static string ToString(object value)
		{
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}
	}
}
