/*
 * Callback contracts between groups, items and their owners: IOPCItemUpdate receives a new-data
 * notice by handle, and IOPCData receives the item update arguments that OPCItem.NewData passes to
 * its owning component.
 */
namespace Solvonex.OPC
{
	//************************************
	public interface IOPCGroupContainer
	{
		void NewGroup(OPCGroup Group);
	}
// ***********************************************************************
	public interface IOPCItemUpdate
	{
		void NewData(int handle);
	}
// ***********************************************************************
	public interface IOPCWriteback
	{
		void NewData();
	}
// ***********************************************************************
	public interface IOPCData
	{
		void DoAfterItemUpdate(Solvonex.Classes.OPCItemEventArgs e);
	}
}
