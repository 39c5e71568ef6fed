/*
 * Wraps the entry points of the native iOPC2 library as static .NET methods for three jobs:
 * managing groups by integer handle, managing single signals by handle, and running editor
 * sessions that browse computers, servers and items. Every wrapper follows one pattern: call the
 * native entry, then call CheckForDLLError, which reads the library's last error text and throws
 * if there is any. The class keeps no per-call state. Handles from GroupAdd, SignalAdd and
 * EditorSessionStart belong to the caller, who passes them back to the matching delete, remove or
 * stop call.
 */
namespace Solvonex.OPC
{
    using Solvonex.Types;
    using System;
    using System.ComponentModel;
    using System.Runtime.InteropServices;

    [Description("OPC Data Component")]
    public class OPCDLLInterop
    {
        [DllImport("iOPC2.Dll", CharSet=CharSet.Unicode)]
        private static extern void GetLastCallErrorString(out string value);
        /// <summary>
        /// Turns the library's error text into a managed exception. Null or an empty string means
        /// success, and any other text becomes the message of a plain Exception. It runs right
        /// after each native call, so a failure surfaces in the wrapper that made that call.
        /// </summary>
        private static void CheckForDLLError()
        {
            string error;
            GetLastCallErrorString(out error);
            if (error != null)
            {
                if (error != string.Empty)
                {
                    throw new Exception(error);
                }
            }
        }

        [DllImport("iOPC2.Dll", CharSet=CharSet.Unicode)]
        private static extern void GetIsEvaluation(ref bool value);
        public static bool IsEvaluation
        {
            get
            {
                // The flag starts false and is passed by reference, so false comes back if the
                // native call leaves it untouched.
                bool isEvaluation = false;
                GetIsEvaluation(ref isEvaluation);
                CheckForDLLError();
                return isEvaluation;
            }
        }

        [DllImport("iOPC2.Dll", CharSet=CharSet.Unicode, EntryPoint="GroupAdd")]
        private static extern void NativeGroupAdd(out int value, [MarshalAs(UnmanagedType.BStr)] string name, [MarshalAs(UnmanagedType.BStr)] string computerName, [MarshalAs(UnmanagedType.BStr)] string serverName, int updateRate, [MarshalAs(UnmanagedType.Interface)] IOPCGroupUpdate groupInterface);
        /// <summary>
        /// Registers a group with the native library and returns its handle. The interface is
        /// marshalled as a COM interface pointer, so native code can call methods on the managed
        /// object. OPCGroup passes itself here, treats a returned -1 as failure and treats a handle
        /// of 0 as not connected.
        /// </summary>
        public static int GroupAdd(string name, string computerName, string serverName, int updateRate, IOPCGroupUpdate groupInterface)
        {
            int handle;
            NativeGroupAdd(out handle, name, computerName, serverName, updateRate, groupInterface);
            CheckForDLLError();
            return handle;
        }

        [DllImport("iOPC2.Dll", CharSet=CharSet.Unicode, EntryPoint="GroupDelete")]
        private static extern void NativeGroupDelete(int groupHandle);
        /// <summary>
        /// OPCGroup deactivates its connected items before calling this, and afterwards resets its
        /// own handle to 0.
        /// </summary>
        public static void GroupDelete(int groupHandle)
        {
            NativeGroupDelete(groupHandle);
            CheckForDLLError();
        }

        [DllImport("iOPC2.Dll", CharSet=CharSet.Unicode, EntryPoint="GroupResume")]
        private static extern void NativeGroupResume(int groupHandle);
        public static void GroupResume(int groupHandle)
        {
            NativeGroupResume(groupHandle);
            CheckForDLLError();
        }

        [DllImport("iOPC2.Dll", CharSet=CharSet.Unicode, EntryPoint="GroupSuspend")]
        private static extern void NativeGroupSuspend(int groupHandle);
        public static void GroupSuspend(int groupHandle)
        {
            NativeGroupSuspend(groupHandle);
            CheckForDLLError();
        }

