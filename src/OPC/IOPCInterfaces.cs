/*
 * Callback contracts between groups, items and their owners: IOPCGroupContainer receives a new
 * group and IOPCWriteback a new-data notice. IOPCItemUpdate and IOPCData stand in IOPCItem.cs and
 * IOPCData.cs.
 */
namespace Solvonex.OPC
{
	//************************************
	public interface IOPCGroupContainer
	{
		void NewGroup(OPCGroup Group);
	}
// ***********************************************************************
	public interface IOPCWriteback
	{
		void NewData();
	}
}
