/*
 * Returns the path of a new empty temporary file; if Path.GetTempFileName throws an IOException,
 * it creates one in the temp folder instead, named from the process id and an interlocked counter.
 */
using System;
using System.IO;

namespace Zennetia.Tdc {
	public class GetTempFileHelper {
		static int fileNumber = 0;
		GetTempFileHelper() { }

		public static string GetTempFileName() {
			var result = string.Empty;
			IOException e = null;
			try {
				result = Path.GetTempFileName();
			} catch (IOException ex) {
				e = ex;
			}
			if (e != null) {
				try {
					var tempPath = Path.GetTempPath();
					var fileNumber = System.Threading.Interlocked.Increment(ref GetTempFileHelper.fileNumber);
					using (var process = System.Diagnostics.Process.GetCurrentProcess())
						result = Path.Combine(tempPath, "TDC_" + process.Id + "_" + fileNumber + ".tmp");
					using (File.Create(result)) { }
				} catch (Exception) {
					// If the fallback also fails, the first IOException is rethrown.
					throw e;
				}
			}
			return result;
		}
	}
}
