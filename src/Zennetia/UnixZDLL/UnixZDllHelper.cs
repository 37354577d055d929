/*
 * Decompresses a byte array through a native export, doubling the output buffer and retrying while
 * the result fills it exactly, then trims the buffer to the returned length.
 */
using System;

// This provides a C# wrapper around a native DLL.

namespace Zennetia.UnixZDLL
{
	internal class UnixZDllHelper
	{
		[System.Runtime.InteropServices.DllImport("UnixZDLL.dll", EntryPoint="UnixZDLL_uncompressBytes")]
		private static extern int UnixZDLL_uncompressBytes(byte[] compressedByteArray, int compressedByteSize, byte[] byteArray, int sizeOfByteArray);

		private UnixZDllHelper()
		{
		}

	    public static byte[] Uncompress(byte[] compressedBytes)
	    {
	        const int SIZE = 400000;
	        const int CEILING = 9000000;
			byte[] buffer = new byte[SIZE]; 
			int ret;
			// A return equal to the buffer length is treated as possibly truncated.
			while ((ret = UnixZDLL_uncompressBytes(compressedBytes, compressedBytes.Length, buffer, buffer.Length)) == buffer.Length)
			{
			    if (buffer.Length >= CEILING)
			    {
			        // At the ceiling the result is emptied rather than possibly truncated.
			        ret = 0;
			        break;
			    }
				// Sizes run 400000, 800000 and so on up to 6400000, then are capped at 9000000.
				Array.Resize(ref buffer, Math.Min(buffer.Length * 2, CEILING));
			}
			Array.Resize(ref buffer, ret);
	        return buffer;
	    }
    }
}
