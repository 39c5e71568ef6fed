using Solvonex.Classes;
using System;
using System.Runtime.InteropServices;

namespace Solvonex.OPC
{
	/// <summary>
	/// Gives an OPC Item access to its owning group.
	/// </summary>
    public interface IOPCItem
    {
        OPCGroup Group { get; set; }
    }

    [ComImport()]
    [Guid("7F440F9E-2014-4D28-8C84-83B938DBACC0")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComVisible(true)]
    public interface IOPCItemUpdate
    {
        void NewData([In] int handle);
    }

}
