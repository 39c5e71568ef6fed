/*
 * Designer for OPCData that leaves property and event filtering to the base, and when defaults are
 * set, gives the component the Form at the root of the design surface.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design;
using Solvonex.OPC;

namespace Solvonex.Design
{
public class OPCDataDesigner : ComponentBaseDesigner
{
	protected override void PostFilterProperties(IDictionary properties)
	{
		base.PostFilterProperties(properties);
	}

	protected override void PostFilterEvents(IDictionary events)
	{
		base.PostFilterEvents(events);
	}

    public override void OnSetComponentDefaults()
    {
		// Component.Site must be set, and a root component that is not a Form reaches SetForm as
		// null.
		IDesignerHost host = (IDesignerHost)(Component.Site.GetService(typeof(IDesignerHost)));

		if(host != null)
			(Component as OPCData).SetForm(host.RootComponent as System.Windows.Forms.Form);
       
    }
}

}
