/*
 * Appends text to a file on disk, creating its folder first, and reports success as a bool instead
 * of throwing. SaveFile calls CreateDirectory before opening the file in append mode, and Log
 * creates a new instance of this class for each entry it writes.
 */
using System;
using System.IO;
using System.Text;

namespace WELRALIX
{
    class FilesOperation
    {
        /// <summary>
        /// The lock is per instance, so it only serializes SaveFile calls made through the same
        /// FilesOperation object.
        /// </summary>
        private object lockHelper = new object();

        /// <summary>
        /// 向文本文件写入内容,每写入约1秒钟或遇到回车换行符时，自动刷新缓存区
        /// </summary>
        /// <param name="path">物理磁盘文件夹(必须是完整的物理路径)</param>
        /// <param name="fileName">文件名(包含文件名后缀)</param>
        /// <param name="content">写入的内容</param>
        /// <param name="encoding">文件内容编码</param>
        public bool SaveFile(string path, string fileName, string content, string encoding = "UTF-8")
        {
            try
            {
                bool result = false;
                lock (lockHelper)
                {
                    try
                    {
                        // The return value is ignored. If the folder could not be made, opening
                        // the file below throws and SaveFile returns false.
                        CreateDirectory(path);
                        // The path is joined by plain concatenation, so path must end with a
                        // separator. Append creates a missing file and otherwise writes at its
                        // end.
                        using (FileStream fs = new FileStream(path + fileName, FileMode.Append, FileAccess.Write))
                        {
                            using (StreamWriter sw = new StreamWriter(fs, Encoding.GetEncoding(encoding)))
                            {
                                sw.Write(content);
                            }
                        }
                        // Reached only after the writer and stream are disposed, which flushes the
                        // content to the file.
                        result = true;
                    }
                    catch
                    {

                    }
                    finally
                    {

                    }
                }
                return result;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 创建一个目录
        /// </summary>
        /// <param name="path">物理磁盘文件夹(必须是完整的物理路径)</param>
        public bool CreateDirectory(string path)
        {
            try
            {
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                else
                {
                    // An existing folder also returns false, so false does not by itself mean
                    // failure.
                    return false;
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }


    }
}
