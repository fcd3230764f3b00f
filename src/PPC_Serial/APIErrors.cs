/*
 * Names a handful of Win32 API error codes with their numeric values, visible only inside this
 * assembly.
 */
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;

namespace PPC_Serial
{
internal enum APIErrors {
    ERROR_FILE_NOT_FOUND =  2,
    ERROR_INVALID_NAME =    123,
    ERROR_ACCESS_DENIED = 	5,
    ERROR_INVALID_HANDLE =    6,
    ERROR_IO_PENDING =        997
}

}
