/* Stand-in for the native library lib/libblazer_native.so that DrabeTia.B2BApp's X11HardInfoApiWapper P/Invokes:
 * get_hardware_info, returning by value the 13 text fields of CHardWareInfo (each char[255], NUL-ended),
 * read from this machine; a field this machine does not expose (or does not let this user read) is empty.
 *   MACAddress        hardware address of the first non-loopback interface that is up (else the first),
 *                     "AA-BB-CC-DD-EE-FF"
 *   AllMACAddress     every non-loopback interface's address in that form, joined by ','
 *   IPAddress         first non-loopback IPv4 address
 *   HDDSerialNumber   /sys/block/<first disk>/device/serial
 *   CPUProcessorID    CPUID leaf 1 as EDX then EAX, 16 hex digits (x86 only)
 *   CPUBrand          "model name" of /proc/cpuinfo
 *   BiosSerialNumber  /sys/class/dmi/id/product_serial; BiosDate /sys/class/dmi/id/bios_date
 *   ComputerName      gethostname
 *   OSName            PRETTY_NAME of /etc/os-release, else uname's system and release
 *   SystemDrivceInfo  the device and file system type mounted at "/"
 *   VolSerialNumber   statvfs("/").f_fsid, 8 hex digits; VolName the /dev/disk/by-label name of that device */
#include <dirent.h>
#include <ifaddrs.h>
#include <arpa/inet.h>
#include <mntent.h>
#include <net/if.h>
#include <netpacket/packet.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/statvfs.h>
#include <sys/utsname.h>
#include <unistd.h>
#if defined(__x86_64__) || defined(__i386__)
#include <cpuid.h>
#endif

#define F 255
typedef struct {
    char MACAddress[F], AllMACAddress[F], IPAddress[F], HDDSerialNumber[F], CPUProcessorID[F], CPUBrand[F],
        BiosSerialNumber[F], BiosDate[F], ComputerName[F], OSName[F], SystemDrivceInfo[F], VolSerialNumber[F], VolName[F];
} CHardWareInfo;

/* First line of a file, trimmed, into out. */
static void read_line(const char *path, char *out)
{
    FILE *f = fopen(path, "r");
    if (!f) return;
    if (fgets(out, F, f)) out[strcspn(out, "\r\n")] = 0;
    fclose(f);
    size_t n = strspn(out, " \t");
    memmove(out, out + n, strlen(out + n) + 1);
    for (n = strlen(out); n && (out[n - 1] == ' ' || out[n - 1] == '\t'); n--) out[n - 1] = 0;
}

/* Value after "key" and its separator in the first matching line of a key/value file. */
static void read_key(const char *path, const char *key, char sep, char *out)
{
    FILE *f = fopen(path, "r");
    char line[512];
    while (f && fgets(line, sizeof line, f)) {
        char *s = strchr(line, sep);
        if (strncmp(line, key, strlen(key)) || !s) continue;
        for (s++; *s == ' ' || *s == '"'; s++) {}
        s[strcspn(s, "\"\r\n")] = 0;
        snprintf(out, F, "%s", s);
        break;
    }
    if (f) fclose(f);
}

static void net_info(CHardWareInfo *h)
{
    struct ifaddrs *list, *a;
    int up = 0;
    if (getifaddrs(&list)) return;
    for (a = list; a; a = a->ifa_next) {
        if (!a->ifa_addr || (a->ifa_flags & IFF_LOOPBACK)) continue;
        if (a->ifa_addr->sa_family == AF_PACKET) {
            struct sockaddr_ll *ll = (struct sockaddr_ll *)a->ifa_addr;
            char mac[3 * 8] = "";
            for (int i = 0; i < ll->sll_halen && i < 8; i++)
                sprintf(mac + (i ? 3 * i - 1 : 0), i ? "-%02X" : "%02X", ll->sll_addr[i]);
            if (!*mac || strstr(h->AllMACAddress, mac)) continue;
            if (!*h->MACAddress || (!up && (a->ifa_flags & IFF_UP))) {
                snprintf(h->MACAddress, F, "%s", mac);
                up = a->ifa_flags & IFF_UP;
            }
            size_t n = strlen(h->AllMACAddress);
            if (n + strlen(mac) + 2 < F) snprintf(h->AllMACAddress + n, F - n, n ? ",%s" : "%s", mac);
        } else if (a->ifa_addr->sa_family == AF_INET && !*h->IPAddress) {
            inet_ntop(AF_INET, &((struct sockaddr_in *)a->ifa_addr)->sin_addr, h->IPAddress, F);
        }
    }
    freeifaddrs(list);
}

static void disk_info(CHardWareInfo *h)
{
    DIR *d = opendir("/sys/block");
    struct dirent *e;
    while (d && (e = readdir(d)) && !*h->HDDSerialNumber) {
        char path[512];
        snprintf(path, sizeof path, "/sys/block/%s/device/serial", e->d_name);
        read_line(path, h->HDDSerialNumber);
    }
    if (d) closedir(d);

    FILE *m = setmntent("/proc/mounts", "r");
    struct mntent *me;
    char dev[F] = "";
    while (m && (me = getmntent(m)))
        if (!strcmp(me->mnt_dir, "/")) {
            snprintf(dev, F, "%s", me->mnt_fsname);
            snprintf(h->SystemDrivceInfo, F, "%s %s", me->mnt_fsname, me->mnt_type);
        }
    if (m) endmntent(m);

    struct statvfs vs;
    if (!statvfs("/", &vs)) snprintf(h->VolSerialNumber, F, "%08lX", vs.f_fsid & 0xFFFFFFFFUL);

    char real[4096], target[4096];
    if (!*dev || !realpath(dev, real) || !(d = opendir("/dev/disk/by-label"))) return;
    while ((e = readdir(d)) && !*h->VolName) {
        char path[512];
        snprintf(path, sizeof path, "/dev/disk/by-label/%s", e->d_name);
        if (e->d_name[0] != '.' && realpath(path, target) && !strcmp(real, target)) snprintf(h->VolName, F, "%.254s", e->d_name);
    }
    closedir(d);
}

CHardWareInfo get_hardware_info(void)
{
    CHardWareInfo h;
    memset(&h, 0, sizeof h);
    net_info(&h);
    disk_info(&h);
#if defined(__x86_64__) || defined(__i386__)
    unsigned int eax, ebx, ecx, edx;
    if (__get_cpuid(1, &eax, &ebx, &ecx, &edx)) snprintf(h.CPUProcessorID, F, "%08X%08X", edx, eax);
#endif
    read_key("/proc/cpuinfo", "model name", ':', h.CPUBrand);
    read_line("/sys/class/dmi/id/product_serial", h.BiosSerialNumber);
    read_line("/sys/class/dmi/id/bios_date", h.BiosDate);
    gethostname(h.ComputerName, F - 1);
    read_key("/etc/os-release", "PRETTY_NAME", '=', h.OSName);
    struct utsname u;
    if (!*h.OSName && !uname(&u)) snprintf(h.OSName, F, "%s %s", u.sysname, u.release);
    return h;
}