        [DllImport("iOPC2.Dll", CharSet=CharSet.Unicode, EntryPoint="GroupGetSuspended")]
        private static extern void NativeGroupGetSuspended(int groupHandle, out bool value);
        public static bool GroupGetSuspended(int groupHandle)
        {
            bool suspended;
            NativeGroupGetSuspended(groupHandle, out suspended);
            CheckForDLLError();
            return suspended;
        }

        [DllImport("iOPC2.Dll", CharSet=CharSet.Unicode, EntryPoint="GroupGetHandleByName")]
        private static extern void NativeGroupGetHandleByName([MarshalAs(UnmanagedType.BStr)] string name, out int value);
        public static int GroupGetHandleByName(string name)
        {
            int handle;
            NativeGroupGetHandleByName(name, out handle);
            CheckForDLLError();
            return handle;
        }

        [DllImport("iOPC2.Dll", CharSet=CharSet.Unicode)]
        private static extern void GroupGetCount(out int value);
        /// <summary>
        /// Groups can be enumerated by reading GroupCount and then passing each index to
        /// GroupGetHandle.
        /// </summary>
        public static int GroupCount
        {
            get
            {
                int count;
                GroupGetCount(out count);
                CheckForDLLError();
                return count;
            }
        }

        [DllImport("iOPC2.Dll", CharSet=CharSet.Unicode, EntryPoint="GroupGetHandle")]
        private static extern void NativeGroupGetHandle(int index, out int value);
        /// <summary>
        /// Returns the handle of the group at the given index.
        /// </summary>
        public static int GroupGetHandle(int index)
        {
            int handle;
            NativeGroupGetHandle(index, out handle);
            CheckForDLLError();
            return handle;
        }

        [DllImport("iOPC2.Dll", CharSet=CharSet.Unicode, EntryPoint="GroupGetName")]
        private static extern void NativeGroupGetName(int groupHandle, out string value);
        public static string GroupGetName(int groupHandle)
        {
            string name;
            NativeGroupGetName(groupHandle, out name);
            CheckForDLLError();
            return name;
        }

        [DllImport("iOPC2.Dll", CharSet=CharSet.Unicode, EntryPoint="GroupGetComputerName")]
        private static extern void NativeGroupGetComputerName(int groupHandle, out string value);
        public static string GroupGetComputerName(int groupHandle)
        {
            string computerName;
            NativeGroupGetComputerName(groupHandle, out computerName);
            CheckForDLLError();
            return computerName;
        }

        [DllImport("iOPC2.Dll", CharSet=CharSet.Unicode, EntryPoint="GroupGetOPCServerName")]
        private static extern void NativeGroupGetOPCServerName(int groupHandle, out string value);
        public static string GroupGetOPCServerName(int groupHandle)
        {
            string opcServerName;
            NativeGroupGetOPCServerName(groupHandle, out opcServerName);
            CheckForDLLError();
            return opcServerName;
        }

        [DllImport("iOPC2.Dll", CharSet=CharSet.Unicode, EntryPoint="GroupGetUpdateRate")]
        private static extern void NativeGroupGetUpdateRate(int groupHandle, out int value);
        public static int GroupGetUpdateRate(int groupHandle)
        {
            int updateRate;
            NativeGroupGetUpdateRate(groupHandle, out updateRate);
            CheckForDLLError();
            return updateRate;
        }

        [DllImport("iOPC2.Dll", CharSet=CharSet.Unicode, EntryPoint="GroupSetUpdateRate")]
        private static extern void NativeGroupSetUpdateRate(int groupHandle, int value);
        /// <summary>
        /// Only sends the rate to the native group. OPCGroup.UpdateRate calls this after storing
        /// the new value, and only while connected.
        /// </summary>
        public static void GroupSetUpdateRate(int groupHandle, int value)
        {
            NativeGroupSetUpdateRate(groupHandle, value);
            CheckForDLLError();
        }

