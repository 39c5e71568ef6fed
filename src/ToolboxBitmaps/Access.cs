/*
 * Anchor type for the toolbox bitmaps: ToolboxBitmapAttribute looks for "OPCData.bmp" in this
 * type's namespace, embedded as ToolboxBitmaps.OPCData.bmp.
 */
namespace ToolboxBitmaps
{
	public class Access
	{
	}
}
