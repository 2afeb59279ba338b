/* Stand-in for AtmCabinManager.dll, the HY cabin SDK (cannot be had here), written from its caller
   MidaNo/HY/HYManagement.cs (declarations in HYSDK.cs, layouts in Castle.cs). It answers as
   present cabins: every call returns 0; HYCM_Start keeps the callback and, from a thread of its own,
   reports each cabin given to HYCM_AddCabin online (ONLINE_STATUS, int 1) and then its status
   (DEV_STATUS, AC_DEV_STATUS); HYCM_GetParam answers with that same status.
   Build: cc -shared -fPIC -o libAtmCabinManager.so atmcabinmanager.c -lpthread */
#include <pthread.h>
#include <string.h>

typedef struct { char IPAddr[16]; char DUID[32]; } AC_DEV_INFO;          /* 48 bytes */
typedef void (*FCMMessCallback)(const char *DUID, int Type, void *Param, int Size, int lUser);
enum { ONLINE_STATUS = 1, DEV_STATUS = 2, MAX_CABINS = 256, STATUS_SIZE = 64 };

_Static_assert(sizeof(AC_DEV_INFO) == 48, "layout of Castle.cs");

static AC_DEV_INFO cabins[MAX_CABINS];
static int nCabins, user;
static FCMMessCallback callback;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

/* AC_DEV_STATUS, one byte per field: locks, lights and fan on/normal, work mode 0, the rest 0. */
static void status(unsigned char *s)
{
    memset(s, 0, STATUS_SIZE);
    s[0] = s[1] = 1;          /* EleLock, EleLockCheck */
    s[4] = s[5] = 1;          /* HandLockState, AutoLockState */
    s[6] = s[9] = s[12] = 1;  /* InsideLight, EleFan, ADLight */
}

static void *report(void *arg)
{
    (void)arg;
    pthread_mutex_lock(&lock);
    int n = nCabins;
    pthread_mutex_unlock(&lock);
    for (int i = 0; i < n; i++) {
        int online = 1;
        unsigned char s[STATUS_SIZE];
        status(s);
        callback(cabins[i].DUID, ONLINE_STATUS, &online, sizeof online, user);
        callback(cabins[i].DUID, DEV_STATUS, s, STATUS_SIZE, user);
    }
    return NULL;
}

int HYCM_Start(unsigned short queryPort, unsigned short eventPort, FCMMessCallback cb, int lUser)
{
    pthread_t t;
    (void)queryPort; (void)eventPort;
    if (!cb) return -1;
    callback = cb;
    user = lUser;
    if (pthread_create(&t, NULL, report, NULL)) return -1;
    pthread_detach(t);
    return 0;
}

int HYCM_AddCabin(AC_DEV_INFO *info)
{
    int ret = 0, i;
    pthread_mutex_lock(&lock);
    for (i = 0; i < nCabins && strncmp(cabins[i].DUID, info->DUID, 32); i++) {}
    if (i == nCabins) {
        if (nCabins == MAX_CABINS) ret = -1;
        else { cabins[nCabins] = *info; cabins[nCabins++].DUID[31] = 0; }
    }
    pthread_mutex_unlock(&lock);
    return ret;
}

int HYCM_SetParam(AC_DEV_INFO *info, int type, unsigned char *data, int size)
{
    (void)info; (void)type; (void)data; (void)size;
    return 0;
}

/* The server only asks for the device status, so every type answers with it. */
int HYCM_GetParam(AC_DEV_INFO *info, int type, unsigned char *data, int *size)
{
    (void)info; (void)type;
    if (!data || *size < STATUS_SIZE) { *size = STATUS_SIZE; return -1; }
    status(data);
    *size = STATUS_SIZE;
    return 0;
}
