/*
 * Binds a link to an OPCItem, with Connect and Disconnect calls.
 */
namespace Solvonex.OPC
{
    public interface IOPCLink
    {
        OPCItem Item { get; set; }

        void Connect();

        void Disconnect();
    }
}
