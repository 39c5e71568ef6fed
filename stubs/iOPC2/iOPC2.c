/*
 * Stand-in for the native OPC library iOPC2.Dll, which can't be had here. It exports each entry
 * point that Solvonex.OPC.OPCDLLInterop imports, with the signature its DllImport gives, and
 * keeps everything in memory: one OPC server on this machine (STANDIN_SERVER), its groups and
 * signals by handle (from 1), and the last value written to each server item. Writing a value
 * (SignalSendData) reaches every active, unsuspended signal on that item in an unsuspended group
 * through the group's and the signal's callback interfaces. The browse calls open no dialog and
 * answer as a user who picks the first entry. A call with an unknown computer, server or handle
 * sets the text that GetLastCallErrorString returns; the next call clears it.
 *
 * Strings arrive as BSTRs (UTF-16), strings returned through out/ref parameters are UTF-16 and
 * allocated with malloc, values travel as VARIANTs, and the callback interfaces arrive as COM
 * objects (IUnknown's three methods, then the interface's own).
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <stdio.h>
#include <time.h>
#include <unistd.h>
#include <sys/time.h>

#define EXPORT __attribute__((visibility("default")))
#define STANDIN_SERVER "StandIn.OPCServer.1"
#define MAX_HANDLES 4096

typedef uint16_t wchar16;
typedef int32_t HRESULT;

/* A COM object: a pointer to its table of methods. */
typedef struct ComObject ComObject;
typedef struct
{
	HRESULT (*QueryInterface)(ComObject *self, const void *iid, void **object);
	uint32_t (*AddRef)(ComObject *self);
	uint32_t (*Release)(ComObject *self);
	HRESULT (*Method1)(ComObject *self, int32_t handle); /* BeforeUpdate, or NewData */
	HRESULT (*Method2)(ComObject *self, int32_t handle); /* AfterUpdate */
} ComVtbl;
struct ComObject { ComVtbl *vtbl; };

enum { VT_EMPTY = 0, VT_BSTR = 8 };
typedef struct
{
	uint16_t vt, reserved1, reserved2, reserved3;
	union { int64_t llVal; double dblVal; wchar16 *bstrVal; } value;
	void *record;
} VARIANT;

typedef struct { wchar16 *Name; } iNetData;

typedef struct { int used; wchar16 *name, *computer, *server; int32_t rate; int suspended; ComObject *callback; } Group;
typedef struct { int used; int group, item; int suspended; ComObject *callback; } Signal;
typedef struct { wchar16 *name; int written; VARIANT value; double stamp; } Item;
typedef struct { int used; int branchOpen, branchCount; } Session;

static Group groups[MAX_HANDLES];
static Signal signals[MAX_HANDLES];
static Item items[MAX_HANDLES];
static Session sessions[MAX_HANDLES];
static int nextGroup = 1, nextSignal = 1, nextItem = 0, nextSession = 1;
static wchar16 lastError[512];
static wchar16 hostName[256];

/*------------------------------------------------------------------------ strings and errors */

static size_t Length16(const wchar16 *s)
{
	size_t n = 0;
	if (s) while (s[n]) n++;
	return n;
}

static wchar16 *Copy16(const wchar16 *s)
{
	size_t n = Length16(s);
	wchar16 *copy = malloc((n + 1) * sizeof(wchar16));
	if (n) memcpy(copy, s, n * sizeof(wchar16));
	copy[n] = 0;
	return copy;
}

static void FromAscii(wchar16 *to, size_t size, const char *from)
{
	size_t n = 0;
	for (; from[n] && n + 1 < size; n++) to[n] = (unsigned char)from[n];
	to[n] = 0;
}

static wchar16 Upper(wchar16 c)
{
	return (c >= 'a' && c <= 'z') ? (wchar16)(c - 32) : c;
}

/* Compares without regard to case (ASCII letters); a null string counts as empty. */
static int SameText(const wchar16 *a, const char *b)
{
	size_t n = 0;
	if (!a) return b[0] == 0;
	for (; a[n] && b[n]; n++) if (Upper(a[n]) != Upper((unsigned char)b[n])) return 0;
	return a[n] == 0 && b[n] == 0;
}

