/* Stand-in for Kernel32's OpenEvent, for Mono on systems without Windows. No named Windows event
 * exists here, so OpenEvent finds none and returns a null handle, as Kernel32 does for a missing
 * event. BrivaTia.VPNServices.dll.config maps 003's Kernel32.dll calls to this library. */
#include <stdint.h>

void *OpenEvent(uint32_t desiredAccess, int32_t inheritHandle, const char *name)
{
    (void)desiredAccess;
    (void)inheritHandle;
    (void)name;
    return 0;
}