        [DllImport("iOPC2.Dll", CharSet=CharSet.Unicode, EntryPoint="SignalAdd")]
        private static extern void NativeSignalAdd(out int value, [MarshalAs(UnmanagedType.BStr)] string computerName, [MarshalAs(UnmanagedType.BStr)] string opcServerName, [MarshalAs(UnmanagedType.BStr)] string itemName, [MarshalAs(UnmanagedType.BStr)] string groupName, int updateRate, bool suspend, VarEnum dataType, [MarshalAs(UnmanagedType.Interface)] IOPCItemUpdate signalInterface);
        /// <summary>
        /// Adds a signal for one item and returns its handle. The item is described by computer,
        /// server, item and group name, plus an update rate and an initial suspend flag. The
        /// dataType argument is passed as the VarEnum value asked for. The interface is marshalled
        /// as a COM pointer so native code can call back into the managed object.
        /// </summary>
        public static int SignalAdd(string computerName, string opcServerName, string itemName, string groupName, int updateRate, bool suspend, VarEnum dataType, IOPCItemUpdate signalInterface)
        {
            int handle;
            NativeSignalAdd(out handle, computerName, opcServerName, itemName, groupName, updateRate, suspend, dataType, signalInterface);
            CheckForDLLError();
            return handle;
        }

        [DllImport("iOPC2.Dll", CharSet=CharSet.Unicode, EntryPoint="SignalRemove")]
        private static extern void NativeSignalRemove(int signalHandle);
        public static void SignalRemove(int signalHandle)
        {
            NativeSignalRemove(signalHandle);
            CheckForDLLError();
        }

        [DllImport("iOPC2.Dll", CharSet=CharSet.Unicode, EntryPoint="SignalSuspend")]
        private static extern void NativeSignalSuspend(int signalHandle);
        public static void SignalSuspend(int signalHandle)
        {
            NativeSignalSuspend(signalHandle);
            CheckForDLLError();
        }

        [DllImport("iOPC2.Dll", CharSet=CharSet.Unicode, EntryPoint="SignalGetUpdateSuspended")]
        private static extern void NativeSignalGetUpdateSuspended(int signalHandle, out bool value);
        public static bool SignalGetUpdateSuspended(int signalHandle)
        {
            bool suspended;
            NativeSignalGetUpdateSuspended(signalHandle, out suspended);
            CheckForDLLError();
            return suspended;
        }

        [DllImport("iOPC2.Dll", CharSet=CharSet.Unicode, EntryPoint="SignalResume")]
        private static extern void NativeSignalResume(int signalHandle);
        public static void SignalResume(int signalHandle)
        {
            NativeSignalResume(signalHandle);
            CheckForDLLError();
        }

        [DllImport("iOPC2.Dll", CharSet=CharSet.Unicode, EntryPoint="SignalGetActive")]
        private static extern void NativeSignalGetActive(int signalHandle, out bool value);
        public static bool SignalGetActive(int signalHandle)
        {
            bool active;
            NativeSignalGetActive(signalHandle, out active);
            CheckForDLLError();
            return active;
        }

        [DllImport("iOPC2.Dll", CharSet=CharSet.Unicode, EntryPoint="SignalGetGroupHandle")]
        private static extern void NativeSignalGetGroupHandle(int signalHandle, out int value);
        public static int SignalGetGroupHandle(int signalHandle)
        {
            int groupHandle;
            NativeSignalGetGroupHandle(signalHandle, out groupHandle);
            CheckForDLLError();
            return groupHandle;
        }

        [DllImport("iOPC2.Dll", CharSet=CharSet.Unicode, EntryPoint="SignalSendData")]
        private static extern void NativeSignalSendData(int signalHandle, [MarshalAs(UnmanagedType.Struct)] ref object data);
        /// <summary>
        /// The object goes out by reference to the wrapper's own parameter, not to the caller's
        /// variable. If the native side replaces it, the caller never sees the change.
        /// </summary>
        public static void SignalSendData(int signalHandle, object data)
        {
            NativeSignalSendData(signalHandle, ref data);
            CheckForDLLError();
        }

