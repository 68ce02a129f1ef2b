/*
 * Appends text to a file while holding a process-wide lock, and creates the target folder first.
 * Any I/O or encoding error gives a false return, not an exception. SaveFile calls CreateDirectory
 * but ignores its result, because false there can simply mean the folder already exists.
 */
using System;
using System.IO;
using System.Text;

namespace COMMDevice.Log
{
    /// <summary>
    /// 文件操作
    /// </summary>
    class FilesOperation
    {
        /// <summary>
        /// 保存文件
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public bool SaveFile(string path,string fileName,string content,string encoding= "UTF-8")
        {
            //append:打开现有文件进行写入，创建新文件进行写入;
            //所以这里这么弄，可以保证文件一定能写入进去!
            //根据path创建filestream
            //根据filestream创建streamwriter
            //根据streamwriter创建写入
            try
            {
                // The lock object is static, so writes from every FilesOperation instance in the
                // process are serialized. Log creates a new instance for each entry, so a
                // per-instance lock would not serialize anything.
                lock (lockHelper)
                {
                    try
                    {
                        CreateDirectory(path);
                        // path and fileName are joined by plain concatenation, so path must end
                        // with a separator. FileMode.Append creates a missing file and starts
                        // writing at the end of an existing one.
                        using (FileStream fs = new FileStream(path + fileName, FileMode.Append, FileAccess.Write))
                        {
                            // An unknown encoding name makes GetEncoding throw, and the inner
                            // catch turns that into a false return.
                            using (StreamWriter sw = new StreamWriter(fs, System.Text.Encoding.GetEncoding(encoding)))
                            {
                                sw.Write(content);
                            }
                        }
                        return true;
                    }
                    catch
                    { }
                    finally
                    { }
                    return false;
                }
            }
            catch(Exception e)
            {
                return false;
            }
        }

        private static object lockHelper = new object();

        /// <summary>
        /// 创建文件夹
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public bool CreateDirectory(string path)
        {
            try
            {
                // Returns true only when it created the folder; an existing folder and a failed
                // creation both give false.
                if (!System.IO.Directory.Exists(path))
                {
                    System.IO.Directory.CreateDirectory(path);
                }
                else
                {
                    return false;
                }
                return true;
            }
            catch(Exception e)
            {
                return false;
            }
        }


    }
}
