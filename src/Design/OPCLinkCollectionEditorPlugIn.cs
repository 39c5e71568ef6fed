using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Design;

using Solvonex;
using Solvonex.OPC;

using Solvonex.Design;

namespace Solvonex.Design
{
    /// <summary>
    /// Summary description for OPCLinkCollectionEditorPlugIn.
    /// </summary>    
    [DesignerCategory("code")] 
    [ToolboxItem(false)]    
    public class OPCLinkCollectionEditorPlugIn : PlugInCollection
    {
        public OPCLinkCollectionEditorPlugIn()
        {
            Title = "OPC Link Collection Editor";
        }

        #region base plug in overrides

        protected override PlugInStandard[] CreatePlugInPool()
        {
            PlugInStandard[] result = new PlugInStandard[1];
            result[0] = new OPCLinkEditorPlugIn();  // child for (0)

            return result;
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

        protected override Type[] Types
        {
            get
            {
                Type[] result = new Type[1];

                result[0] = typeof(OPCLink);

                return result;
            }
        }

        #endregion

    }  // OPCLinkCollectionEditorPlugIn class
}  // Solvonex.Design name space
