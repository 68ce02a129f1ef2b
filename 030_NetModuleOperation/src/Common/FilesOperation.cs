/*
 * Appends text to a file, creating its folder first, and reports the outcome as a bool instead of
 * throwing. SaveFile calls CreateDirectory, then opens path + fileName in append mode and writes
 * the content in the named encoding. All of this runs inside a lock on an instance field, so only
 * writes made through the same FilesOperation object are serialized.
 */
using System;
using System.IO;
using System.Text;

namespace NetModule.Operation.Common
{
    #region 文件命令操作
    /// <summary>
    /// 文件命令操作
    /// </summary>
    public class FilesOperation
    {
        //读写锁
        private object lockHelper = new object();
        /// <summary>
        /// 追加写入文件
        /// </summary>
        /// <param name="path"></param>
        /// <param name="fileName"></param>
        /// <param name="content"></param>
        /// <param name="encoding"></param>
        /// <returns></returns>
        public bool SaveFile(string path, string fileName, string content, string encoding = "UTF-8")
        {
            try
            {
                bool flag = false;
                lock (lockHelper)
                {
                    try
                    {
                        #region 多线程读写
                        // The return value is ignored. False here can just mean the folder already
                        // existed, and a real path problem shows up when the stream opens instead.
                        CreateDirectory(path);
                        // The two parts are joined by plain concatenation, so path must end with a
                        // separator. FileMode.Append creates the file when it is missing and
                        // otherwise writes after the existing content.
                        using (FileStream fs = new FileStream(path + fileName, FileMode.Append, FileAccess.Write))
                        {
                            // Encoding.GetEncoding throws for an unknown encoding name. The inner
                            // catch swallows that, so SaveFile then returns false. Disposing the
                            // writer flushes it before the file stream closes.
                            using (StreamWriter sw = new StreamWriter(fs, Encoding.GetEncoding(encoding)))
                            {
                                sw.Write(content);
                            }
                        }
                        flag = true;
                        #endregion
                    }
                    catch
                    {

                    }
                    finally
                    {
                    }
                }
                // flag is set only after the write completes, so false means the write did not
                // succeed.
                return flag;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 创建文件夹
        /// </summary>
        /// <param name="path">要创建的文件夹的路径</param>
        /// <returns></returns>
        public bool CreateDirectory(string path)
        {
            try
            {
                // Returns true only when this call created the folder. An existing folder and any
                // failure, such as a bad path or missing permission, both give false.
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
            catch (Exception)
            {
                return false;
            }
        }
    }
    #endregion
}
