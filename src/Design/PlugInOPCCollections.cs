/*
 * Defines three collection editor plugins, one each for lists of OPCGroup, OPCItem and OPCLink,
 * all built on the same pattern. Each holds a pool of exactly one element editor, created fresh in
 * CreatePlugInPool. GetClassPlugIn returns that editor for values of the matching type and null
 * for anything else, and Types reports the single element type. Linked through the element
 * editors' sub-plugins, they form the chain OPCData to Groups to Items to Links.
 */
using System;
using Solvonex.OPC;
using Solvonex.Design;
using Solvonex.Design.Plugin;

namespace Solvonex.Design
{
[System.ComponentModel.DesignerCategory("code")]
[System.ComponentModel.ToolboxItem(false)]
public class OPCGroupCollectionEditorPlugIn : PlugInCollection
{
	public OPCGroupCollectionEditorPlugIn() : base()
	{
		Title = "OPC Group Collection Editor";
	}

	/// <summary>
	/// Each collection editor gets its own new OPCGroupEditorPlugIn, so no two pools share
	/// controls.
	/// </summary>
	protected override PlugInStandard[] CreatePlugInPool()
	{
		PlugInStandard[] list = new PlugInStandard[1];

		list[0] = new OPCGroupEditorPlugIn();

		return list;
	}



	protected override PlugInStandard GetClassPlugIn(object value)
	{
		if (value is OPCGroup) return PlugInPool[0];

		return null;
	}

	/// <summary>
	/// Every value maps to index 0, the only pool slot, whatever its type.
	/// </summary>
	protected override int GetPlugInIndex(object value)
	{
		if (value is OPCGroup) return 0;

		return 0;
	}


	protected override System.Type[] Types
	{
		get
		{
			System.Type[] list = new System.Type[1];
			list[0] = typeof(OPCGroup);
			return list;
		}
	}
}


[System.ComponentModel.DesignerCategory("code")]
[System.ComponentModel.ToolboxItem(false)]
public class OPCItemCollectionEditorPlugIn : PlugInCollection
{
	public OPCItemCollectionEditorPlugIn() : base()
	{
		Title = "OPC Item Collection Editor";
	}

	protected override PlugInStandard[] CreatePlugInPool()
	{
		PlugInStandard[] list = new PlugInStandard[1];

		list[0] = new OPCItemEditorPlugIn();

		return list;
	}



	protected override PlugInStandard GetClassPlugIn(object value)
	{
		if (value is OPCItem) return PlugInPool[0];

		return null;
	}

	protected override int GetPlugInIndex(object value)
	{
		if (value is OPCItem) return 0;

		return 0;
	}


	/// <summary>
	/// The getter builds a new one-element array on every call.
	/// </summary>
	protected override System.Type[] Types
	{
		get
		{
			System.Type[] list = new System.Type[1];
			list[0] = typeof(OPCItem);
			return list;
		}
	}
}


[System.ComponentModel.ToolboxItem(false)]
[System.ComponentModel.DesignerCategory("code")]
public class OPCLinkCollectionEditorPlugIn : PlugInCollection
{
	public OPCLinkCollectionEditorPlugIn() : base()
	{
		Title = "OPC Link Collection Editor";
	}

	protected override PlugInStandard[] CreatePlugInPool()
	{
		PlugInStandard[] list = new PlugInStandard[1];

		list[0] = new OPCLinkEditorPlugIn();

		return list;
	}

	protected override PlugInStandard GetClassPlugIn(object value)
	{
		if (value is OPCLink) return PlugInPool[0];

		return null;
	}

	protected override int GetPlugInIndex(object value)
	{
		if (value is OPCLink) return 0;

		return 0;
	}

	protected override System.Type[] Types
	{
		get
		{
			System.Type[] list = new System.Type[1];
			list[0] = typeof(OPCLink);
			return list;
		}
	} 
}

}
