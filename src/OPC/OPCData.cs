/*
 * Component on a form that owns the collection of server groups and raises their update
 * notifications as its own events. Each group added to the collection gets a back-reference to
 * this component and loses it when removed; OPCLink reaches the form through that reference. At
 * run time the form's Load event activates every group and, for groups that connect, their items.
 * Disposal deactivates all groups.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Solvonex;
using Solvonex.Classes;
using Solvonex.Interfaces;
using Solvonex.Delegates;
using Solvonex.Types;
using Solvonex.Design;
using ToolboxBitmaps;

namespace Solvonex.OPC
{
	[ToolboxItem(true)]
	[LicenseProvider(typeof(SolvonexLicenseProviderOPC))]
	[Description("OPC Data Component")]
    [DesignerCategory("code")]
    [Designer(typeof(OPCDataDesigner))]
    [ToolboxBitmap(typeof(ToolboxBitmaps.Access), "OPCData.bmp")]
    public class OPCData : ComponentBase, IOPCData
	{

		#region Private Members

		protected System.ComponentModel.License m_License;
		
		private OPCGroupCollection m_Groups;

		#endregion

		#region Plug In

		protected override string GetPlugInTitle()
		{
			return "OPC Data";
		}

		protected override string GetPlugInClassName()
		{
			return "Solvonex.Design.OPCDataEditorPlugIn";
		}

		#endregion

		#region IOPCData

		/// <summary>
		/// Explicit interface members let groups and items raise this component's events while the
		/// raising methods stay private.
		/// </summary>
		void IOPCData.DoBeforeGroupUpdate(OPCGroupEventArgs value)
		{
			DoBeforeGroupUpdate(value);
		}

		void IOPCData.DoAfterGroupUpdate(OPCGroupEventArgs value)
		{
			DoAfterGroupUpdate(value);
		}

		void IOPCData.DoAfterItemUpdate(OPCItemEventArgs value)
		{
			DoAfterItemUpdate(value);
		}

		#endregion

		#region Events

		public event OPCGroupEventHandler BeforeGroupUpdate;

		public event OPCGroupEventHandler AfterGroupUpdate;

		public event OPCItemEventHandler AfterItemUpdate;

		#endregion

		#region Create and Dispose

		public OPCData()
        {
			// LicenseManager.Validate throws when no valid license is found, so construction stops
			// before DoCreate builds any groups.
			m_License = LicenseManager.Validate(typeof(OPCData), this);
			DoCreate();
		}

		public OPCData(System.ComponentModel.IContainer container)
		{
			///
			/// Required for Windows.Forms Class Composition Designer support
			///
			m_License = LicenseManager.Validate(typeof(OPCData), this);
			DoCreate();
			
			container.Add(this);
		}

		~OPCData()
		{
			// The public Dispose runs Dispose(true), which reaches ShutDownAll below.
			Dispose();
		}

		protected override void Dispose(bool disposing)
		{
			// A constructor stopped by the licence check leaves no groups to shut down.
			if (m_Groups != null) ShutDownAll();

			base.Dispose(disposing);
		}

		#endregion

		#region Create objects

		protected override void CreateObjects()
		{
			m_Groups = new OPCGroupCollection(this);
			Groups.ObjectAdded   += new AddRemoveObjectEventHandler(Groups_ObjectAdded);
			Groups.ObjectRemoved += new AddRemoveObjectEventHandler(Groups_ObjectRemoved);
		}

		/// <summary>
		/// Keeps each group's OPCData reference in step with collection membership; the cast
		/// requires every added object to implement IOPCGroup.
		/// </summary>
		private void Groups_ObjectAdded(object sender, ObjectEventArgs e)
		{
			(e.Object as IOPCGroup).OPCData = this;
		}

		private void Groups_ObjectRemoved(object sender, ObjectEventArgs e)
		{
			(e.Object as IOPCGroup).OPCData = null;
		}

		#endregion

		#region Defaults

		protected override void SetDefaults()
		{
			base.SetDefaults();
		}

		#endregion

		#region Properties

		/// <summary>
		/// The designer writes groups only when at least one exists; Content visibility serializes
		/// the groups inside the collection rather than replacing the collection object.
		/// </summary>
		private bool ShouldSerializeGroups() { return !(Groups.Count == 0); }
		[Category("Solvonex")]
		[Description("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public OPCGroupCollection Groups
		{
			get { return m_Groups; }
		}

		#endregion

		#region Loaded

		protected override void Loaded()
		{
			base.Loaded ();

			// Load is hooked only when a form is set; without one, nothing here ever activates the
			// groups.
			if (Form != null) Form.Load += new EventHandler(Form_Load);
		}

		private void Form_Load(object sender, EventArgs e)
		{
			// In the designer nothing is activated, and the handler stays attached.
			if (DesignMode == true)	return;

            foreach (OPCGroup group in Groups)
            {
                group.Activate(false);

                // Items are activated only when their group reports Connected after its own
                // activation, so a group that failed to connect leaves its items inactive.
                if (group.Connected == true)
                {
                    foreach (OPCItem item in group.Items)
                    {
                        item.Activate(false);
                    }
                }
            }

			// Unhooks itself, so activation runs on the first Load only.
			if (Form != null) Form.Load -= new EventHandler(Form_Load);
		}

		#endregion

		#region Methods

		public void ShutDownAll()
		{
			foreach (OPCGroup group in Groups)
			{
				group.Deactivate();
			}
		}

		private void DoBeforeGroupUpdate(OPCGroupEventArgs value)
		{
			if (BeforeGroupUpdate != null)
			{
				BeforeGroupUpdate(this, value);
			}
		}

		private void DoAfterGroupUpdate(OPCGroupEventArgs value)
		{
			if (AfterGroupUpdate != null)
			{
				AfterGroupUpdate(this, value);
			}
		}

		private void DoAfterItemUpdate(OPCItemEventArgs value)
		{
			if (AfterItemUpdate != null)
			{
				AfterItemUpdate(this, value);
			}
		}
		#endregion

	}
}