static int Same16(const wchar16 *a, const wchar16 *b)
{
	size_t n = Length16(a);
	return n == Length16(b) && (n == 0 || memcmp(a, b, n * sizeof(wchar16)) == 0);
}

static void ClearError(void)
{
	lastError[0] = 0;
}

/* The error text is the message followed by the name it is about, if any. */
static void SetError(const char *message, const wchar16 *name)
{
	size_t n, m = Length16(name);
	FromAscii(lastError, 512, message);
	n = Length16(lastError);
	if (n + m >= 512) m = 511 - n;
	memcpy(lastError + n, name ? name : lastError + n, m * sizeof(wchar16));
	lastError[n + m] = 0;
}

static const wchar16 *HostName(void)
{
	if (!hostName[0])
	{
		char name[256] = "localhost";
		gethostname(name, sizeof(name) - 1);
		FromAscii(hostName, 256, name);
	}
	return hostName;
}

static int KnownComputer(const wchar16 *computer)
{
	if (Length16(computer) == 0 || SameText(computer, "Local")) return 1;
	if (Length16(computer) != Length16(HostName())) return 0;
	for (size_t n = 0; computer[n]; n++) if (Upper(computer[n]) != Upper(hostName[n])) return 0;
	return 1;
}

static int CheckServer(const wchar16 *computer, const wchar16 *server)
{
	if (!KnownComputer(computer)) { SetError("Unknown computer: ", computer); return 0; }
	if (!SameText(server, STANDIN_SERVER)) { SetError("Unknown OPC server: ", server); return 0; }
	return 1;
}

/* The OLE Automation date of now, in local time. */
static double Now(void)
{
	struct timeval tv;
	struct tm local;
	gettimeofday(&tv, NULL);
	localtime_r(&tv.tv_sec, &local);
	return (tv.tv_sec + local.tm_gmtoff + tv.tv_usec / 1e6) / 86400.0 + 25569.0;
}

/*------------------------------------------------------------------------ values */

static wchar16 *NewBstr(const wchar16 *s)
{
	size_t n = Length16(s);
	uint32_t *block = malloc(sizeof(uint32_t) + (n + 1) * sizeof(wchar16));
	wchar16 *bstr = (wchar16 *)(block + 1);
	block[0] = (uint32_t)(n * sizeof(wchar16));
	if (n) memcpy(bstr, s, n * sizeof(wchar16));
	bstr[n] = 0;
	return bstr;
}

static void CopyVariant(VARIANT *to, const VARIANT *from)
{
	*to = *from;
	if (from->vt == VT_BSTR) to->value.bstrVal = NewBstr(from->value.bstrVal);
}

static void ClearVariant(VARIANT *v)
{
	if (v->vt == VT_BSTR && v->value.bstrVal) free((uint32_t *)v->value.bstrVal - 1);
	memset(v, 0, sizeof(*v));
}

/*------------------------------------------------------------------------ handles */

static Group *GetGroup(int32_t handle)
{
	if (handle > 0 && handle < nextGroup && groups[handle].used) return &groups[handle];
	SetError("Unknown group handle", NULL);
	return NULL;
}

static Signal *GetSignal(int32_t handle)
{
	if (handle > 0 && handle < nextSignal && signals[handle].used) return &signals[handle];
	SetError("Unknown signal handle", NULL);
	return NULL;
}

static Session *GetSession(int32_t handle)
{
	if (handle > 0 && handle < nextSession && sessions[handle].used) return &sessions[handle];
	SetError("Unknown editor session handle", NULL);
	return NULL;
}

static int FindGroup(const wchar16 *name)
{
	for (int h = 1; h < nextGroup; h++) if (groups[h].used && Same16(groups[h].name, name)) return h;
	return 0;
}

static int FindItem(const wchar16 *name)
{
	for (int i = 0; i < nextItem; i++) if (Same16(items[i].name, name)) return i;
	return -1;
}

static void ReleaseSignal(int32_t handle)
{
	signals[handle].used = 0;
	if (signals[handle].callback) signals[handle].callback->vtbl->Release(signals[handle].callback);
	signals[handle].callback = NULL;
}

