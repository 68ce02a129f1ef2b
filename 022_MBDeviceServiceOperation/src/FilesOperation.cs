/*
 * Appends text to files, creating the target directory first. SaveFile calls CreateDirectory, then
 * opens the joined path and file name in append mode, which creates the file if it is absent, and
 * writes the content in the named encoding under a per-instance lock. Both methods return false on
 * failure instead of throwing.
 */
using System;
using System.Text;
using System.IO;

namespace MBDeviceService.Operation
{
    public class FilesOperation
    {
        /// <summary>
        /// Guards SaveFile, but because it belongs to the instance it only orders calls made
        /// through the same FilesOperation object.
        /// </summary>
        private object lockHelper = new object();

        /// <summary>
        /// 保存文件
        /// </summary>
        /// <param name="path">文件路径</param>
        /// <param name="fileName">文件名称</param>
        /// <param name="content">保存内容</param>
        /// <param name="encoding">编码</param>
        /// <returns>写入成功或失败</returns>
        public bool SaveFile(string path, string fileName, string content, string encoding = "UTF-8")
        {
            try
            {
                bool issuccess = false;
                lock (lockHelper)
                {
                    try
                    {
                        // The result is ignored, because false here can also mean the directory
                        // already existed.
                        CreateDirectory(path);

                        // Path and name are joined by plain concatenation, so path must already
                        // end in a separator.
                        using (System.IO.FileStream fs = new FileStream(path + fileName, FileMode.Append, FileAccess.Write))
                        {
                            using (System.IO.StreamWriter sw = new System.IO.StreamWriter(fs, Encoding.GetEncoding(encoding)))
                            {
                                sw.Write(content);
                            }
                        }
                        issuccess = true;
                    }
                    catch { }
                }
                return issuccess;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        //Check if the directory exists. If not, create it
        public bool CreateDirectory(string path)
        {
            try
            {
                // Returns true only when the directory had to be created; an existing directory
                // and a thrown error both give false.
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                else
                {
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
    }
}
