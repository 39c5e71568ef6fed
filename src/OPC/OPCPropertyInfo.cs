/*
 * Holds a property name and a CanChoose flag, both fixed by the constructor and exposed only
 * through read-only properties.
 */
namespace Solvonex.OPC
{
    public class OPCPropertyInfo
    {
        private string m_Name;
        private bool m_CanChoose;
        public OPCPropertyInfo(string name, bool canChoose)
        {
            m_Name = name;
            m_CanChoose = canChoose;
        }


        public string Name
        {
            get { return m_Name; }
        }

        public bool CanChoose
        {
            get { return m_CanChoose; }
        }
    }
}
