/* Stand-in for Windows' wininet.dll, built to libwininet.so beside the management program:
 * InternetGetConnectedState reports a LAN connection (flag 0x02) while a network interface
 * other than loopback is up and running, and no connection otherwise. */
#include <ifaddrs.h>
#include <net/if.h>
#include <stddef.h>

int InternetGetConnectedState(int *flags, int reserved)
{
    struct ifaddrs *list, *item;
    int connected = 0;
    (void)reserved;
    if (getifaddrs(&list) != 0)
        return 0;
    for (item = list; item != NULL; item = item->ifa_next)
        if ((item->ifa_flags & IFF_UP) && (item->ifa_flags & IFF_RUNNING) && !(item->ifa_flags & IFF_LOOPBACK))
            connected = 1;
    freeifaddrs(list);
    *flags = connected ? 0x02 : 0;
    return connected;
}
