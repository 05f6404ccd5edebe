/*
 * Extracts the entries under one folder prefix of a zip archive into a destination directory,
 * stripping that prefix from each path. A missing archive is only logged, and the destination
 * directory is created when absent.
 */
using System.IO;
using UnityEngine;
using ICSharpCode.SharpZipLib.Zip;

public class ZipFile
{
	public static void UnZipFile(string zipFilePath, string destDir, string specifyDirInZip)
	{
		if (!File.Exists(zipFilePath))
		{
            GuiTextDebug.Log(string.Format("Cannot find file '{0}'", zipFilePath), true);
			return;
		}
		
		if (!Directory.Exists(destDir))
		{
			Directory.CreateDirectory(destDir);
		}

        using (ZipInputStream s = new ZipInputStream(File.OpenRead(zipFilePath)))
        {
			ZipEntry theEntry;
			while ((theEntry = s.GetNextEntry()) != null)
			{
				// Skips entries outside the prefix and the prefix's own entry; an empty prefix
				// matches every entry.
				if (!theEntry.Name.StartsWith(specifyDirInZip, System.StringComparison.Ordinal) || theEntry.Name == specifyDirInZip)
					continue;

				string theNameInZip = theEntry.Name.Substring(specifyDirInZip.Length, theEntry.Name.Length - specifyDirInZip.Length);
				// Skips any entry whose resolved path would land outside destDir, such as a name
				// starting with ../.
				if (!Path.GetFullPath(destDir + "/" + theNameInZip).StartsWith(Path.GetFullPath(destDir + "/"), System.StringComparison.Ordinal))
					continue;
				string directoryName = Path.GetDirectoryName(theNameInZip);
				string fileName = Path.GetFileName(theNameInZip);

				// create directory
				if (directoryName.Length > 0)
				{
					Directory.CreateDirectory(destDir + "/" + directoryName);
				}

				// Directory entries end in a slash, so their file name is empty and no file is
				// written.
				if (fileName != string.Empty)
				{
                    using (FileStream streamWriter = File.Create(destDir + "/" + directoryName + "/" + fileName))
                    {
                        int size = 2048;
                        byte[] data = new byte[2048];
                        while (true)
                        {
                            // Read yields only the current entry's bytes and returns 0 at its end,
                            // so each file gets just its own data.
                            size = s.Read(data, 0, data.Length);
                            if (size > 0)
                            {
                                streamWriter.Write(data, 0, size);
                            }
                            else
                            {
                                break;
                            }
                        }
                    }
				}
			}
		}
	}
}
