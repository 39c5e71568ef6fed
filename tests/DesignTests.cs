/*
 * Design-time behaviour under xvfb: the designer gives OPCData its form, the plug-in editor edits
 * groups, items and links, the two picker dialogs, and designer code that rebuilds the groups,
 * items and links.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Solvonex.Design;
using Solvonex.Design.Plugin;
using Solvonex.Design.Plugin.EditorControls;
using Solvonex.OPC;
using Xunit;
using static Solvonex.OPC.Tests.TestSupport;

namespace Solvonex.OPC.Tests
{
	/// <summary>
	/// Each test builds its own OPCData, forms and controls. The tests that drive modal dialogs
	/// register a WhenShown callback before the call that opens the dialog, because that call does
	/// not return until the dialog closes.
	/// </summary>
	public class DesignTests
	{
		/// <summary>
		/// Runs act on the first open form of type T once the message loop shows it, as a user
		/// working in a modal dialog.
		/// </summary>
		static void WhenShown<T>(Action<T> act) where T : Form
		{
			// A Windows Forms timer ticks through the message loop of the thread that created it.
			// The callback therefore runs inside the modal loop of a ShowDialog call, polling
			// every 20 ms until the dialog is up.
			Timer timer = new Timer();
			timer.Interval = 20;
			timer.Tick += delegate
			{
				foreach (Form form in Application.OpenForms)
				{
					// Forms of another type, and a T that exists but is not yet visible, are
					// skipped, so a later tick tries again. If no visible T ever appears, the
					// timer keeps ticking.
					if (!(form is T) || !form.Visible) continue;
					// The timer is stopped before act runs because act usually closes this dialog
					// or opens a nested one. A timer still running could call act a second time on
					// a later tick.
					timer.Stop();
					timer.Dispose();
					// Only the first visible match, in Application.OpenForms order, is handed on.
					// Setting DialogResult inside act is what ends the modal loop.
					act((T)form);
					return;
				}
			};
			timer.Start();
		}

		static T Find<T>(Control root, string name, int index) where T : Control
		{
			// The search includes every nested child. index picks among controls that share a
			// name: in the editor test, AddButton 0, 1 and 2 are the buttons of the group, item
			// and link lists. An index past the matches throws.
			return (T)root.Controls.Find(name, true)[index];
		}

		static IDesignerHost NewDesignSurface(out DesignSurface surface, out OPCData data)
		{
			// A surface rooted at a Form gives the host a root component, which the first test
			// expects to become OPCData.Form.
			surface = new DesignSurface(typeof(Form));
			IDesignerHost host = (IDesignerHost)surface.GetService(typeof(IDesignerHost));
			data = CreateOPCData();
			// Adding the component to the host's container sites it under the name opcData1 and
			// creates its designer. The next line then initializes that designer as a newly
			// dropped component.
			host.Container.Add(data, "opcData1");
			((IComponentInitializer)host.GetDesigner(data)).InitializeNewComponent(null);
			return host;
		}

		[Fact]
		public void DesignerGivesANewOPCDataItsForm()
		{
			DesignSurface surface;
			OPCData data;
			IDesignerHost host = NewDesignSurface(out surface, out data);

			using (surface)
			{
				// The host must choose OPCDataDesigner, and that designer must point Form at the
				// surface's root form.
				Assert.IsType<OPCDataDesigner>(host.GetDesigner(data));
				Assert.Same(host.RootComponent, data.Form);

				// Notifications about other components are ignored. Of the four edits that follow,
				// exactly two must be reported against data.
				int changes = 0;
				((IComponentChangeService)host.GetService(typeof(IComponentChangeService))).ComponentChanged += delegate(object sender, ComponentChangedEventArgs e)
				{
					if (e.Component == data) changes++;
				};
				OPCGroup group = AddGroup(data, "");
				group.UpdateRate = 250;
				AddItem(group, "Dropped.Item").DataType = VarEnum.VT_I4;
				Assert.Equal(2, changes);
			}
		}

		[Fact]
		public void EditorOpenedByTheDesignerEditsGroupsItemsAndLinks()
		{
			DesignSurface surface;
			OPCData data;
			IDesignerHost host = NewDesignSurface(out surface, out data);
			// textBox1 goes onto the designer's root form so that the control picker opened later
			// has it to list.
			TextBox textBox = new TextBox();
			textBox.Name = "textBox1";
			((Form)host.RootComponent).Controls.Add(textBox);
			// A separate browse session reads the name that EditorGetItemName returns for Server.
			// The ItemNameSelectorButton click is expected to set the item's name to that same
			// value. The session is stopped before the editor opens.
			int session = OPCDLLInterop.EditorSessionStart();
			string firstItem = OPCDLLInterop.EditorGetItemName(session, IntPtr.Zero, "", Server, "Item???");
			OPCDLLInterop.EditorSessionStop(session);
			// edited proves the callback ran. If the editor never showed, DoDefaultAction would
			// return and the final assert fails instead of the test passing silently.
			bool edited = false;

			WhenShown<PlugInEditorForm>(editor =>
			{
				Assert.Equal("OPC Data", editor.Text);
				Assert.Same(data, editor.OriginalInstance);
				// Clicking the group list's AddButton must create Group 1 and select it, so the
				// editor controls below bind to that group.
				Find<Button>(editor, "AddButton", 0).PerformClick();
				OPCGroup group = data.Groups[0];
				Assert.Equal("Group 1", group.Name);
				Assert.Equal(group, Find<ListBox>(editor, "ElementListBox", 0).SelectedItem);

				EditBox name = Find<EditBox>(editor, "NameTextBox", 0);
				name.AsString = "Tanks";
				// AsString alone is followed by ForceUpdate in each case, and only then are the
				// group's properties asserted.
				name.ForceUpdate();
				EditBox updateRate = Find<EditBox>(editor, "UpdateRateEditBox", 0);
				updateRate.AsString = "250";
				updateRate.ForceUpdate();
				// No WhenShown callback is registered for these two clicks, so they must finish
				// without a modal dialog. They must fill ComputerName with this machine's name,
				// compared without case, and OPCServerName with Server.
				Find<Button>(editor, "ComputerNameSelectorButton", 0).PerformClick();
				Find<Button>(editor, "OPCServerNameSelectorButton", 0).PerformClick();
				Assert.Equal("Tanks", group.Name);
				Assert.Equal(250, group.UpdateRate);
				Assert.Equal(Environment.MachineName, group.ComputerName, true);
				Assert.Equal(Server, group.OPCServerName);

				// Index 1 is the item list's AddButton, which adds the first item to the selected
				// group.
				Find<Button>(editor, "AddButton", 1).PerformClick();
				OPCItem item = group.Items[0];
				Find<Button>(editor, "ItemNameSelectorButton", 0).PerformClick();
				Assert.Equal(firstItem, item.Name);
				// The combo lists VarEnum names as strings. Selecting VT_R8 must set the item's
				// DataType to VarEnum.VT_R8.
				Find<Solvonex.Design.Plugin.EditorControls.ComboBox>(editor, "DataTypeComboBox", 0).SelectedItem = "VT_R8";
				Assert.Equal(VarEnum.VT_R8, item.DataType);

				Find<Button>(editor, "AddButton", 2).PerformClick();
				OPCLink link = item.Links[0];
				// This callback is registered before the click, because the click shows the picker
				// modally.
				WhenShown<ControlNameSelectorForm>(picker =>
				{
					Assert.Contains("textBox1", picker.ControlNameListBox.Items.Cast<string>());
					picker.ControlNameListBox.SelectedItem = "textBox1";
					// Closing the picker with OK must copy the selected name into
					// link.ControlName.
					picker.DialogResult = DialogResult.OK;
				});
				Find<Button>(editor, "ControlNameSelectorButton", 0).PerformClick();
				Assert.Equal("textBox1", link.ControlName);

				WhenShown<OPCPropertyNameSelectorForm>(picker =>
				{
					// Text must appear among the top-level nodes for textBox1. The path typed into
					// PropertyNameTextBox is what OK returns, so a dotted path such as Font.Size
					// is taken as written.
					Assert.Contains("Text", Find<TreeView>(picker, "TreeView", 0).Nodes.Cast<TreeNode>().Select(node => node.Text));
					picker.PropertyNameTextBox.Text = "Font.Size";
					picker.DialogResult = DialogResult.OK;
				});
				Find<Button>(editor, "PropertyNameSelectorButton", 0).PerformClick();
				Assert.Equal("Font.Size", link.PropertyName);

				edited = true;
				editor.DialogResult = DialogResult.OK;
			});
			// DoDefaultAction opens the plug-in editor modally, and the callback above closes it.
			// The surface is disposed once the call returns.
			using (surface) host.GetDesigner(data).DoDefaultAction();

			Assert.True(edited);
		}
	
		[Fact]
		public void ControlNamePickerListsEveryControlAndEnablesOkOnASelection()
		{
			// textBox1 sits inside panel1. The flat list expected below therefore shows that Setup
			// walks nested controls, parent first.
			Form form = new Form();
			Panel panel = new Panel();
			panel.Name = "panel1";
			TextBox textBox = new TextBox();
			textBox.Name = "textBox1";
			panel.Controls.Add(textBox);
			form.Controls.Add(panel);

			using (ControlNameSelectorForm picker = new ControlNameSelectorForm())
			{
				picker.Setup(form);
				Assert.Equal(new[] { "panel1", "textBox1" }, picker.ControlNameListBox.Items.Cast<string>());
				Button ok = Find<Button>(picker, "ButtonOk", 0);
				// OK stays disabled until a name is selected. Selecting index 1 must enable it.
				Assert.False(ok.Enabled);
				picker.ControlNameListBox.SelectedIndex = 1;
				Assert.True(ok.Enabled);
			}
		}

		static TreeNode Node(TreeNodeCollection nodes, string text)
		{
			// Single throws when no node, or more than one node, has the text, so a missing entry
			// fails the test at this point.
			return nodes.Cast<TreeNode>().Single(node => node.Text == text);
		}

		static void PressEnter(TreeView tree)
		{
			// OnKeyPress is protected, so reflection calls it to deliver an Enter key press to the
			// tree without needing keyboard focus.
			typeof(Control).GetMethod("OnKeyPress", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(tree, new object[] { new KeyPressEventArgs('\r') });
		}

		[Fact]
		public void PropertyTreeOffersPathsAndOnlyChoosableNodesEnableOk()
		{
			Form form = new Form();
			Gauge gauge = new Gauge();
			gauge.Name = "gauge1";
			ListView listView = new ListView();
			listView.Name = "listView1";
			listView.View = View.Details;
			listView.Items.Add("first");
			form.Controls.Add(gauge);
			form.Controls.Add(listView);

			using (OPCPropertyNameSelectorForm picker = new OPCPropertyNameSelectorForm())
			{
				TreeView tree = Find<TreeView>(picker, "TreeView", 0);
				Button ok = Find<Button>(picker, "ButtonOk", 0);
				picker.Show();
				// The control name is passed in upper case, and gauge1 must still be found.
				picker.Setup(form, "GAUGE1");

				TreeNode value = Node(tree.Nodes, "Value");
				Assert.Equal(1, value.ImageIndex);
				// Each node's tag is an OPCPropertyInfo holding the full dotted path, so the Value
				// node under Value is Value.Value.
				Assert.Equal("Value.Value", ((OPCPropertyInfo)Node(value.Nodes, "Value").Tag).Name);
				// Selecting a node that can be chosen enables OK and copies its path into the text
				// box.
				tree.SelectedNode = value;
				Assert.True(ok.Enabled);
				Assert.Equal("Value", picker.PropertyNameTextBox.Text);

				picker.Setup(form, "listView1");
				// A list element appears as Items(0), the same index form that link paths use.
				TreeNode first = Node(tree.Nodes, "Items(0)");
				Assert.Equal(2, first.ImageIndex);
				Assert.Equal("Items(0).Text", ((OPCPropertyInfo)Node(first.Nodes, "Text").Tag).Name);
				string shown = picker.PropertyNameTextBox.Text;
				// Items(0) itself can't be chosen. Selecting it disables OK and leaves the text
				// box showing the previous path.
				tree.SelectedNode = first;
				Assert.False(ok.Enabled);
				Assert.Equal(shown, picker.PropertyNameTextBox.Text);
				// Enter on a node that can't be chosen must leave DialogResult at None. Enter on
				// View, which can be chosen, sets OK and the path.
				PressEnter(tree);
				Assert.Equal(DialogResult.None, picker.DialogResult);
				tree.SelectedNode = Node(tree.Nodes, "View");
				PressEnter(tree);
				Assert.Equal(DialogResult.OK, picker.DialogResult);
				Assert.Equal("View", picker.PropertyNameTextBox.Text);

				// An unknown control name empties the tree rather than throwing.
				picker.Setup(form, "noSuchControl");
				Assert.Equal(0, tree.Nodes.Count);
			}
		}

		/// <summary>
		/// Writes an object as designer code does and runs that code: the object's converter gives
		/// the constructor, properties that should be serialized are set, and the elements of
		/// content collections are written the same way and added.
		/// </summary>
		static object RunDesignerCode(object source)
		{
			// The converter returns the constructor call that designer code would emit. IsComplete
			// is false, so the constructor alone does not restore the object, and the remaining
			// properties are written afterwards.
			InstanceDescriptor descriptor = (InstanceDescriptor)TypeDescriptor.GetConverter(source).ConvertTo(source, typeof(InstanceDescriptor));
			Assert.False(descriptor.IsComplete);
			object copy = descriptor.Invoke();
			foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(source))
			{
				// Properties left at their defaults are skipped, as designer code omits them. The
				// copy therefore receives only the values that differ from the defaults.
				if (!property.ShouldSerializeValue(source)) continue;
				// Content collections are not replaced. The copy's own list is filled with
				// elements that are themselves rebuilt through this method, level by level:
				// groups, then items, then links.
				if (property.SerializationVisibility == DesignerSerializationVisibility.Content)
				{
					IList elements = (IList)property.GetValue(copy);
					foreach (object element in (IList)property.GetValue(source)) elements.Add(RunDesignerCode(element));
				}
				else if (property.SerializationVisibility == DesignerSerializationVisibility.Visible && !property.IsReadOnly)
				{
					// Visible, writable properties are copied by reference. Hidden and read-only
					// ones stay as the constructor left them.
					property.SetValue(copy, property.GetValue(source));
				}
			}
			return copy;
		}

		[Fact]
		public void DesignerCodeRebuildsGroupsItemsAndLinks()
		{
			OPCData data = CreateOPCData();
			OPCGroup group = AddGroup(data, Server);
			group.UpdateRate = 250;
			OPCItem item = AddItem(group, "Code.Item");
			item.DataType = VarEnum.VT_R8;
			AddLink(item, "textBox1", "Font.Size");
			// This second group has no server and no items, so the round trip must bring back an
			// empty Items collection.
			AddGroup(data, "");

			OPCData rebuilt = CreateOPCData();
			// Each group is rebuilt from its written form and added, in the original order, to a
			// fresh OPCData.
			foreach (OPCGroup written in data.Groups) rebuilt.Groups.Add((OPCGroup)RunDesignerCode(written));

			Assert.Equal(new[] { "Group 1", "Group 2" }, rebuilt.Groups.Cast<OPCGroup>().Select(g => g.Name));
			OPCGroup first = rebuilt.Groups[0];
			Assert.Equal(Server, first.OPCServerName);
			Assert.Equal(250, first.UpdateRate);
			// ComputerName was never set on the source and is not written. The copy's Local
			// therefore comes from the default.
			Assert.Equal("Local", first.ComputerName);
			Assert.Equal("Code.Item", first.Items[0].Name);
			Assert.Equal(VarEnum.VT_R8, first.Items[0].DataType);
			// A link's ToString joins the control name and the property path with a dot.
			Assert.Equal("textBox1.Font.Size", first.Items[0].Links[0].ToString());
			Assert.Equal(0, rebuilt.Groups[1].Items.Count);
		}
	
		/// <summary>The property grid's context of a property being edited.</summary>
		class GridContext : ITypeDescriptorContext
		{
			/// <summary>
			/// Instance carries the group whose Items are being edited. The other members return
			/// null or do nothing, so the editor has to reach the owning OPCData without a
			/// container or services.
			/// </summary>
			public object Instance { get; set; }
			public IContainer Container { get { return null; } }
			public PropertyDescriptor PropertyDescriptor { get { return null; } }
			public void OnComponentChanged() { }
			public bool OnComponentChanging() { return true; }
			public object GetService(Type serviceType) { return null; }
		}

		[Fact]
		public void PropertyGridEditorOpensTheCollectionsPlugInForTheOwningOPCData()
		{
			OPCData data = CreateOPCData();
			OPCGroup group = AddGroup(data, Server);
			AddItem(group, "Editor.Grid");
			PropertyDescriptor items = TypeDescriptor.GetProperties(group)["Items"];
			// The Items property names PlugInEditor as its UITypeEditor. EditValue, called here
			// with a null provider, opens the editor form modally.
			System.Drawing.Design.UITypeEditor editor = (System.Drawing.Design.UITypeEditor)items.GetEditor(typeof(System.Drawing.Design.UITypeEditor));
			Assert.IsType<PlugInEditor>(editor);
			string shown = null;

			WhenShown<PlugInEditorForm>(form =>
			{
				Assert.Same(data, form.OriginalInstance);
				// The title and the first list entry are captured inside the modal loop and
				// checked after the editor closes.
				shown = form.Text + ": " + Find<ListBox>(form, "ElementListBox", 0).Items[0];
				form.DialogResult = DialogResult.OK;
			});
			editor.EditValue(new GridContext { Instance = group }, null, group.Items);

			Assert.Equal("OPC Item Collection: Editor.Grid", shown);
		}
	}
}
