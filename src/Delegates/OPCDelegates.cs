using Solvonex.Classes;

namespace Solvonex.Delegates
{
    // group update event handler
    public delegate void OPCGroupEventHandler(object sender, OPCGroupEventArgs e);

    // item update event handler
    public delegate void OPCItemEventHandler(object sender, OPCItemEventArgs e);
}
