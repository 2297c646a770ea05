/*
 * Stand-in for Windows' Advapi32.dll service control manager calls, as Com.ScmUtil.Scm
 * declares them: built as libAdvapi32.so beside the assembly, it keeps the services created in
 * this process in a table. No service is ever run. Strings arrive as UTF-16; a queried
 * configuration's display name is written after its struct, as Windows writes its strings.
 */
#include <stdint.h>
#include <string.h>

#define MAX_SERVICES 64
#define MAX_NAME 256
#define SERVICE_NO_CHANGE 0xFFFFFFFFu

typedef struct {
    int used;
    uint16_t name[MAX_NAME], displayName[MAX_NAME];
    uint32_t serviceType, startType, errorControl;
} service;

/* The leading fields of Query_Service_Config; its strings follow as pointers. */
typedef struct {
    uint32_t serviceType, startType, errorControl;
    void *binaryPathName, *loadOrderGroup;
    uint32_t tagId;
    void *dependencies, *serviceStartName, *displayName;
} query_service_config;

static service services[MAX_SERVICES];
static int manager;

static int same_name(const uint16_t *a, const uint16_t *b)
{
    while (*a && *a == *b) { a++; b++; }
    return *a == *b;
}

static size_t length(const uint16_t *s)
{
    size_t len = 0;
    while (s && s[len]) len++;
    return len;
}

static service *find(const uint16_t *name)
{
    for (int i = 0; i < MAX_SERVICES; i++)
        if (services[i].used && same_name(services[i].name, name))
            return &services[i];
    return 0;
}

uintptr_t OpenSCManager(const uint16_t *machineName, const uint16_t *databaseName, uint32_t desiredAccess)
{
    return (uintptr_t)&manager;
}

int32_t CloseServiceHandle(uintptr_t handle)
{
    return handle != 0;
}

uintptr_t CreateService(uintptr_t scm, const uint16_t *serviceName, const uint16_t *displayName,
    uint32_t desiredAccess, uint32_t serviceType, uint32_t startType, uint32_t errorControl,
    const uint16_t *binaryPathName, const uint16_t *loadOrderGroup, uintptr_t tagId,
    const uint16_t *dependencies, const uint16_t *serviceStartName, const uint16_t *password)
{
    size_t len = length(serviceName), displayLen = length(displayName);
    if (!scm || !serviceName || find(serviceName))
        return 0;
    if (len >= MAX_NAME || displayLen >= MAX_NAME)
        return 0;
    for (int i = 0; i < MAX_SERVICES; i++) {
        if (!services[i].used) {
            memcpy(services[i].name, serviceName, (len + 1) * sizeof(uint16_t));
            memset(services[i].displayName, 0, sizeof services[i].displayName);
            if (displayName)
                memcpy(services[i].displayName, displayName, displayLen * sizeof(uint16_t));
            services[i].serviceType = serviceType;
            services[i].startType = startType;
            services[i].errorControl = errorControl;
            services[i].used = 1;
            return (uintptr_t)&services[i];
        }
    }
    return 0;
}

uintptr_t OpenService(uintptr_t scm, const uint16_t *serviceName, uint32_t desiredAccess)
{
    return scm && serviceName ? (uintptr_t)find(serviceName) : 0;
}

int32_t DeleteService(uintptr_t handle)
{
    service *s = (service *)handle;
    if (!s || !s->used)
        return 0;
    s->used = 0;
    return 1;
}

int32_t QueryServiceConfig(uintptr_t handle, query_service_config *config, uint32_t bufSize, uint32_t *bytesNeeded)
{
    service *s = (service *)handle;
    if (!s || !s->used)
        return 0;
    *bytesNeeded = sizeof(query_service_config) + (length(s->displayName) + 1) * sizeof(uint16_t);
    if (bufSize < *bytesNeeded)
        return 0;
    memset(config, 0, sizeof(query_service_config));
    config->serviceType = s->serviceType;
    config->startType = s->startType;
    config->errorControl = s->errorControl;
    config->displayName = config + 1;
    memcpy(config->displayName, s->displayName, (length(s->displayName) + 1) * sizeof(uint16_t));
    return 1;
}

int32_t ChangeServiceConfig(uintptr_t handle, uint32_t serviceType, uint32_t startType, uint32_t errorControl,
    const uint16_t *binaryPathName, const uint16_t *loadOrderGroup, uintptr_t tagId,
    const uint16_t *dependencies, const uint16_t *serviceStartName, const uint16_t *password,
    const uint16_t *displayName)
{
    service *s = (service *)handle;
    if (!s || !s->used)
        return 0;
    if (serviceType != SERVICE_NO_CHANGE) s->serviceType = serviceType;
    if (startType != SERVICE_NO_CHANGE) s->startType = startType;
    if (errorControl != SERVICE_NO_CHANGE) s->errorControl = errorControl;
    return 1;
}
