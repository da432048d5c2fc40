/*
 * Stand-in for the Windows API (kernel32.dll, advapi32.dll, ole32.dll) under Mono on Linux.
 * Windows is the host and is not rebuilt: only the functions that the libraries call are here,
 * mapped by the Mono dllmap files in this folder. Sign-in is not rebuilt: LogonUser does not
 * check the password.
 */
#include <ctype.h>
#include <errno.h>
#include <pwd.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <time.h>

#define ERROR_INVALID_PARAMETER 87
#define ERROR_INSUFFICIENT_BUFFER 122
#define ERROR_LOGON_FAILURE 1326
#define TOKEN_ELEVATION_TYPE_CLASS 18
#define TOKEN_ELEVATION_TYPE_DEFAULT 1
#define CLSCTX_INPROC_SERVER 0x1
#define CLSCTX_LOCAL_SERVER 0x4
#define S_OK 0
#define E_NOINTERFACE ((int32_t)0x80004002)
#define E_OUTOFMEMORY ((int32_t)0x8007000E)
#define REGDB_E_CLASSNOTREG ((int32_t)0x80040154)
/* The class table: CLSIDs, each marked inproc or local, e.g. "{clsid}=inproc;{clsid}=local". */
#define CLASS_TABLE_VARIABLE "EVVAVEX_COM_CLASSES"

typedef struct { uint32_t data1; uint16_t data2; uint16_t data3; uint8_t data4[8]; } GUID;

static const GUID IID_IUnknown = { 0, 0, 0, { 0xC0, 0, 0, 0, 0, 0, 0, 0x46 } };

/* kernel32 */

int32_t QueryPerformanceFrequency(int64_t *frequency)
{
	*frequency = 1000000000;
	return 1;
}

int32_t QueryPerformanceCounter(int64_t *count)
{
	struct timespec now;
	clock_gettime(CLOCK_MONOTONIC, &now);
	*count = (int64_t)now.tv_sec * 1000000000 + now.tv_nsec;
	return 1;
}

int32_t CloseHandle(intptr_t handle)
{
	(void)handle;
	return 1;
}

/* advapi32: a token is the uid of a local account, as Mono's WindowsIdentity takes it. */

int32_t LogonUser(const char *user, const char *domain, intptr_t password, int32_t logonType, int32_t provider, intptr_t *token)
{
	(void)domain; (void)password; (void)logonType; (void)provider;
	struct passwd *account = user ? getpwnam(user) : NULL;
	if (account == NULL)
	{
		errno = ERROR_LOGON_FAILURE;
		return 0;
	}
	*token = (intptr_t)account->pw_uid;
	return 1;
}

int32_t GetTokenInformation(intptr_t token, int32_t infoClass, void *info, int32_t length, int32_t *returnLength)
{
	(void)token;
	if (infoClass != TOKEN_ELEVATION_TYPE_CLASS)
	{
		errno = ERROR_INVALID_PARAMETER;
		return 0;
	}
	*returnLength = sizeof(int32_t);
	if (info == NULL || length < (int32_t)sizeof(int32_t))
	{
		errno = ERROR_INSUFFICIENT_BUFFER;
		return 0;
	}
	*(int32_t *)info = TOKEN_ELEVATION_TYPE_DEFAULT;
	return 1;
}

/* ole32: a registered class gives a plain reference-counted IUnknown object. */

typedef struct Unknown Unknown;
typedef struct
{
	int32_t (*QueryInterface)(Unknown *self, const GUID *iid, void **object);
	uint32_t (*AddRef)(Unknown *self);
	uint32_t (*Release)(Unknown *self);
} UnknownVtbl;
struct Unknown { const UnknownVtbl *vtbl; uint32_t references; };

static uint32_t UnknownAddRef(Unknown *self)
{
	return __atomic_add_fetch(&self->references, 1, __ATOMIC_SEQ_CST);
}

static uint32_t UnknownRelease(Unknown *self)
{
	uint32_t left = __atomic_sub_fetch(&self->references, 1, __ATOMIC_SEQ_CST);
	if (left == 0)
	{
		free(self);
	}
	return left;
}

static int32_t UnknownQueryInterface(Unknown *self, const GUID *iid, void **object)
{
	if (memcmp(iid, &IID_IUnknown, sizeof(GUID)) != 0)
	{
		*object = NULL;
		return E_NOINTERFACE;
	}
	UnknownAddRef(self);
	*object = self;
	return S_OK;
}

static const UnknownVtbl unknownVtbl = { UnknownQueryInterface, UnknownAddRef, UnknownRelease };

/* The context that the class table allows for the CLSID, or 0 when it is not listed. */
static uint32_t RegisteredContext(const GUID *clsid)
{
	char wanted[37];
	snprintf(wanted, sizeof wanted, "%08x-%04x-%04x-%02x%02x-%02x%02x%02x%02x%02x%02x",
		clsid->data1, clsid->data2, clsid->data3, clsid->data4[0], clsid->data4[1], clsid->data4[2],
		clsid->data4[3], clsid->data4[4], clsid->data4[5], clsid->data4[6], clsid->data4[7]);

	const char *table = getenv(CLASS_TABLE_VARIABLE);
	for (const char *entry = table; entry != NULL && *entry != '\0'; )
	{
		const char *end = strchr(entry, ';');
		size_t length = end ? (size_t)(end - entry) : strlen(entry);
		while (length > 0 && (isspace((unsigned char)*entry) || *entry == '{'))
		{
			entry++;
			length--;
		}
		const char *kind = memchr(entry, '=', length);
		if (kind != NULL && kind - entry >= 36 && strncasecmp(entry, wanted, 36) == 0)
		{
			size_t kindLength = length - (size_t)(kind + 1 - entry);
			if (kindLength == 6 && strncasecmp(kind + 1, "inproc", 6) == 0)
			{
				return CLSCTX_INPROC_SERVER;
			}
			if (kindLength == 5 && strncasecmp(kind + 1, "local", 5) == 0)
			{
				return CLSCTX_LOCAL_SERVER;
			}
		}
		entry = end ? end + 1 : NULL;
	}
	return 0;
}

int32_t CoCreateInstance(const GUID *clsid, void *outer, uint32_t context, const GUID *iid, void **object)
{
	(void)outer;
	*object = NULL;
	if ((RegisteredContext(clsid) & context) == 0)
	{
		return REGDB_E_CLASSNOTREG;
	}
	Unknown *created = malloc(sizeof(Unknown));
	if (created == NULL)
	{
		return E_OUTOFMEMORY;
	}
	created->vtbl = &unknownVtbl;
	created->references = 1;
	int32_t result = UnknownQueryInterface(created, iid, object);
	UnknownRelease(created);
	return result;
}
