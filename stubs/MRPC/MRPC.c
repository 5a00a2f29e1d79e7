/*
 * Stand-in for MRPC.dll, the engine's RPC client library that ZalvodorCore's
 * NativeMethods P/Invokes. The real library talks to the engine service, which cannot
 * be had here. This one exports the same entry points with the same signatures
 * (CharSet.Unicode strings arrive as UTF-16, bool as a 4-byte BOOL) and does no work:
 * each call appends one line to the file named by the environment variable MRPC_LOG
 * (when set): the entry point's name and its arguments, tab-separated, strings as UTF-8.
 * Every call returns 0 (or, when the environment variable MRPC_RESULT is set, its number,
 * so tests can play an engine error such as 203), except the licensing calls (DKRpcSendCdKey,
 * DKRpcSendActivationCode, DKRpcAddLicense), which always refuse with MRPC_REFUSED.
 * The engine's answers reach the UI through RpcCommMgr.CallBack, which tests call.
 *
 * Built by ZalvodorCore/ZalvodorCore.csproj: gcc -shared -fPIC -o MRPC.dll MRPC.c
 */
#include <fcntl.h>
#include <stdarg.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

#define MRPC_REFUSED 1u

typedef uint16_t wchar16;

typedef struct { char *p; size_t len, cap; } buf_t;

static void put(buf_t *b, const char *s, size_t n)
{
	if (b->len + n + 1 > b->cap) {
		b->cap = (b->len + n + 1) * 2;
		b->p = realloc(b->p, b->cap);
	}
	memcpy(b->p + b->len, s, n);
	b->len += n;
}

/* UTF-16 (with surrogate pairs) to UTF-8 */
static void put_wstr(buf_t *b, const wchar16 *w)
{
	char u[4];
	if (w == NULL) { put(b, "(null)", 6); return; }
	for (; *w; w++) {
		uint32_t c = *w;
		if (c >= 0xD800 && c < 0xDC00 && w[1] >= 0xDC00 && w[1] < 0xE000)
			c = 0x10000 + ((c - 0xD800) << 10) + (*++w - 0xDC00);
		if (c < 0x80) { u[0] = (char)c; put(b, u, 1); }
		else if (c < 0x800) { u[0] = 0xC0 | c >> 6; u[1] = 0x80 | (c & 0x3F); put(b, u, 2); }
		else if (c < 0x10000) { u[0] = 0xE0 | c >> 12; u[1] = 0x80 | (c >> 6 & 0x3F); u[2] = 0x80 | (c & 0x3F); put(b, u, 3); }
		else { u[0] = 0xF0 | c >> 18; u[1] = 0x80 | (c >> 12 & 0x3F); u[2] = 0x80 | (c >> 6 & 0x3F); u[3] = 0x80 | (c & 0x3F); put(b, u, 4); }
	}
}

/*
 * Appends "name\targ\targ...\n" to $MRPC_LOG in one write.
 * fmt holds one letter per argument: u = uint32, i = int32, b = BOOL, q = uint64, s = UTF-16 string.
 */
static void log_call(const char *name, const char *fmt, ...)
{
	const char *path = getenv("MRPC_LOG");
	buf_t b = { NULL, 0, 0 };
	char num[32];
	va_list ap;
	int fd;

	if (path == NULL || *path == '\0')
		return;
	put(&b, name, strlen(name));
	va_start(ap, fmt);
	for (; *fmt; fmt++) {
		put(&b, "\t", 1);
		switch (*fmt) {
		case 'u': snprintf(num, sizeof num, "%u", va_arg(ap, uint32_t)); break;
		case 'i': snprintf(num, sizeof num, "%d", va_arg(ap, int32_t)); break;
		case 'b': snprintf(num, sizeof num, "%s", va_arg(ap, int32_t) ? "true" : "false"); break;
		case 'q': snprintf(num, sizeof num, "%llu", (unsigned long long)va_arg(ap, uint64_t)); break;
		case 's': put_wstr(&b, va_arg(ap, const wchar16 *)); continue;
		}
		put(&b, num, strlen(num));
	}
	va_end(ap);
	put(&b, "\n", 1);
	fd = open(path, O_WRONLY | O_CREAT | O_APPEND, 0644);
	if (fd >= 0) {
		if (write(fd, b.p, b.len) < 0) { /* nothing to do: logging only */ }
		close(fd);
	}
	free(b.p);
}

/* 0, or the engine status named by MRPC_RESULT */
static uint32_t result(void)
{
	const char *r = getenv("MRPC_RESULT");
	return r != NULL ? (uint32_t)strtoul(r, NULL, 10) : 0;
}

int32_t DKRpcInit(const wchar16 *computerName, int32_t nIsRemote)
{ log_call("DKRpcInit", "sb", computerName, nIsRemote); return (int32_t)result(); }

