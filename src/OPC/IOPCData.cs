using Solvonex.Classes;
using Solvonex.Delegates;

namespace Solvonex.OPC
{
    // delegate to do work on receipt of a data message
    public delegate void OPCUpdateHandler();

    // This intrface is used by the parent container to allow the subobjects to work with the container.
    public interface IOPCData
    {
        void DoBeforeGroupUpdate(OPCGroupEventArgs value);
        void DoAfterGroupUpdate(OPCGroupEventArgs value);
        void DoAfterItemUpdate(OPCItemEventArgs value);
    }
}
