/*
 * Packs a directory tree into a zip archive and extracts zip archives, using SharpZipLib streams.
 * ZipDirectory first calls the recursive GetFileName to collect file paths and empty directories,
 * filters the files through IsEnableZip, and stores each entry under its path relative to the
 * source directory. Each file is copied to the temp folder and read from that copy. UnZip creates
 * the target folder, writes each file entry under it, and returns the written paths.
 * GetZipEncoding picks GBK where the platform supplies it and falls back to UTF-8 otherwise.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using System.Text;

namespace SYNEVAN.FenraDex
{
    public static class ZipUtility
    {
        /// <summary>递归实现取指定目录下所有文件的全路径 </summary>
        /// <param name="dir">当前上级目录</param>
        /// <param name="filePathList">文件集合</param>
        private static void GetFileName(string dir, ref List<string> filePathList, ref List<string> emptyDirs)
        {
            //递归实现方式
            if (Directory.Exists(dir))
            {
                // Subdirectories are recursed first, so their files come before the current
                // directory's own files in the list.
                string[]  dirs= Directory.GetDirectories(dir);
                foreach (string d in dirs)
                {
                    GetFileName(d, ref filePathList, ref emptyDirs);
                }
                string[] files = Directory.GetFiles(dir);
                foreach (string f in files)
                {
                    filePathList.Add(f);
                }
                //满足如下条件证明为一个空文件夹：此文件夹没有任何子级目录和文件
                //不能用 filePathList.Count == 0 
                if (dirs.Length == 0 && files.Length == 0)
                {
                    // A directory that holds only empty subdirectories is not itself listed,
                    // because its subdirectories already produce entries.
                    emptyDirs.Add(dir);
                }
            }
        }

        /// <summary>
        /// 判断文件是否是允许压缩的文件
        /// </summary>
        /// <param name="filepath"></param>
        /// <returns></returns>
        public static bool IsEnableZip(string filepath)
        {
            if (!File.Exists(filepath))
            {
                return false;
            }

            string ext = Path.GetExtension(filepath);

            // These comparisons ignore case; the .pptx test is a prefix match, so any extension
            // beginning with ".pptx" is also excluded.
            if (ext.Equals(".docx", StringComparison.OrdinalIgnoreCase)) return false;

            if (ext.Equals(".xlsx", StringComparison.OrdinalIgnoreCase)) return false;

            if (ext.StartsWith(".pptx", StringComparison.OrdinalIgnoreCase)) return false;

            // This matches any file name ending in "List.xml", for example "PriceList.xml", and
            // not just a file named exactly List.xml.
            if (filepath.EndsWith("List.xml", StringComparison.OrdinalIgnoreCase)) return false;

            return true;
        }
         

        /// <summary>
        /// 获取压缩文件编码
        /// </summary>
        /// <returns></returns>
        public static Encoding GetZipEncoding()
        {
            try
            {
               // Encoding.GetEncoding throws when the name is not available, and the catch turns
               // that into UTF-8.
               return Encoding.GetEncoding("GBK");
            }
            catch 
            {
                return Encoding.UTF8;
            }
        }


        /// <summary>
        /// 将整个目录打包成ZIP文件(压缩文件名中不能有空格，否则不能打开)
        /// </summary>
        /// <param name="zipDirPath">需要打包的目录全路径</param>
        /// <param name="zipedFile">打包的zip文件路径</param>
        public static void ZipDirectory(string zipDirPath, string zipedFile, int compressLevel)
        {
            // A missing source directory creates no archive and leaves any existing zip file in
            // place.
            if (!Directory.Exists(zipDirPath)) return;

            List<string> filePathList = new List<string>();
            List<string> emptyDirs = new List<string>();
            GetFileName(zipDirPath, ref filePathList, ref emptyDirs);
            // The prefix always ends in a backslash, so "C:\data" and "C:\data\" both give
            // "C:\data\", and the file "C:\data\a\b.txt" becomes the entry "a\b.txt".
            string strDirName = zipDirPath.TrimEnd('\\', '/') + @"\";
            
            if (File.Exists(zipedFile))
            {
                // Any earlier archive is deleted, so the output holds only this run's entries.
                FileService.DeleteFile(zipedFile);  
            }

            using (ZipOutputStream outZipStream = new ZipOutputStream(File.Create(zipedFile)))
            {
                // The value goes straight to SharpZipLib, whose levels run from 0 (store) to 9
                // (best compression).
                outZipStream.SetLevel(compressLevel);      //压缩质量和压缩速度的平衡点
                int BufferSize = 10 * 1024;
                byte[] buffer = new byte[BufferSize];
                foreach (string path in filePathList)
                {
                    string ext = Path.GetExtension(path);
                    if(!IsEnableZip(path)){
                        continue;
                    }
                    //只能使用临时文件进行压缩，然后将压缩后的文件拷贝到最终的输出目录，否则考到带XXX文件名的ZIP压缩包时，会提示文件被占用 
                    string tempfile = Path.Combine(Path.GetTempPath(), Path.GetFileName(path));  
                    FileService.CopyFile(path, tempfile, true);
                    using (FileStream fs = File.Open(tempfile, FileMode.Open, FileAccess.Read))
                    {
                        ZipEntry ze = new ZipEntry(path.Replace(strDirName, string.Empty));
                        ze.DateTime = DateTime.Now;
                        ze.Size = fs.Length;
                        outZipStream.PutNextEntry(ze);
                        int sizeRead = 0;
                        while (true)
                        {
                            sizeRead = fs.Read(buffer, 0, buffer.Length);
                            if (sizeRead == 0) break;
                            outZipStream.Write(buffer, 0, sizeRead);
                        }
                    }
                    FileService.DeleteFile(tempfile); 
                }

                //压缩空文件夹
                foreach (string path in emptyDirs)
                {
                    // A trailing backslash makes the entry a directory entry with no data.
                    ZipEntry ze = new ZipEntry(path.Replace(strDirName, string.Empty) + '\\');
                    outZipStream.PutNextEntry(ze);
                }
                // Finish writes the zip central directory; without it the archive is not complete.
                outZipStream.Finish();
                outZipStream.Close();
            }
            GC.Collect();
        }

        /// <summary>
        /// 解压功能(解压压缩文件到指定目录)
        /// </summary>
        /// <param name="zipfilepath">待解压的文件路径，例如c:\test.zip</param>
        /// <param name="unzippath">指定解压目标目录，例如c:\test\</param>
        /// <returns>解压文件文件名集合</returns>
        public static List<string> UnZip(string zipfilepath, string unzippath)
        {
            List<string>  filelist= new List<string>();

            // The trailing separator makes unzippath + theEntry.Name join correctly, and it also
            // makes basePath end in a separator for the prefix check below.
            if (!unzippath.EndsWith(@"\") && !unzippath.EndsWith(@"/"))
            {
                unzippath += @"\";
            }
            string basePath = Path.GetFullPath(unzippath);
            using (ZipInputStream s = new ZipInputStream(File.OpenRead(zipfilepath)))
            {
                ZipEntry theEntry;
                while ((theEntry = s.GetNextEntry()) != null)
                {
                    //判断是否为文件夹
                    string directoryName = Path.GetDirectoryName(unzippath);
                    string fileName = Path.GetFileName(theEntry.Name);
                    //生成解压目录
                    if (!string.IsNullOrEmpty(directoryName))
                    {
                        Directory.CreateDirectory(directoryName);
                    }
                    //解压文件到指定的目录
                    if (!string.IsNullOrEmpty(fileName))
                    {
                        // Entries with no compressed data are skipped, so zero-length files are
                        // neither created nor listed.
                        if (theEntry.CompressedSize == 0)
                        {
                            continue;
                        }
                        string entryPath = Path.GetFullPath(unzippath + theEntry.Name);
                        // Entries whose resolved path falls outside the target folder are skipped,
                        // for example a name containing "..\".
                        if (!entryPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
                        {
                            continue;
                        }
                        directoryName = Path.GetDirectoryName(entryPath);
                        Directory.CreateDirectory(directoryName);
                        // The listed path is the unnormalized join of target and entry name, not
                        // the full path actually written.
                        filelist.Add(unzippath + theEntry.Name); 
                        using (FileStream streamWriter = File.Create(entryPath))
                        {
                            int size = 2048;
                            byte[] data = new byte[2048];
                            while (true)
                            {
                                // Read on a ZipInputStream returns data only for the current entry
                                // and returns 0 at that entry's end, which ends the loop.
                                size = s.Read(data, 0, data.Length);
                                if (size == 0)
                                {
                                    break;
                                }
                                streamWriter.Write(data, 0, size);
                            }
                            streamWriter.Close();
                        }
                    }
                }
                s.Close();
            }
            GC.Collect();

            return filelist;
        }
    }
}
