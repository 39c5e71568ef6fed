/*
 * Small shared types: where a value change came from, and the entry of a network browse branch
 * that the native OPC library passes by value.
 */
using System;
using System.Runtime.InteropServices;

namespace Solvonex.Types
{
	//************************************
	public enum EventSource
	{
		/// <summary>A change written by an OPC update.</summary>
		OPC,
		/// <summary>Any other change: the user's or the program's.</summary>
		Custom
	}
	//************************************
	/// <summary>
	/// One entry of a computer branch. Name points to a UTF-16 string that the native library owns;
	/// a zero Name stands for the root of the branch.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct iNetData
	{
		public IntPtr Name;
	}
}