        [DllImport("iOPC2.Dll", CharSet=CharSet.Unicode, EntryPoint="SignalGetDataNow")]
        private static extern void NativeSignalGetDataNow(int signalHandle);
        /// <summary>
        /// Returns nothing. Values are only read through SignalGetData, SignalGetTimeStamp and
        /// SignalGetQuality.
        /// </summary>
        public static void SignalGetDataNow(int signalHandle)
        {
            NativeSignalGetDataNow(signalHandle);
            CheckForDLLError();
        }

        [DllImport("iOPC2.Dll", CharSet=CharSet.Unicode, EntryPoint="SignalGetData")]
        private static extern void NativeSignalGetData(int signalHandle, [MarshalAs(UnmanagedType.Struct)] out object data);
        /// <summary>
        /// The value comes back as a boxed object whose runtime type depends on what the native
        /// side marshals, so callers must cast or convert it.
        /// </summary>
        public static object SignalGetData(int signalHandle)
        {
            object data;
            NativeSignalGetData(signalHandle, out data);
            CheckForDLLError();
            return data;
        }

        [DllImport("iOPC2.Dll", CharSet=CharSet.Unicode, EntryPoint="SignalGetTimeStamp")]
        private static extern void NativeSignalGetTimeStamp(int signalHandle, out double value);
        /// <summary>
        /// The native side returns an OLE Automation date: a double whose whole part counts days
        /// and whose fraction is the time of day, so adding 0.25 moves the result six hours later.
        /// FromOADate runs before the error check, so an out-of-range value throws
        /// ArgumentException before any native error text is raised.
        /// </summary>
        public static DateTime SignalGetTimeStamp(int signalHandle)
        {
            double oaDate;
            NativeSignalGetTimeStamp(signalHandle, out oaDate);
            DateTime timeStamp = DateTime.FromOADate(oaDate);
            CheckForDLLError();
            return timeStamp;
        }

        [DllImport("iOPC2.Dll", CharSet=CharSet.Unicode, EntryPoint="SignalGetQuality")]
        private static extern void NativeSignalGetQuality(int signalHandle, out ushort value);
        /// <summary>
        /// The quality is returned as the raw 16-bit value, without decoding.
        /// </summary>
        public static ushort SignalGetQuality(int signalHandle)
        {
            ushort quality;
            NativeSignalGetQuality(signalHandle, out quality);
            CheckForDLLError();
            return quality;
        }

        [DllImport("iOPC2.Dll", CharSet=CharSet.Unicode, EntryPoint="EditorSessionStart")]
        private static extern int NativeEditorSessionStart();
        /// <summary>
        /// Returns the session handle that the other Editor methods take as their first argument.
        /// The session is released through EditorSessionStop.
        /// </summary>
        public static int EditorSessionStart()
        {
            int sessionHandle = NativeEditorSessionStart();
            CheckForDLLError();
            return sessionHandle;
        }

        public static int SessionHandle = -1;
        /// <summary>
        /// How many loaded editor panels use SessionHandle; the last one to go stops the session.
        /// </summary>
        public static int SessionUsers;
        [DllImport("iOPC2.Dll", CharSet=CharSet.Unicode, EntryPoint="EditorSessionStop")]
        private static extern void NativeEditorSessionStop(int sessionHandle);
        public static void EditorSessionStop(int sessionHandle)
        {
            NativeEditorSessionStop(sessionHandle);
            CheckForDLLError();
        }

        [DllImport("iOPC2.Dll", CharSet=CharSet.Unicode, EntryPoint="EditorGetComputerName")]
        private static extern void NativeEditorGetComputerName(int sessionHandle, IntPtr ParentHandle, ref string value);
        /// <summary>
        /// The starting name is passed by reference, and whatever the native call leaves in it is
        /// returned, so an untouched value comes back as given. parentHandle is passed through as a
        /// raw pointer. No error check follows, so native error text is not raised as an exception
        /// here.
        /// </summary>
        public static string EditorGetComputerName(int sessionHandle, IntPtr parentHandle, string computerName)
        {
            NativeEditorGetComputerName(sessionHandle, parentHandle, ref computerName);
            return computerName;
        }

