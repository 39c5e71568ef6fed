/*
 * Editor panel of a collection: its Value is the collection. It lists the elements by their text,
 * adds a new element of the first of Types, removes the selected one, and shows the selected
 * element in the plug-in that GetClassPlugIn picks from the pool, below the list.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace Solvonex.Design.Plugin
{
	public abstract class PlugInCollection : PlugInStandard
	{
		#region Private Members

		private ListBox m_ListBox;
		private Button m_AddButton;
		private Button m_RemoveButton;
		/// <summary>
		/// Stays null until PlugInPool is first read. ShowElement(null) checks this field directly,
		/// so clearing the selection never creates the pool.
		/// </summary>
		private PlugInStandard[] m_PlugInPool;

		#endregion

		#region Create

		protected PlugInCollection()
		{
			m_ListBox = new ListBox();
			m_ListBox.Name = "ElementListBox";
			m_ListBox.Location = new Point(8, 32);
			m_ListBox.Size = new Size(200, 95);
			m_ListBox.SelectedIndexChanged += new EventHandler(ListBox_SelectedIndexChanged);

			m_AddButton = new Button();
			m_AddButton.Name = "AddButton";
			m_AddButton.Location = new Point(216, 32);
			m_AddButton.Text = "Add";
			m_AddButton.Click += new EventHandler(AddButton_Click);

			m_RemoveButton = new Button();
			m_RemoveButton.Name = "RemoveButton";
			m_RemoveButton.Location = new Point(216, 64);
			m_RemoveButton.Text = "Remove";
			m_RemoveButton.Click += new EventHandler(RemoveButton_Click);

			Controls.Add(m_ListBox);
			Controls.Add(m_AddButton);
			Controls.Add(m_RemoveButton);
			Size = new Size(336, 136);
		}

		#endregion

		#region Overrides

		protected abstract PlugInStandard[] CreatePlugInPool();

		protected abstract PlugInStandard GetClassPlugIn(object value);

		protected abstract int GetPlugInIndex(object value);

		protected abstract Type[] Types { get; }

		#endregion

		#region Pool

		protected PlugInStandard[] PlugInPool
		{
			get
			{
				if (m_PlugInPool == null)
				{
					m_PlugInPool = CreatePlugInPool();
					foreach (PlugInStandard plugIn in m_PlugInPool)
					{
						// Every plug-in starts 8 pixels below the list. With the list at y 32 and
						// height 95, Bottom is 127, so plug-ins sit at y 135.
						plugIn.Location = new Point(0, m_ListBox.Bottom + 8);
						// Takes this panel's width as it is when the pool is first built.
						plugIn.Width = Width;
						plugIn.Visible = false;
						plugIn.SizeChanged += new EventHandler(PlugIn_SizeChanged);
						Controls.Add(plugIn);
					}
				}
				return m_PlugInPool;
			}
		}

		private void PlugIn_SizeChanged(object sender, EventArgs e)
		{
			Control plugIn = sender as Control;
			// Only the visible plug-in drives this panel's height; hidden plug-ins may resize
			// without effect.
			if (plugIn.Visible) Height = plugIn.Bottom;
		}

		#endregion

		#region List

		protected override void ShowValue()
		{
			base.ShowValue();
			// Passing null leaves nothing selected, so a new Value always starts with every
			// element plug-in hidden.
			FillList(null);
		}

		private void FillList(object selected)
		{
			m_ListBox.Items.Clear();
			IList list = Value as IList;
			if (list != null)
			{
				foreach (object element in list) m_ListBox.Items.Add(element);
			}
			// Setting a selection raises SelectedIndexChanged, which shows that element. A null
			// selection, or one not in the list, leaves the index at -1, and the next line hides
			// the plug-ins.
			m_ListBox.SelectedItem = selected;
			if (m_ListBox.SelectedIndex == -1) ShowElement(null);
		}

		private void ShowElement(object element)
		{
			PlugInStandard shown = null;
			if (element != null)
			{
				shown = GetClassPlugIn(element);
				// GetClassPlugIn must return the pool entry at GetPlugInIndex. One call picks
				// which plug-in is made visible, the other picks which receives the element and
				// sets the height. An index of -1 hides them all.
				int index = GetPlugInIndex(element);
				for (int i = 0; i < PlugInPool.Length; i++) PlugInPool[i].Visible = (i == index);
			}
			else if (m_PlugInPool != null)
			{
				foreach (PlugInStandard plugIn in m_PlugInPool) plugIn.Visible = false;
			}

			if (shown != null)
			{
				shown.Value = element;
				// The panel ends where the shown plug-in ends, so the editor form's scrolling
				// panel covers the element's fields.
				Height = shown.Bottom;
			}
			else
			{
				Height = m_ListBox.Bottom + 8;
			}
		}

		private void ListBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			ShowElement(m_ListBox.SelectedItem);
		}

		private void AddButton_Click(object sender, EventArgs e)
		{
			IList list = Value as IList;
			if (list == null) return;

			// Types[0] needs a public parameterless constructor. When Value is a CollectionBase,
			// Add sets the element up and gives it the owner. The list is then refilled with the
			// new element selected, so its plug-in appears at once.
			object element = Activator.CreateInstance(Types[0]);
			list.Add(element);
			FillList(element);
		}

		private void RemoveButton_Click(object sender, EventArgs e)
		{
			IList list = Value as IList;
			if (list == null || m_ListBox.SelectedItem == null) return;

			// When Value is a CollectionBase, Remove clears the element's owner and raises
			// ObjectRemoved. Refilling with null afterwards hides the removed element's plug-in.
			list.Remove(m_ListBox.SelectedItem);
			FillList(null);
		}

		#endregion
	}
}