/* Answers s, or the given value where s is null; mono frees what the pointer holds afterwards. */
static void ReturnString(wchar16 **value, const wchar16 *s)
{
	*value = Copy16(s ? s : *value);
}

/* Whether signal s of group g is active and unsuspended on the item (and the one asked for). */
static int Receives(int s, int g, int item, int32_t only)
{
	return signals[s].used && signals[s].group == g && signals[s].item == item && !signals[s].suspended && (only <= 0 || s == only);
}

/*
 * Tells each unsuspended group that holds an active, unsuspended signal on the item: the group's
 * BeforeUpdate, each such signal's NewData, then the group's AfterUpdate. With only > 0, just that
 * signal is told. Callbacks may call back into the library, so every handle is checked again.
 */
static void Deliver(int item, int32_t only)
{
	for (int g = 1; g < nextGroup; g++)
	{
		int any = 0;
		for (int s = 1; s < nextSignal && !any; s++) any = Receives(s, g, item, only);
		if (!any || !groups[g].used || groups[g].suspended) continue;

		ComObject *group = groups[g].callback;
		group->vtbl->AddRef(group);
		group->vtbl->Method1(group, g);
		for (int s = 1; s < nextSignal; s++)
		{
			if (!Receives(s, g, item, only)) continue;
			ComObject *signal = signals[s].callback;
			signal->vtbl->AddRef(signal);
			signal->vtbl->Method1(signal, s);
			signal->vtbl->Release(signal);
		}
		group->vtbl->Method2(group, g);
		group->vtbl->Release(group);
	}
}

/*------------------------------------------------------------------------ library */

EXPORT void GetLastCallErrorString(wchar16 **value)
{
	*value = lastError[0] ? Copy16(lastError) : NULL;
}

EXPORT void GetIsEvaluation(int32_t *value)
{
	ClearError();
	*value = 1;
}

/*------------------------------------------------------------------------ groups */

EXPORT void GroupAdd(int32_t *value, const wchar16 *name, const wchar16 *computerName, const wchar16 *serverName, int32_t updateRate, ComObject *callback)
{
	ClearError();
	*value = -1;
	if (!CheckServer(computerName, serverName)) return;
	if (nextGroup >= MAX_HANDLES) { SetError("Too many groups", NULL); return; }

	Group *group = &groups[nextGroup];
	group->used = 1;
	group->name = Copy16(name);
	group->computer = Copy16(computerName);
	group->server = Copy16(serverName);
	group->rate = updateRate;
	group->suspended = 0;
	group->callback = callback;
	if (callback) callback->vtbl->AddRef(callback);
	*value = nextGroup++;
}

EXPORT void GroupDelete(int32_t groupHandle)
{
	ClearError();
	Group *group = GetGroup(groupHandle);
	if (!group) return;

	for (int s = 1; s < nextSignal; s++) if (signals[s].used && signals[s].group == groupHandle) ReleaseSignal(s);
	group->used = 0;
	free(group->name);
	free(group->computer);
	free(group->server);
	if (group->callback) group->callback->vtbl->Release(group->callback);
	group->callback = NULL;
}

EXPORT void GroupSuspend(int32_t groupHandle)
{
	ClearError();
	Group *group = GetGroup(groupHandle);
	if (group) group->suspended = 1;
}

EXPORT void GroupResume(int32_t groupHandle)
{
	ClearError();
	Group *group = GetGroup(groupHandle);
	if (group) group->suspended = 0;
}

EXPORT void GroupGetSuspended(int32_t groupHandle, int32_t *value)
{
	ClearError();
	Group *group = GetGroup(groupHandle);
	*value = group ? group->suspended : 0;
}

EXPORT void GroupGetHandleByName(const wchar16 *name, int32_t *value)
{
	ClearError();
	*value = FindGroup(name);
	if (!*value) SetError("Unknown group: ", name);
}

EXPORT void GroupGetCount(int32_t *value)
{
	ClearError();
	*value = 0;
	for (int h = 1; h < nextGroup; h++) if (groups[h].used) (*value)++;
}