        [DllImport("iOPC2.Dll", CharSet=CharSet.Unicode, EntryPoint="EditorGetOPCServerName")]
        private static extern void NativeEditorGetOPCServerName(int sessionHandle, IntPtr ParentHandle, [MarshalAs(UnmanagedType.BStr)] string computerName, ref string value);
        /// <summary>
        /// Same pattern for a server name on the given computer: the current name goes in by
        /// reference and the possibly changed name is returned, with no error check.
        /// </summary>
        public static string EditorGetOPCServerName(int sessionHandle, IntPtr parentHandle, string computerName, string opcServerName)
        {
            NativeEditorGetOPCServerName(sessionHandle, parentHandle, computerName, ref opcServerName);
            return opcServerName;
        }

        [DllImport("iOPC2.Dll", CharSet=CharSet.Unicode, EntryPoint="EditorGetOPCItemName")]
        private static extern void EditorGetOPCItemName(int sessionHandle, IntPtr ParentHandle, [MarshalAs(UnmanagedType.BStr)] string computerName, [MarshalAs(UnmanagedType.BStr)] string opcServerName, ref string value);
        /// <summary>
        /// Same pattern for an item name on the given computer and server. Here the private import
        /// keeps the native name, but the flow is the same.
        /// </summary>
        public static string EditorGetItemName(int sessionHandle, IntPtr parentHandle, string computerName, string opcServerName, string itemName)
        {
            EditorGetOPCItemName(sessionHandle, parentHandle, computerName, opcServerName, ref itemName);
            return itemName;
        }

        [DllImport("iOPC2.Dll", CharSet=CharSet.Unicode, EntryPoint="EditorComputerBranchOpen")]
        private static extern void NativeEditorComputerBranchOpen(int sessionHandle, iNetData netData);
        /// <summary>
        /// The computer branch of a session is worked through with the same session handle. Open it
        /// with an iNetData, read EditorComputerBranchGetItemCount, fetch entries by index with
        /// EditorComputerBranchGetItemData, then close it.
        /// </summary>
        public static void EditorComputerBranchOpen(int sessionHandle, iNetData data)
        {
            NativeEditorComputerBranchOpen(sessionHandle, data);
            CheckForDLLError();
        }

        [DllImport("iOPC2.Dll", CharSet=CharSet.Unicode, EntryPoint="EditorComputerBranchClose")]
        private static extern void NativeEditorComputerBranchClose(int sessionHandle);
        public static void EditorComputerBranchClose(int sessionHandle)
        {
            NativeEditorComputerBranchClose(sessionHandle);
            CheckForDLLError();
        }

        [DllImport("iOPC2.Dll", CharSet=CharSet.Unicode, EntryPoint="EditorComputerBranchGetItemCount")]
        private static extern int NativeEditorComputerBranchGetItemCount(int sessionHandle);
        public static int EditorComputerBranchGetItemCount(int sessionHandle)
        {
            int count = NativeEditorComputerBranchGetItemCount(sessionHandle);
            CheckForDLLError();
            return count;
        }

        [DllImport("iOPC2.Dll", CharSet=CharSet.Unicode, EntryPoint="EditorComputerBranchGetItemData")]
        private static extern iNetData NativeEditorComputerBranchGetItemData(int sessionHandle, int index);
        /// <summary>
        /// The index is passed through unchecked. EditorComputerBranchGetItemCount tells how many
        /// entries the open branch has.
        /// </summary>
        public static iNetData EditorComputerBranchGetItemData(int sessionHandle, int index)
        {
            iNetData data = NativeEditorComputerBranchGetItemData(sessionHandle, index);
            CheckForDLLError();
            return data;
        }
    }
}
