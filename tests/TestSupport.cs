/*
 * What the tests share: an OPCData created behind the licence check (no licence key exists, so
 * the object is created uninitialised and the rest of its constructor, DoCreate, is run), the
 * stand-in's server name, and a form with a named control.
 */
using System.ComponentModel;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Forms;
using Solvonex.Classes;
using Solvonex.OPC;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Solvonex.OPC.Tests
{
	static class TestSupport
	{
		/// <summary>The one OPC server of the stand-in for iOPC2.Dll.</summary>
		public const string Server = "StandIn.OPCServer.1";

		public static OPCData CreateOPCData()
		{
			OPCData data = (OPCData)FormatterServices.GetUninitializedObject(typeof(OPCData));
			typeof(ComponentBase).GetMethod("DoCreate", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(data, null);
			return data;
		}

		/// <summary>
		/// A form with one control, and an OPCData set up on it the way designer code does.
		/// </summary>
		public static OPCData CreateOnForm(Control control, out Form form)
		{
			form = new Form();
			form.Controls.Add(control);
			OPCData data = CreateOPCData();
			((ISupportInitialize)data).BeginInit();
			data.Form = form;
			((ISupportInitialize)data).EndInit();
			return data;
		}

		public static OPCGroup AddGroup(OPCData data, string server)
		{
			OPCGroup group = new OPCGroup();
			group.OPCServerName = server;
			data.Groups.Add(group);
			return group;
		}

		public static OPCItem AddItem(OPCGroup group, string name)
		{
			OPCItem item = new OPCItem();
			item.Name = name;
			group.Items.Add(item);
			return item;
		}

		public static OPCLink AddLink(OPCItem item, string controlName, string propertyName)
		{
			OPCLink link = new OPCLink();
			link.ControlName = controlName;
			link.PropertyName = propertyName;
			item.Links.Add(link);
			return link;
		}
	}
}
