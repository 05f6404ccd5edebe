/*
 * Static file-system helpers: copy or delete a directory tree by walking each level and recursing
 * into subfolders, take the part of a path after its last backslash, and read a whole file into a
 * byte array. The methods share no state and need no call order.
 */
using System.IO;
using System;

public class FileHelper
{
    public FileHelper()
    {

    }
    /// <summary>
    /// A missing source returns silently. File.Copy is called without overwrite, so a file already
    /// at the destination makes the copy throw.
    /// </summary>
    public static void CopyDirectory(string sourcePath, string destinationPath)
    {
        if (!Directory.Exists(sourcePath))
        {
            return;
        }

        if (!Directory.Exists(destinationPath))
        {
            Directory.CreateDirectory(destinationPath);
        }

        DirectoryInfo info = new DirectoryInfo(sourcePath);
        foreach (FileSystemInfo fsi in info.GetFileSystemInfos())
        {
            string destName = Path.Combine(destinationPath, fsi.Name);

            if (fsi is FileInfo)          //如果是文件，复制文件
                File.Copy(fsi.FullName, destName);
            else                          //如果是文件夹，新建文件夹，递归
            {
                Directory.CreateDirectory(destName);
                CopyDirectory(fsi.FullName, destName);
            }
        }
    }

    public static void DeleteFolder(string directoryPath)
    {
        if (!Directory.Exists(directoryPath))
            return;

        foreach (string f in Directory.GetFileSystemEntries(directoryPath))
        {
            if (File.Exists(f))
            {
                FileInfo fi = new FileInfo(f);
                // Read-only files are reset to Normal first, because File.Delete refuses them.
                if (fi.Attributes.ToString().IndexOf("ReadOnly") != -1)
                    fi.Attributes = FileAttributes.Normal;
                File.Delete(f);
            }
            else
            {
                FileHelper.DeleteFolder(f);
            }
        }
        // This runs after every entry is removed, since a non-recursive Directory.Delete needs an
        // empty folder.
        Directory.Delete(directoryPath);
    }

    public static string GetFileName(string filePath)
    {
        // Only a backslash counts as a separator: "a\b.txt" gives "b.txt", while "a/b.txt" or a
        // bare name gives "error path".
        int loc = filePath.LastIndexOf(@"\");
        //@"\" 表示"\",防止与转义字符的"\"冲过来
        if (loc != -1)
        {
            return (filePath.Substring(loc + 1));
        }
        else
        {
            return "error path";
        }
    }

    ///<summary>
    ///读取文件字节流
    ///</summary>
    ///<param name="filePath">文件的路径</param>
    public static byte[] ReadFileByte(string filePath)
    {
        Stream sr = File.OpenRead(filePath);
        byte[] content = new byte[sr.Length];
        int read = 0;
        // Read may return fewer bytes than requested, so the loop keeps reading until the buffer
        // is full.
        while (read < content.LongLength)
        {
            read += sr.Read(content, read, content.Length - read);
        }
        sr.Close();
        return content;
    }

}