uint32_t DKRpcRequestDriveData(void)
{ log_call("DKRpcRequestDriveData", ""); return result(); }

uint32_t DKRpcStartAnalysis(const wchar16 *strVolGUID)
{ log_call("DKRpcStartAnalysis", "s", strVolGUID); return result(); }

uint32_t DKRpcSendServiceCommand(uint32_t MessageID)
{ log_call("DKRpcSendServiceCommand", "u", MessageID); return result(); }

uint32_t DKRpcRequestFragsEliminated(const wchar16 *strVolGUID)
{ log_call("DKRpcRequestFragsEliminated", "s", strVolGUID); return result(); }

uint32_t DKRpcRequestRWSystemSummary(uint32_t rangeDays, uint32_t startFromYesterday)
{ log_call("DKRpcRequestRWSystemSummary", "uu", rangeDays, startFromYesterday); return result(); }

uint32_t DKRpcRequestRWVolumeSummary(const wchar16 *strVolGUIDs, uint32_t rangeDays)
{ log_call("DKRpcRequestRWVolumeSummary", "su", strVolGUIDs, rangeDays); return result(); }

uint32_t DKRpcRequestRecentlyFraggedFileList(const wchar16 *strVolGUIDs)
{ log_call("DKRpcRequestRecentlyFraggedFileList", "s", strVolGUIDs); return result(); }

uint32_t DkRpcSaveSchedule(const wchar16 *szConfigXml)
{ log_call("DkRpcSaveSchedule", "s", szConfigXml); return result(); }

uint32_t DKRpcSendVolumeCommand(uint32_t MessageID, const wchar16 *strVolGUID)
{ log_call("DKRpcSendVolumeCommand", "us", MessageID, strVolGUID); return result(); }

uint32_t DKRpcRequestRegistryData(uint32_t type, const wchar16 *regPath, const wchar16 *regKey)
{ log_call("DKRpcRequestRegistryData", "uss", type, regPath, regKey); return result(); }

uint32_t DKRpcSaveRegistryData(uint32_t type, const wchar16 *regPath, const wchar16 *regKey, uint32_t dWordValue, const wchar16 *strvalue)
{ log_call("DKRpcSaveRegistryData", "ussus", type, regPath, regKey, dWordValue, strvalue); return result(); }

uint32_t DKRpcSendMultiVolumeCommand(uint32_t MessageID, const wchar16 *strVolGUID)
{ log_call("DKRpcSendMultiVolumeCommand", "us", MessageID, strVolGUID); return result(); }

uint32_t DKRpcSaveGeneralConfig(int32_t AutoCheckWeekly, int32_t EnablePromotion, uint32_t PromotionType,
	int32_t LogSvcStartStop, int32_t LogDfrgStartStop, int32_t LogVolInfo, int32_t LogFileInfo,
	int32_t LogDirectoryInfo, int32_t LogPageFileInfo, int32_t LogMFTInfo, int32_t LogOpsManagerInfo,
	int32_t EnablePowerManagement, uint32_t VssOptionManual, uint32_t VssOptionAuto, int32_t ShowVSSOptionDialog,
	int32_t CollectPerfDataNow, int32_t EnableDailyDataCollection, uint32_t DataCollectSizeMB,
	uint32_t AutoDefragOption, uint32_t Auto2DefragOption, uint32_t ManualDefragOption,
	uint32_t TVEAutoDefragOption, uint32_t TVEAuto2DefragOption, uint32_t TVEManualDefragOption,
	uint32_t TveDefragOption, int32_t NewVolEnableAutoDefrag, int32_t NewVolEnableIntelliwrite,
	int32_t EnableDirConsolidation, int32_t AdminPermissionEnable)
{
	log_call("DKRpcSaveGeneralConfig", "bbubbbbbbbbbuubbbuuuuuuuubbbb",
		AutoCheckWeekly, EnablePromotion, PromotionType, LogSvcStartStop, LogDfrgStartStop, LogVolInfo,
		LogFileInfo, LogDirectoryInfo, LogPageFileInfo, LogMFTInfo, LogOpsManagerInfo, EnablePowerManagement,
		VssOptionManual, VssOptionAuto, ShowVSSOptionDialog, CollectPerfDataNow, EnableDailyDataCollection,
		DataCollectSizeMB, AutoDefragOption, Auto2DefragOption, ManualDefragOption, TVEAutoDefragOption,
		TVEAuto2DefragOption, TVEManualDefragOption, TveDefragOption, NewVolEnableAutoDefrag,
		NewVolEnableIntelliwrite, EnableDirConsolidation, AdminPermissionEnable);
	return result();
}