EXPORT void GroupGetHandle(int32_t index, int32_t *value)
{
	ClearError();
	*value = 0;
	for (int h = 1; h < nextGroup; h++)
		if (groups[h].used && index-- == 0) { *value = h; return; }
	SetError("Group index out of range", NULL);
}

EXPORT void GroupGetName(int32_t groupHandle, wchar16 **value)
{
	ClearError();
	Group *group = GetGroup(groupHandle);
	*value = group ? Copy16(group->name) : NULL;
}

EXPORT void GroupGetComputerName(int32_t groupHandle, wchar16 **value)
{
	ClearError();
	Group *group = GetGroup(groupHandle);
	*value = group ? Copy16(group->computer) : NULL;
}

EXPORT void GroupGetOPCServerName(int32_t groupHandle, wchar16 **value)
{
	ClearError();
	Group *group = GetGroup(groupHandle);
	*value = group ? Copy16(group->server) : NULL;
}

EXPORT void GroupGetUpdateRate(int32_t groupHandle, int32_t *value)
{
	ClearError();
	Group *group = GetGroup(groupHandle);
	*value = group ? group->rate : 0;
}

EXPORT void GroupSetUpdateRate(int32_t groupHandle, int32_t value)
{
	ClearError();
	Group *group = GetGroup(groupHandle);
	if (group) group->rate = value;
}

/*------------------------------------------------------------------------ signals */

/* The signal belongs to the group named; empty computer and server names stand for the group's. */
EXPORT void SignalAdd(int32_t *value, const wchar16 *computerName, const wchar16 *opcServerName, const wchar16 *itemName, const wchar16 *groupName, int32_t updateRate, int32_t suspend, int32_t dataType, ComObject *callback)
{
	ClearError();
	*value = -1;
	int group = FindGroup(groupName);
	if (!group) { SetError("Unknown group: ", groupName); return; }
	if ((Length16(computerName) || Length16(opcServerName)) && !CheckServer(computerName, opcServerName)) return;
	if (!Length16(itemName)) { SetError("Empty item name", NULL); return; }
	if (nextSignal >= MAX_HANDLES) { SetError("Too many signals", NULL); return; }

	int item = FindItem(itemName);
	if (item < 0)
	{
		if (nextItem >= MAX_HANDLES) { SetError("Too many items", NULL); return; }
		item = nextItem++;
		items[item].name = Copy16(itemName);
	}

	Signal *signal = &signals[nextSignal];
	signal->used = 1;
	signal->group = group;
	signal->item = item;
	signal->suspended = suspend != 0;
	signal->callback = callback;
	if (callback) callback->vtbl->AddRef(callback);
	*value = nextSignal++;
	(void)updateRate;
	(void)dataType;
}

EXPORT void SignalRemove(int32_t signalHandle)
{
	ClearError();
	if (GetSignal(signalHandle)) ReleaseSignal(signalHandle);
}

EXPORT void SignalSuspend(int32_t signalHandle)
{
	ClearError();
	Signal *signal = GetSignal(signalHandle);
	if (signal) signal->suspended = 1;
}

EXPORT void SignalResume(int32_t signalHandle)
{
	ClearError();
	Signal *signal = GetSignal(signalHandle);
	if (signal) signal->suspended = 0;
}

EXPORT void SignalGetUpdateSuspended(int32_t signalHandle, int32_t *value)
{
	ClearError();
	Signal *signal = GetSignal(signalHandle);
	*value = signal ? signal->suspended : 0;
}

EXPORT void SignalGetActive(int32_t signalHandle, int32_t *value)
{
	ClearError();
	*value = GetSignal(signalHandle) != NULL;
}

EXPORT void SignalGetGroupHandle(int32_t signalHandle, int32_t *value)
{
	ClearError();
	Signal *signal = GetSignal(signalHandle);
	*value = signal ? signal->group : 0;
}

EXPORT void SignalSendData(int32_t signalHandle, VARIANT *data)
{
	ClearError();
	Signal *signal = GetSignal(signalHandle);
	if (!signal) return;

	Item *item = &items[signal->item];
	ClearVariant(&item->value);
	CopyVariant(&item->value, data);
	item->written = 1;
	item->stamp = Now();
	Deliver(signal->item, 0);
}

