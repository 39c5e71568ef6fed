/*
 * Runtime behaviour through the stand-in of iOPC2.Dll: loading a form, group and item control,
 * receiving data, links, group naming, shutdown and the licence check.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;
using Solvonex.Classes;
using Solvonex.Interfaces;
using Solvonex.OPC;
using Xunit;
using static Solvonex.OPC.Tests.TestSupport;

namespace Solvonex.OPC.Tests
{
	/// <summary>A caller's control with a value object, as OPCLink paths reach them.</summary>
	class Gauge : Control, IControlBase
	{
		/// <summary>
		/// The value object is created with the control itself, the IControlBase whose
		/// OPCUpdateActive it reads.
		/// </summary>
		private ValueDouble m_Value;

		public Gauge() { m_Value = new ValueDouble(this); }

		/// <summary>
		/// Must be true only while an OPC update writes into the control. The value-object test
		/// expects it false again once an update ends.
		/// </summary>
		public bool OPCUpdateActive { get; set; }

		/// <summary>
		/// Content visibility exposes Value as a nested object, so link paths and the property
		/// picker reach its members as Value.Value.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ValueDouble Value { get { return m_Value; } }
	}

	/// <summary>A caller's control that takes OPC data itself.</summary>
	class Meter : Control, IOPCDataDoubleReceiver
	{
		/// <summary>
		/// Records every value delivered, so the test can check that exactly one update arrived.
		/// </summary>
		public List<double> Received = new List<double>();
		public DateTime TimeStamp;

		/// <summary>
		/// NewOPCData never sets this, so a value of 0 shows that the property path was bypassed.
		/// </summary>
		public double Reading { get; set; }

		public void NewOPCData(double value, DateTime timeStamp)
		{
			Received.Add(value);
			TimeStamp = timeStamp;
		}
	}

	public class RuntimeTests
	{
		[Fact]
		public void FormLoadConnectsLinksBothWays()
		{
			TextBox textBox = new TextBox();
			textBox.Name = "textBox1";
			Form form;
			OPCData data = CreateOnForm(textBox, out form);
			OPCItem item = AddItem(AddGroup(data, Server), "Load.Text");
			AddLink(item, "textBox1", "Text");

			// Showing the form runs Form.Load, which connects the groups, items and links.
			form.Show();
			try
			{
				Assert.True(item.Connected);
				item.Data = "from server";
				Assert.Equal("from server", textBox.Text);

				// A user edit of the linked property must travel back to the item's Data.
				textBox.Text = "typed";
				Assert.Equal("typed", item.Data);
			}
			finally
			{
				form.Close();
				data.Dispose();
			}
		}

		[Fact]
		public void FormLoadLeavesGroupsWithoutServerAndTheirItemsInactive()
		{
			Form form;
			OPCData data = CreateOnForm(new TextBox(), out form);
			OPCItem item = AddItem(AddGroup(data, ""), "Load.NoServer");

			// Loading the form must skip a group with an empty server name, leaving both the group
			// and its item disconnected, without throwing.
			form.Show();
			Assert.False(item.Group.Connected);
			Assert.False(item.Connected);
			form.Close();
			data.Dispose();
		}

		[Fact]
		public void GroupActivateRefusals()
		{
			OPCData data = CreateOPCData();
			OPCGroup group = AddGroup(data, "");
			try
			{
				// Activate() throws for an empty server name, while Activate(false) returns
				// quietly and leaves the group disconnected.
				Assert.Contains("empty OPCServerName", Assert.Throws<Exception>(() => group.Activate()).Message);
				group.Activate(false);
				Assert.False(group.Connected);

				group.OPCServerName = "No.Such.Server";
				// An unknown server surfaces the native message, and the group stays disconnected.
				Assert.Equal("Unknown OPC server: No.Such.Server", Assert.Throws<Exception>(() => group.Activate()).Message);
				Assert.False(group.Connected);

				group.OPCServerName = Server;
				group.Activate();
				Assert.True(group.Connected);
				// Activating a group that is already connected throws.
				Assert.Contains("already connected", Assert.Throws<Exception>(() => group.Activate()).Message);
			}
			finally
			{
				data.Dispose();
			}
		}

		[Fact]
		public void GroupDeactivateDeactivatesItsItemsFirst()
		{
			OPCData data = CreateOPCData();
			OPCGroup group = AddGroup(data, Server);
			OPCItem item = AddItem(group, "Deactivate.Item");
			group.Activate();
			item.Activate();
			// Counted while the group is active, so that one fewer afterwards shows its native
			// group was removed.
			int groups = OPCDLLInterop.GroupCount;

			// Deactivating the group must also disconnect its item.
			group.Deactivate();

			Assert.False(item.Connected);
			Assert.False(group.Connected);
			Assert.Equal(groups - 1, OPCDLLInterop.GroupCount);

			group.Activate();
			item.Activate();
			// Dispose must do the same as Deactivate: it disconnects the item and removes the
			// native group.
			group.Dispose();
			Assert.False(item.Connected);
			Assert.False(group.Connected);
			Assert.Equal(groups - 1, OPCDLLInterop.GroupCount);
			data.Dispose();
		}

		[Fact]
		public void GroupSuspendStopsUpdatesAndUpdateRateReachesTheServer()
		{
			OPCData data = CreateOPCData();
			OPCGroup group = AddGroup(data, Server);
			group.Name = "Suspend.Group";
			OPCItem item = AddItem(group, "Suspend.Item");
			try
			{
				// A group is suspended until it is activated.
				Assert.True(group.Suspended);
				group.Activate();
				item.Activate();
				Assert.False(group.Suspended);

				group.Suspend();
				Assert.True(group.Suspended);
				// While the group is suspended, the server value is not delivered, so Data stays
				// null.
				item.Data = 1.0;
				Assert.Null(item.Data);

				group.Resume();
				item.Data = 2.0;
				Assert.Equal(2.0, item.Data);

				group.UpdateRate = 250;
				// The new UpdateRate must reach the native group, found here by the name set
				// earlier.
				Assert.Equal(250, OPCDLLInterop.GroupGetUpdateRate(OPCDLLInterop.GroupGetHandleByName("Suspend.Group")));
			}
			finally
			{
				data.Dispose();
			}
		}

		[Fact]
		public void ItemActivateNeedsAGroupWithAServer()
		{
			OPCItem loose = new OPCItem();
			// An item with no group ignores Activate rather than throwing.
			loose.Activate();
			Assert.False(loose.Connected);

			OPCData data = CreateOPCData();
			OPCItem item = AddItem(AddGroup(data, ""), "NoServer.Item");
			// An item whose group has no server name throws on Activate.
			Assert.Contains("OPCServerName is empty", Assert.Throws<Exception>(() => item.Activate()).Message);

			item.Group.OPCServerName = Server;
			item.Group.Activate();
			item.Activate();
			Assert.True(item.Connected);
			// Activating an item that is already connected throws.
			Assert.Throws<Exception>(() => item.Activate());

			item.Deactivate();
			Assert.False(item.Connected);
			// A deactivated item reports itself as suspended.
			Assert.True(item.Suspended);
			data.Dispose();
		}

		[Fact]
		public void SuspendedItemMissesUpdatesUntilUpdateDataNow()
		{
			OPCData data = CreateOPCData();
			OPCGroup group = AddGroup(data, Server);
			OPCItem writer = AddItem(group, "Shared.Item");
			// Both items use the same server item, so a value written through writer is what
			// reader would receive.
			OPCItem reader = AddItem(group, "Shared.Item");
			group.Activate();
			writer.Activate();
			reader.Activate();
			try
			{
				// While reader is suspended, writer's value 5 arrives only at writer, and reader's
				// Data stays null.
				reader.Suspend();
				Assert.True(reader.Suspended);
				writer.Data = 5;
				Assert.Equal(5, writer.Data);
				Assert.Null(reader.Data);

				reader.Resume();
				Assert.False(reader.Suspended);
				// UpdateDataNow fetches the current server value, so reader shows the 5 it missed.
				reader.UpdateDataNow();
				Assert.Equal(5, reader.Data);
			}
			finally
			{
				data.Dispose();
			}
		}

		[Fact]
		public void ServerUpdateReachesItemGroupAndOPCDataInOrder()
		{
			OPCData data = CreateOPCData();
			OPCGroup group = new OPCGroup();
			group.OPCServerName = Server;
			OPCItem item = AddItem(group, "Update.Item");
			// The group is configured and holds its item before it joins data, and the OPCData
			// events must still fire.
			data.Groups.Add(group);
			List<string> events = new List<string>();
			group.BeforeUpdate += delegate { events.Add("group before"); };
			group.AfterUpdate += delegate { events.Add("group after"); };
			item.AfterUpdate += delegate(object sender, OPCItemEventArgs e) { events.Add("item " + e.Data); };
			data.BeforeGroupUpdate += delegate(object sender, OPCGroupEventArgs e) { events.Add("data before " + e.Group.Name); };
			data.AfterGroupUpdate += delegate { events.Add("data after"); };
			data.AfterItemUpdate += delegate(object sender, OPCItemEventArgs e) { events.Add("data item " + e.Item.Name + " " + e.Quality); };
			group.Activate();
			item.Activate();
			DateTime before = DateTime.Now.AddSeconds(-2);

			item.Data = 42.5;

			// For the single write of 42.5, each group handler fires before its OPCData
			// counterpart. The item's own event precedes the data-level item event, which carries
			// quality 192.
			Assert.Equal(new[] { "group before", "data before Group 1", "item 42.5", "data item Update.Item 192", "group after", "data after" }, events);
			Assert.Equal(42.5, item.Data);
			Assert.Equal(192, item.Quality);
			// The timestamp must fall within two seconds either side of the write.
			Assert.InRange(item.TimeStamp, before, DateTime.Now.AddSeconds(2));
			data.Dispose();
		}

		/// <summary>
		/// An item that connects, a second item on the same server item that counts the values
		/// the server receives, and a form holding control.
		/// </summary>
		static OPCItem LinkOnForm(Control control, string propertyPath, out OPCItem observer, out OPCData data)
		{
			Form form;
			data = CreateOnForm(control, out form);
			OPCGroup group = AddGroup(data, Server);
			// For example, upDown1 with Value gives Link.upDown1.Value as both the group name and
			// the item name, so each call uses its own group.
			string name = "Link." + control.Name + "." + propertyPath;
			group.Name = name;
			OPCItem item = AddItem(group, name);
			// The control name is passed upper-cased, so every link test also checks that the
			// control lookup ignores case.
			AddLink(item, control.Name.ToUpper(), propertyPath);
			// The observer shares the server item, so its AfterUpdate counts each value the server
			// receives.
			observer = AddItem(group, name);
			form.Show();
			return item;
		}

		[Fact]
		public void LinkFindsNestedControlByNameInAnyCase()
		{
			Panel panel = new Panel();
			panel.Name = "panel1";
			TextBox inner = new TextBox();
			inner.Name = "innerBox";
			panel.Controls.Add(inner);
			Form form;
			OPCData data = CreateOnForm(panel, out form);
			OPCItem item = AddItem(AddGroup(data, Server), "Link.Nested");
			// Path segments match without case. PARENT.text reaches the panel, and
			// parent.CONTROLS(0) indexes back down to the inner box.
			OPCLink link = AddLink(item, "INNERBOX", "text");
			AddLink(item, "innerBox", "PARENT.text");
			AddLink(item, "innerBox", "parent.CONTROLS(0).AccessibleName");

			// The link resolves its control before the form is shown.
			Assert.Same(inner, link.Control);
			form.Show();
			item.Data = "deep";
			Assert.Equal("deep", inner.Text);
			Assert.Equal("deep", panel.Text);
			Assert.Equal("deep", inner.AccessibleName);
			form.Close();
			data.Dispose();
		}

		[Fact]
		public void LinkPathWithIndexReachesListElement()
		{
			ListView listView = new ListView();
			listView.Name = "listView1";
			listView.Items.Add("first");
			OPCItem observer;
			OPCData data;
			OPCItem item = LinkOnForm(listView, "Items(0).Text", out observer, out data);

			item.Data = "changed";
			Assert.Equal("changed", listView.Items[0].Text);
			data.Dispose();
		}

		[Fact]
		public void ServerValueIsConvertedToThePropertyType()
		{
			NumericUpDown upDown = new NumericUpDown();
			upDown.Name = "upDown1";
			upDown.DecimalPlaces = 1;
			OPCItem observer;
			OPCData data;
			OPCItem item = LinkOnForm(upDown, "Value", out observer, out data);

			// The double 42.5 must become the decimal 42.5m. A string that can't be converted
			// leaves the value at 42.5m.
			item.Data = 42.5;
			Assert.Equal(42.5m, upDown.Value);
			item.Data = "not a number";
			Assert.Equal(42.5m, upDown.Value);
			data.Dispose();
		}

		[Fact]
		public void CheckBoxEditsGoBackButServerUpdatesDoNot()
		{
			CheckBox checkBox = new CheckBox();
			checkBox.Name = "checkBox1";
			OPCItem observer;
			OPCData data;
			OPCItem item = LinkOnForm(checkBox, "Checked", out observer, out data);
			int writes = 0;
			observer.AfterUpdate += delegate { writes++; };

			// A server update sets Checked and counts exactly one write. If the resulting
			// CheckedChanged echoed the value back, writes would be 2.
			item.Data = true;
			Assert.True(checkBox.Checked);
			Assert.Equal(1, writes);

			// A user change sends false to the server, which is the second write.
			checkBox.Checked = false;
			Assert.Equal(false, item.Data);
			Assert.Equal(2, writes);

			// After the item reconnects, a toggle adds exactly one write, 3. Reconnecting
			// therefore leaves a single handler on the control.
			item.Deactivate();
			item.Activate();
			checkBox.Checked = true;
			Assert.Equal(3, writes);
			// Once the link's path is Enabled, changes to Checked are no longer sent, and writes
			// stays at 3.
			item.Links[0].PropertyName = "Enabled";
			checkBox.Checked = false;
			Assert.Equal(3, writes);
			data.Dispose();
		}

		[Fact]
		public void ComboBoxSendsTextOrSelectedIndex()
		{
			ComboBox byText = new ComboBox();
			byText.Name = "comboText";
			ComboBox byIndex = new ComboBox();
			byIndex.Name = "comboIndex";
			byIndex.Items.AddRange(new object[] { "a", "b" });
			OPCItem observer;
			OPCData textData, indexData;
			OPCItem textItem = LinkOnForm(byText, "Text", out observer, out textData);
			// observer is overwritten here. Only the item and data of each call are used
			// afterwards.
			OPCItem indexItem = LinkOnForm(byIndex, "SelectedIndex", out observer, out indexData);

			// The text combo sends its Text. The index combo sends SelectedIndex as an int, here
			// 1.
			byText.Text = "typed";
			byIndex.SelectedIndex = 1;

			Assert.Equal("typed", textItem.Data);
			Assert.Equal(1, indexItem.Data);
			textData.Dispose();
			indexData.Dispose();
		}

		[Fact]
		public void ValueObjectSendsUserChangesButNotOPCUpdates()
		{
			Gauge gauge = new Gauge();
			gauge.Name = "gauge1";
			OPCItem observer;
			OPCData data;
			OPCItem item = LinkOnForm(gauge, "Value.Value", out observer, out data);
			int writes = 0;
			observer.AfterUpdate += delegate { writes++; };

			// A server write of 9.5 counts one write, not two, so it isn't echoed back.
			// OPCUpdateActive must be false again afterwards.
			item.Data = 9.5;
			Assert.Equal(9.5, gauge.Value.Value);
			Assert.Equal(1, writes);
			Assert.False(gauge.OPCUpdateActive);

			// A change made by the program to the value object is sent to the server, which is the
			// second write.
			gauge.Value.Value = 3.0;
			Assert.Equal(3.0, item.Data);
			Assert.Equal(2, writes);
			data.Dispose();
		}

		[Fact]
		public void DoubleReceiverGetsNewOPCDataInsteadOfTheProperty()
		{
			Meter meter = new Meter();
			meter.Name = "meter1";
			OPCItem observer;
			OPCData data;
			OPCItem item = LinkOnForm(meter, "Reading", out observer, out data);

			// The value 12.25 and its timestamp go to NewOPCData, and Reading stays 0.
			item.Data = 12.25;

			Assert.Equal(new[] { 12.25 }, meter.Received);
			Assert.Equal(item.TimeStamp, meter.TimeStamp);
			Assert.Equal(0.0, meter.Reading);
			data.Dispose();
		}

		[Fact]
		public void GroupAddedAsGroupIsNumbered()
		{
			OPCData data = CreateOPCData();
			Assert.Equal("Group 1", AddGroup(data, "").Name);
			Assert.Equal("Group 2", AddGroup(data, "").Name);
			data.Dispose();
		}

		[Fact]
		public void ShutDownAllAndDisposeDeactivateEveryGroup()
		{
			int groups = OPCDLLInterop.GroupCount;
			OPCData data = CreateOPCData();
			OPCGroup first = AddGroup(data, Server);
			OPCGroup second = AddGroup(data, Server);
			first.Activate();
			second.Activate();
			Assert.Equal(groups + 2, OPCDLLInterop.GroupCount);

			// ShutDownAll must remove both native groups, bringing GroupCount back to its starting
			// value.
			data.ShutDownAll();
			Assert.Equal(groups, OPCDLLInterop.GroupCount);

			// A group activated again after ShutDownAll must be deactivated by Dispose.
			first.Activate();
			data.Dispose();
			Assert.False(first.Connected);
			Assert.Equal(groups, OPCDLLInterop.GroupCount);
		}

		/// <summary>
		/// Returns a saved run-time key for every type, and the key is not one the provider
		/// accepts.
		/// </summary>
		class SavedKeyContext : LicenseContext
		{
			public override string GetSavedLicenseKey(Type type, Assembly resourceAssembly)
			{
				return "not the key";
			}
		}

		[Fact]
		public void OPCDataRefusesToBeCreatedWithoutAValidLicence()
		{
			// Under the test process's own licence context, no valid key is found, so construction
			// throws LicenseException.
			Assert.Throws<LicenseException>(() => new OPCData());

			LicenseContext context = LicenseManager.CurrentContext;
			LicenseManager.CurrentContext = new SavedKeyContext();
			try
			{
				// The saved key is rejected by the provider. The original context is restored in
				// finally so that later tests are not affected.
				Assert.Throws<LicenseException>(() => new OPCData(new Container()));
			}
			finally
			{
				LicenseManager.CurrentContext = context;
			}
		}
	}
}
