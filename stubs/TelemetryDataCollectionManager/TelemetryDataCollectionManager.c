/*
 * Stand-in for TelemetryDataCollectionManager.dll, the DK_Net messaging library that
 * VALVANIATMTest's DK_NetAPI P/Invokes (the TL_Net* entry points). The real library
 * carries requests to the local service, which cannot be had here. This one keeps the
 * library's states (started, node created, net joined): JoinNet fills the return buffers,
 * SendRequest before a successful JoinNet fails, and after it each request gets a rising id
 * and is appended to the file named by the environment variable DKNET_LOG (when set):
 * a line "request ID<TAB>destination<TAB>action<TAB>content type<TAB>length", then the
 * UTF-16 content as UTF-8 text and a newline. CharSet.Unicode strings arrive as UTF-16.
 *
 * Built by VALVANIATMTest/VALVANIATMTest.csproj:
 *   gcc -shared -fPIC -o TelemetryDataCollectionManager.dll TelemetryDataCollectionManager.c
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>

typedef uint16_t wchar16;

#define DKNET_OK 0
#define DKNET_NOT_STARTED 1
#define DKNET_NO_NODE 2
#define DKNET_NOT_JOINED 3
#define DKNET_BUFFER_TOO_SMALL 4

static int started, joined;
static wchar16 node_type[256];
static uint64_t last_request;

static size_t wlen(const wchar16 *s)
{
	size_t n = 0;
	while (s && s[n])
		n++;
	return n;
}

/* Writes n UTF-16 units as UTF-8. */
static void put_utf16(FILE *f, const wchar16 *s, size_t n)
{
	for (size_t i = 0; i < n; i++) {
		uint32_t c = s[i];
		if (c >= 0xD800 && c < 0xDC00 && i + 1 < n && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000)
			c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
		if (c < 0x80) {
			fputc(c, f);
		} else if (c < 0x800) {
			fputc(0xC0 | c >> 6, f);
			fputc(0x80 | (c & 0x3F), f);
		} else if (c < 0x10000) {
			fputc(0xE0 | c >> 12, f);
			fputc(0x80 | (c >> 6 & 0x3F), f);
			fputc(0x80 | (c & 0x3F), f);
		} else {
			fputc(0xF0 | c >> 18, f);
			fputc(0x80 | (c >> 12 & 0x3F), f);
			fputc(0x80 | (c >> 6 & 0x3F), f);
			fputc(0x80 | (c & 0x3F), f);
		}
	}
}

/* Copies src into dst (size in UTF-16 units, terminator included). */
static int fill(wchar16 *dst, uint32_t size, const wchar16 *src)
{
	size_t n = wlen(src);
	if (!dst || n + 1 > size)
		return DKNET_BUFFER_TOO_SMALL;
	for (size_t i = 0; i <= n; i++)
		dst[i] = i < n ? src[i] : 0;
	return DKNET_OK;
}

int TL_NetCommStartup(void)
{
	started = 1;
	return DKNET_OK;
}

int TL_NetCommCleanup(void)
{
	if (!started)
		return DKNET_NOT_STARTED;
	started = joined = 0;
	node_type[0] = 0;
	return DKNET_OK;
}

int TL_NetCreateNode(const wchar16 *type)
{
	if (!started)
		return DKNET_NOT_STARTED;
	if (fill(node_type, 256, type) != DKNET_OK)
		return DKNET_BUFFER_TOO_SMALL;
	return DKNET_OK;
}

/* Joins the net named by the first argument; returns that net name and the node's type as the process name. */
int TL_NetJoinNet(const wchar16 *netLogin, const wchar16 *netPassword, const wchar16 *hostName,
		  const wchar16 *serviceName, wchar16 *netName, uint32_t netNameBufSize,
		  wchar16 *processName, uint32_t processNameBufSize)
{
	(void)netPassword;
	(void)hostName;
	(void)serviceName;
	if (!started)
		return DKNET_NOT_STARTED;
	if (!node_type[0])
		return DKNET_NO_NODE;
	if (fill(netName, netNameBufSize, netLogin) != DKNET_OK ||
	    fill(processName, processNameBufSize, node_type) != DKNET_OK)
		return DKNET_BUFFER_TOO_SMALL;
	joined = 1;
	return DKNET_OK;
}

int TL_NetLeaveNet(void)
{
	if (!joined)
		return DKNET_NOT_JOINED;
	joined = 0;
	return DKNET_OK;
}

int TL_NetDeleteNode(void)
{
	if (!node_type[0])
		return DKNET_NO_NODE;
	node_type[0] = 0;
	return DKNET_OK;
}

int TL_NetSendRequest(const wchar16 *destination, const wchar16 *request, const wchar16 *contentType,
		      uint32_t contentLength, const uint8_t *content, uint64_t *requestUID)
{
	if (!joined)
		return DKNET_NOT_JOINED;
	*requestUID = ++last_request;
	const char *path = getenv("DKNET_LOG");
	FILE *f = path ? fopen(path, "a") : NULL;
	if (!f)
		return DKNET_OK;
	fprintf(f, "request %llu\t", (unsigned long long)*requestUID);
	put_utf16(f, destination, wlen(destination));
	fputc('\t', f);
	put_utf16(f, request, wlen(request));
	fputc('\t', f);
	put_utf16(f, contentType, wlen(contentType));
	fprintf(f, "\t%u\n", contentLength);
	put_utf16(f, (const wchar16 *)content, contentLength / 2);
	fputc('\n', f);
	fclose(f);
	return DKNET_OK;
}
