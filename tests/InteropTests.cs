/*
 * OPCDLLInterop's public calls against the stand-in of iOPC2.Dll: groups and signals by handle,
 * editor sessions and browsing, native error text raised as an exception, IsEvaluation.
 */
using System;
using System.Runtime.InteropServices;
using Solvonex.OPC;
using Solvonex.Types;
using Xunit;
using static Solvonex.OPC.Tests.TestSupport;

namespace Solvonex.OPC.Tests
{
	public class InteropTests
	{
		[Fact]
		public void GroupsAndSignalsByHandle()
		{
			OPCGroup group = new OPCGroup();
			// GroupCount is read first, so the checks hold whatever groups already exist.
			int count = OPCDLLInterop.GroupCount;
			int handle = OPCDLLInterop.GroupAdd("Interop.Group", "Local", Server, 750, group);
			// The signal names Interop.Group, so it joins the group just added.
			// SignalGetGroupHandle is checked against that group's handle further down.
			int signal = OPCDLLInterop.SignalAdd("", "", "Interop.Item", "Interop.Group", 0, true, VarEnum.VT_R8, new OPCItem());
			try
			{
				Assert.Equal(count + 1, OPCDLLInterop.GroupCount);
				// GroupGetHandle takes an index. The new group sits at the old count, which is the
				// end of the list.
				Assert.Equal(handle, OPCDLLInterop.GroupGetHandle(count));
				Assert.Equal(handle, OPCDLLInterop.GroupGetHandleByName("Interop.Group"));
				Assert.Equal("Interop.Group", OPCDLLInterop.GroupGetName(handle));
				Assert.Equal("Local", OPCDLLInterop.GroupGetComputerName(handle));
				Assert.Equal(Server, OPCDLLInterop.GroupGetOPCServerName(handle));
				Assert.Equal(750, OPCDLLInterop.GroupGetUpdateRate(handle));
				OPCDLLInterop.GroupSetUpdateRate(handle, 100);
				Assert.Equal(100, OPCDLLInterop.GroupGetUpdateRate(handle));

				Assert.True(OPCDLLInterop.SignalGetActive(signal));
				Assert.True(OPCDLLInterop.SignalGetUpdateSuspended(signal));
				Assert.Equal(handle, OPCDLLInterop.SignalGetGroupHandle(signal));
				// Quality reads 0 before any data and 192 after SignalSendData. The data read back
				// equals what was sent.
				Assert.Equal(0, OPCDLLInterop.SignalGetQuality(signal));
				OPCDLLInterop.SignalSendData(signal, "text");
				Assert.Equal("text", OPCDLLInterop.SignalGetData(signal));
				Assert.Equal(192, OPCDLLInterop.SignalGetQuality(signal));

				OPCDLLInterop.SignalRemove(signal);
				// Once the signal is removed, its handle is unknown, and the native error text
				// becomes the exception's message.
				Assert.Equal("Unknown signal handle", Assert.Throws<Exception>(() => OPCDLLInterop.SignalGetActive(signal)).Message);
			}
			finally
			{
				// Deleting the group in finally keeps a failed assert from changing GroupCount for
				// later tests.
				OPCDLLInterop.GroupDelete(handle);
			}
			Assert.Equal(count, OPCDLLInterop.GroupCount);
			Assert.Throws<Exception>(() => OPCDLLInterop.GroupGetName(handle));
		}

		[Fact]
		public void NativeErrorTextIsRaisedAndClearedByTheNextCall()
		{
			Exception e = Assert.Throws<Exception>(() => OPCDLLInterop.GroupAdd("Interop.Bad", "", "No.Such.Server", 100, new OPCGroup()));
			Assert.Equal("Unknown OPC server: No.Such.Server", e.Message);
			// Each failing call reports its own text, not the previous call's, so the native error
			// text does not carry over from one call to the next.
			Assert.Equal("Unknown computer: elsewhere", Assert.Throws<Exception>(() => OPCDLLInterop.GroupAdd("Interop.Bad", "elsewhere", Server, 100, new OPCGroup())).Message);
			Assert.Contains("Unknown group", Assert.Throws<Exception>(() => OPCDLLInterop.SignalAdd("", "", "Interop.Item", "No.Such.Group", 0, false, VarEnum.VT_EMPTY, new OPCItem())).Message);

			Assert.True(OPCDLLInterop.IsEvaluation);
		}

		[Fact]
		public void EditorSessionBrowsesAsAUserPickingTheFirstEntry()
		{
			int session = OPCDLLInterop.EditorSessionStart();
			try
			{
				// Local must resolve to this machine's name, compared without case.
				string computer = OPCDLLInterop.EditorGetComputerName(session, IntPtr.Zero, "Local");
				Assert.Equal(Environment.MachineName, computer, true);
				// An empty current name yields Server on this computer. Where nothing can be
				// browsed, the name passed in comes back unchanged.
				Assert.Equal(Server, OPCDLLInterop.EditorGetOPCServerName(session, IntPtr.Zero, computer, ""));
				Assert.Equal("as given", OPCDLLInterop.EditorGetOPCServerName(session, IntPtr.Zero, "elsewhere", "as given"));
				Assert.Equal("as given", OPCDLLInterop.EditorGetItemName(session, IntPtr.Zero, "", "No.Such.Server", "as given"));

				// A default iNetData has a zero Name and opens the root branch. That branch must
				// hold one entry, this machine.
				OPCDLLInterop.EditorComputerBranchOpen(session, new iNetData());
				Assert.Equal(1, OPCDLLInterop.EditorComputerBranchGetItemCount(session));
				iNetData machine = OPCDLLInterop.EditorComputerBranchGetItemData(session, 0);
				Assert.Equal(computer, Marshal.PtrToStringUni(machine.Name));
				// Asking for the entry just past the last one throws.
				Assert.Throws<Exception>(() => OPCDLLInterop.EditorComputerBranchGetItemData(session, 1));
				OPCDLLInterop.EditorComputerBranchClose(session);
			}
			finally
			{
				OPCDLLInterop.EditorSessionStop(session);
			}
			// After the session stops, lookups return the given name, and a second stop throws.
			Assert.Equal("as given", OPCDLLInterop.EditorGetComputerName(session, IntPtr.Zero, "as given"));
			Assert.Throws<Exception>(() => OPCDLLInterop.EditorSessionStop(session));
		}
	}
}