uint32_t DKRpcRequestJobLogData(const wchar16 *strVolGUIDs, uint32_t NumberOfDays, uint32_t StartYear, uint32_t StartMonth, uint32_t StartDay)
{ log_call("DKRpcRequestJobLogData", "suuuu", strVolGUIDs, NumberOfDays, StartYear, StartMonth, StartDay); return result(); }

uint32_t DKRpcRequestGraphData(const wchar16 *strVolGUID, uint32_t ViewBy, uint32_t GraphRange)
{ log_call("DKRpcRequestGraphData", "suu", strVolGUID, ViewBy, GraphRange); return result(); }

uint32_t DKRpcSaveProxyData(const wchar16 *strAddress, const wchar16 *strPort, const wchar16 *strUserName,
	const wchar16 *strPassword, int32_t bRequireAuthentication, int32_t bUseProxy, int32_t bByPassLocal)
{ log_call("DKRpcSaveProxyData", "ssssbbb", strAddress, strPort, strUserName, strPassword, bRequireAuthentication, bUseProxy, bByPassLocal); return result(); }

uint32_t DKRpcRequestDirContent(const wchar16 *strVolGUID)
{ log_call("DKRpcRequestDirContent", "s", strVolGUID); return result(); }

uint32_t DKRpcSaveExcludedItems(const wchar16 *listTxt)
{ log_call("DKRpcSaveExcludedItems", "s", listTxt); return result(); }

/* Licensing: the stand-in engine refuses every activation code, key and licence. */
uint32_t DKRpcSendActivationCode(const wchar16 *code)
{ log_call("DKRpcSendActivationCode", "s", code); return MRPC_REFUSED; }

uint32_t DKRpcSendCdKey(const wchar16 *code)
{ log_call("DKRpcSendCdKey", "s", code); return MRPC_REFUSED; }

uint32_t DKRpcSendActivationUserResponse(int32_t DoActivateNow, int32_t HoursTillNextReminder)
{ log_call("DKRpcSendActivationUserResponse", "bi", DoActivateNow, HoursTillNextReminder); return result(); }

uint32_t DKRpcRequestIFAASTFile(const wchar16 *VolumeList)
{ log_call("DKRpcRequestIFAASTFile", "s", VolumeList); return result(); }

uint32_t DKRpcSaveIFAASTfile(const wchar16 *FileList)
{ log_call("DKRpcSaveIFAASTfile", "s", FileList); return result(); }

/* Plain stand-in transform, not encryption: the output is the plain text reversed
   (same length, so it fits any buffer the plain text fits). */
uint32_t DKRpcEncryptPwd(wchar16 *EncryptedString, const wchar16 *plainText)
{
	size_t n = 0, i;
	log_call("DKRpcEncryptPwd", "s", plainText);
	if (EncryptedString == NULL)
		return result();
	if (plainText != NULL)
		while (plainText[n])
			n++;
	for (i = 0; i < n; i++)
		EncryptedString[i] = plainText[n - 1 - i];
	for (i = 0; i + 1 < n; i++) /* keep each surrogate pair in its order */
		if (EncryptedString[i] >= 0xDC00 && EncryptedString[i] < 0xE000 && EncryptedString[i + 1] >= 0xD800 && EncryptedString[i + 1] < 0xDC00) {
			wchar16 low = EncryptedString[i];
			EncryptedString[i] = EncryptedString[i + 1];
			EncryptedString[++i] = low;
		}
	EncryptedString[n] = 0;
	return result();
}

uint32_t DKRpcRequestHandleFragAverageTime(uint32_t rangeDays)
{ log_call("DKRpcRequestHandleFragAverageTime", "u", rangeDays); return result(); }

uint32_t DKRpcSetDispDimensions(const wchar16 *strVolGUID, uint32_t AnalyzeClusterFactor, uint32_t DefragClusterFactor)
{ log_call("DKRpcSetDispDimensions", "suu", strVolGUID, AnalyzeClusterFactor, DefragClusterFactor); return result(); }

uint32_t DKRpcUpdateVolumeState(const wchar16 *strVolGUID, int32_t SSDState)
{ log_call("DKRpcUpdateVolumeState", "sb", strVolGUID, SSDState); return result(); }

uint32_t DKRpcRequestDashboardData(int32_t dayType, uint64_t startGMTTime, uint64_t endGMTTime, int32_t hourType,
	int32_t startHour, int32_t endHour, int32_t peakType)
{ log_call("DKRpcRequestDashboardData", "iqqiiii", dayType, startGMTTime, endGMTTime, hourType, startHour, endHour, peakType); return result(); }

uint32_t DKRpcAddLicense(const wchar16 *strLicenseFileName)
{ log_call("DKRpcAddLicense", "s", strLicenseFileName); return MRPC_REFUSED; }
