/*
 * Declares a managed contract exposing a group's OPCData container, plus an IUnknown-based COM
 * callback interface that receives an int handle before and after a group update.
 */
using System;
using System.Runtime.InteropServices;
using Solvonex.Classes;

namespace Solvonex.OPC
{
    public interface IOPCGroup
    {
        OPCData OPCData { get; set; }
    }

    // guid for callbacks
    [ComImport()]
    [Guid("A2E9253A-E335-4D6E-A298-CFA504F5B837")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComVisible(true)]
    public interface IOPCGroupUpdate
    {
        void BeforeUpdate([In] int handle);

        void AfterUpdate([In] int handle);
    }
}
