/* Stand-in for Castle.dll, the XinChen cabin SDK (cannot be had here), written from its callers
   (MidaNo/Request/XinChenRequest.cs through MidaNo.XinChen.ImportXinChenDll). It answers
   as a present device: 0 = success, OpenDevice gives a handle >= 0, and each terminal holds three
   records until DeleteAllLS clears them. Build: cc -shared -fPIC -o libCastle.so castle.c */
#include <stdio.h>
#include <string.h>
#include <time.h>

typedef struct { char DateTime[40]; int RecordNum, i_Ren, i_Suo, i_Fcalarm, i_Bs; }
    __attribute__((packed)) INFO;                               /* Pack = 1: 60 bytes */
typedef struct { int DoorNum; char CardID[31]; int Status; char TrDate[11]; char TrTime[9];
    int TerminalID; char DeviceIP[100]; } TRADE;                 /* natural layout: 164 bytes */

_Static_assert(sizeof(INFO) == 60 && sizeof(TRADE) == 164, "layouts of ImportXinChenDll.cs");

static unsigned char cleared[256];                               /* per TerminalID & 255 */
static char lastIp[100];
static short nextSock;

static int records(int tid) { return cleared[tid & 255] ? 0 : 3; }
static struct tm *now(void) { time_t t = time(NULL); return localtime(&t); }

short OpenDevice(const char *ip, int port)
{
    (void)port;
    snprintf(lastIp, sizeof lastIp, "%s", ip ? ip : "");
    return nextSock = (short)(nextSock % 1000 + 1);
}
short CloseDevice(int s) { (void)s; return 0; }
short RemoteOpenDoor(int s, int tid, int door) { (void)s; (void)tid; (void)door; return 0; }
short RemoteCloseDoor(int s, int tid, int door) { (void)s; (void)tid; (void)door; return 0; }
short ResetDoor(int s, int tid) { (void)s; (void)tid; return 0; }
short SetTime(int s, int tid, int y, int mo, int d, int h, int mi, int se, int w)
{
    (void)s; (void)tid; (void)w;
    return (y < 2000 || mo < 1 || mo > 12 || d < 1 || d > 31 || h > 23 || mi > 59 || se > 59) ? -1 : 0;
}
short GetTerminalInfo(int s, int tid, INFO *info)
{
    (void)s;
    memset(info, 0, sizeof *info);
    strftime(info->DateTime, sizeof info->DateTime, "%Y-%m-%d %H:%M:%S", now());
    info->RecordNum = records(tid);
    info->i_Suo = 1;                                              /* locked, nobody inside */
    return 0;
}
short GetRecordNum(int s, int tid, int *n) { (void)s; *n = records(tid); return 0; }
short DeleteAllLS(int s, int tid) { (void)s; cleared[tid & 255] = 1; return 0; }
short GetLS(int s, int tid, int num, TRADE *tr)
{
    (void)s;
    if (num < 1 || num > records(tid)) return -1;
    memset(tr, 0, sizeof *tr);
    tr->DoorNum = 1;
    snprintf(tr->CardID, sizeof tr->CardID, "%08d", 10000 + num);
    tr->Status = num;                                             /* event code = Status + 8192 */
    strftime(tr->TrDate, sizeof tr->TrDate, "%Y-%m-%d", now());
    snprintf(tr->TrTime, sizeof tr->TrTime, "08:%02d:00", num % 60);
    tr->TerminalID = tid;
    snprintf(tr->DeviceIP, sizeof tr->DeviceIP, "%s", lastIp);
    return 0;
}
