/* Stand-in for the native library ralnolor, the game maker's own, which is not to be had. The loader
   passes each byte of the downloaded hall DLL through Decrypt; this stand-in returns it unchanged. */
#include <stdint.h>

uint16_t Decrypt(uint16_t a)
{
    return a;
}