/* Sends the item's value to this one signal, when the item has one. */
EXPORT void SignalGetDataNow(int32_t signalHandle)
{
	ClearError();
	Signal *signal = GetSignal(signalHandle);
	if (signal && items[signal->item].written) Deliver(signal->item, signalHandle);
}

EXPORT void SignalGetData(int32_t signalHandle, VARIANT *data)
{
	ClearError();
	Signal *signal = GetSignal(signalHandle);
	memset(data, 0, sizeof(*data));
	if (signal) CopyVariant(data, &items[signal->item].value);
}

EXPORT void SignalGetTimeStamp(int32_t signalHandle, double *value)
{
	ClearError();
	Signal *signal = GetSignal(signalHandle);
	*value = signal ? items[signal->item].stamp : 0;
}

EXPORT void SignalGetQuality(int32_t signalHandle, uint16_t *value)
{
	ClearError();
	Signal *signal = GetSignal(signalHandle);
	*value = (signal && items[signal->item].written) ? 192 : 0;
}

/*------------------------------------------------------------------------ editor sessions */

EXPORT int32_t EditorSessionStart(void)
{
	ClearError();
	if (nextSession >= MAX_HANDLES) { SetError("Too many editor sessions", NULL); return -1; }
	sessions[nextSession].used = 1;
	return nextSession++;
}

EXPORT void EditorSessionStop(int32_t sessionHandle)
{
	ClearError();
	Session *session = GetSession(sessionHandle);
	if (session) session->used = 0;
}

EXPORT void EditorGetComputerName(int32_t sessionHandle, void *parentHandle, wchar16 **value)
{
	ClearError();
	ReturnString(value, GetSession(sessionHandle) ? HostName() : NULL);
	(void)parentHandle;
}

EXPORT void EditorGetOPCServerName(int32_t sessionHandle, void *parentHandle, const wchar16 *computerName, wchar16 **value)
{
	ClearError();
	wchar16 server[64];
	FromAscii(server, 64, STANDIN_SERVER);
	if (GetSession(sessionHandle) && !KnownComputer(computerName)) SetError("Unknown computer: ", computerName);
	ReturnString(value, lastError[0] ? NULL : server);
	(void)parentHandle;
}

/* The first item added on the server; the given name stays when there is none. */
EXPORT void EditorGetOPCItemName(int32_t sessionHandle, void *parentHandle, const wchar16 *computerName, const wchar16 *opcServerName, wchar16 **value)
{
	ClearError();
	int known = GetSession(sessionHandle) && CheckServer(computerName, opcServerName);
	ReturnString(value, (known && nextItem > 0) ? items[0].name : NULL);
	(void)parentHandle;
}

/* The root of the branch (a zero name) holds this machine; this machine holds no computers. */
EXPORT void EditorComputerBranchOpen(int32_t sessionHandle, iNetData netData)
{
	ClearError();
	Session *session = GetSession(sessionHandle);
	if (!session) return;
	if (netData.Name && !KnownComputer(netData.Name)) { SetError("Unknown computer: ", netData.Name); return; }
	session->branchOpen = 1;
	session->branchCount = netData.Name ? 0 : 1;
}

EXPORT void EditorComputerBranchClose(int32_t sessionHandle)
{
	ClearError();
	Session *session = GetSession(sessionHandle);
	if (session) session->branchOpen = 0;
}

EXPORT int32_t EditorComputerBranchGetItemCount(int32_t sessionHandle)
{
	ClearError();
	Session *session = GetSession(sessionHandle);
	if (session && !session->branchOpen) SetError("No computer branch is open", NULL);
	return (session && session->branchOpen) ? session->branchCount : 0;
}

EXPORT iNetData EditorComputerBranchGetItemData(int32_t sessionHandle, int32_t index)
{
	iNetData data = { NULL };
	ClearError();
	Session *session = GetSession(sessionHandle);
	if (!session) return data;
	if (!session->branchOpen || index < 0 || index >= session->branchCount) { SetError("Computer branch index out of range", NULL); return data; }
	data.Name = (wchar16 *)HostName();
	return data;
}
