using System;
using System.ComponentModel;
using System.Windows.Forms;

using Solvonex;
using Solvonex.OPC;

using Solvonex.Design;

namespace Solvonex.Design
{
    /// <summary>
    /// Summary description for OPCItemCollectionEditorPlugIn.
    /// </summary>    
    [DesignerCategory("code")] 
    [ToolboxItem(false)]    
    public class OPCItemCollectionEditorPlugIn : PlugInCollection
    {
        public OPCItemCollectionEditorPlugIn()
        {
            Title = "OPC Item Collection Editor";
        }

        #region base plug in overrides

        protected override PlugInStandard[] CreatePlugInPool()
        {
            PlugInStandard[] result = new PlugInStandard[1];
            result[0] = new OPCItemEditorPlugIn();  // child for (0)

            return result;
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

        protected override Type[] Types
        {
            get
            {
                Type[] result = new Type[1];

                result[0] = typeof(OPCItem);

                return result;
            }
        }

        #endregion

    }  // OPCItemCollectionEditorPlugIn class
}  // Solvonex.Design name space
