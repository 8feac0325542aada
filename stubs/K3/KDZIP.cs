// Stand-in for the host's compression object "KDZIP.ZIP": DeCompress writes the first file of a zip archive to the target
// path (System.IO.Compression does the work).
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;

namespace Kingdee.K3.Com
{
    [ProgId("KDZIP.ZIP")]
    public class ZIP
    {
        public void DeCompress(string sSourceFile, string sTargetFile)
        {
            using (var zip = ZipFile.OpenRead(sSourceFile))
                zip.Entries.First(e => e.Length > 0).ExtractToFile(sTargetFile, true);
        }
    }
}
