/*
 * The rules that run time and design time rest on: group numbering, default tracking that decides
 * what designer code holds, the collections' back-references and events, and property paths that
 * don't resolve.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Solvonex.OPC;
using Xunit;
using static Solvonex.OPC.Tests.TestSupport;

namespace Solvonex.OPC.Tests
{
	public class RulesTests
	{
		/// <summary>
		/// Name is set before the group joins any collection, so the collection receives a group
		/// that is already named.
		/// </summary>
		static OPCGroup Named(string name)
		{
			OPCGroup group = new OPCGroup();
			group.Name = name;
			return group;
		}

		[Fact]
		public void GroupNumberFollowsTheLargestNumberedGroupInAnyCase()
		{
			OPCData data = CreateOPCData();
			// Only the names Group 1 and group 3 end in a number, and the prefix is matched
			// without case. The largest number is 3, so the next group becomes Group 4.
			data.Groups.Add(Named("Group 1"));
			data.Groups.Add(Named("group 3"));
			data.Groups.Add(Named("Group A"));
			data.Groups.Add(Named("Pumps"));

			Assert.Equal("Group 4", AddGroup(data, "").Name);
			// Adding the new group renames none of the existing groups.
			Assert.Equal("Pumps", data.Groups[3].Name);
			Assert.Equal("Group A", data.Groups[2].Name);
		}

		[Fact]
		public void OnlyValuesThatDifferFromTheirDefaultsAreWrittenAndResetRestoresThem()
		{
			OPCGroup group = new OPCGroup();
			PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(group);
			Assert.False(properties["UpdateRate"].ShouldSerializeValue(group));
			Assert.False(properties["ComputerName"].ShouldSerializeValue(group));
			Assert.False(properties["Items"].ShouldSerializeValue(group));

			group.UpdateRate = 250;
			// A value with surrounding spaces still counts as the default Local, so it must not be
			// written. The changed UpdateRate and the non-empty Items must be written.
			group.ComputerName = " Local ";
			AddItem(group, "Rules.Item");
			Assert.True(properties["UpdateRate"].ShouldSerializeValue(group));
			Assert.False(properties["ComputerName"].ShouldSerializeValue(group));
			Assert.True(properties["Items"].ShouldSerializeValue(group));

			// Reset must restore 500, and after that UpdateRate is no longer written.
			properties["UpdateRate"].ResetValue(group);
			Assert.Equal(500, group.UpdateRate);
			Assert.False(properties["UpdateRate"].ShouldSerializeValue(group));

			OPCItem item = group.Items[0];
			PropertyDescriptor dataType = TypeDescriptor.GetProperties(item)["DataType"];
			item.DataType = VarEnum.VT_R8;
			Assert.True(dataType.ShouldSerializeValue(item));
			// DataType resets to VT_EMPTY.
			dataType.ResetValue(item);
			Assert.Equal(VarEnum.VT_EMPTY, item.DataType);
		}

		[Fact]
		public void CollectionsKeepBackReferencesAndRaiseTheirEvents()
		{
			OPCData data = CreateOPCData();
			OPCGroup group = new OPCGroup();
			// The item and link are added before the group joins any OPCData, so their
			// back-references must not depend on one.
			OPCItem item = AddItem(group, "Rules.Refs");
			OPCLink link = AddLink(item, "textBox1", "Text");
			Assert.Same(group, item.Group);
			Assert.Same(item, link.Item);

			data.Groups.Add(group);
			Assert.Same(data, group.OPCData);
			OPCGroup other = new OPCGroup();
			// Replacing an element through the indexer clears the old group's OPCData and sets the
			// new group's.
			data.Groups[0] = other;
			Assert.Null(group.OPCData);
			Assert.Same(data, other.OPCData);

			int removed = 0;
			group.Items.ObjectRemoved += delegate { removed++; };
			AddItem(group, "Rules.Refs.2");
			// Reset raises one ObjectRemoved per item: two items give 2. Each removed item also
			// loses its Group.
			group.Items.Reset();
			Assert.Equal(2, removed);
			Assert.Equal(0, group.Items.Count);
			Assert.Null(item.Group);
		}

		[Fact]
		public void MalformedPathsLeaveTheLinkWithoutEffect()
		{
			TextBox textBox = new TextBox();
			textBox.Name = "textBox1";
			textBox.Text = "unchanged";
			Form form;
			OPCData data = CreateOnForm(textBox, out form);
			OPCItem item = AddItem(AddGroup(data, Server), "Rules.Paths");
			// Each path is broken differently: an empty index, a missing dot after an index, a
			// trailing dot, a leading dot, an unknown property, an unknown first segment, and an
			// unknown segment with an index.
			foreach (string path in new[] { "Lines().Length", "Lines(0)Length", "Text.", ".Text", "NoSuchProperty", "NoSuch.Text", "NoSuch(0).Text" })
				AddLink(item, "textBox1", path);

			form.Show();
			// Form.Load swallows what Connect throws; activating again lets it surface.
			item.Deactivate();
			// Any exception here fails the test, so every broken path has to leave its link inert
			// rather than raise.
			item.Activate();
			item.Data = "server";
			// None of the links may write the server value into the text box.
			Assert.Equal("unchanged", textBox.Text);
			form.Close();
			data.Dispose();
		}
	}
}
