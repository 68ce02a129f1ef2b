/*
 * Helpers for appending text to a file and copying folders. SaveFile makes sure the folder exists,
 * then appends the text under an instance lock. copyDirectory copies a folder's files through
 * copyFile, then recurses into each subfolder. Errors in SaveFile and CreateDirectory are turned
 * into false, while the copy methods let exceptions through.
 */
using System;
using System.IO.Ports;
using System.Text;
using System.IO;
using System.Security.Permissions;

namespace DBDataClear
{
    public class FilesOperation
    {
        //写入文件专用锁
        private object MYLOCK = new object();

        //将数据写入指定文件
        public bool SaveFile(string path,string fileName, string content, string encoding="UTF-8")
        {
            // The lock belongs to this instance, so only writes made through the same
            // FilesOperation object are serialized. Inside it, any failure leaves IsOpen false.
            try
            {
                bool IsOpen=false;
                lock (MYLOCK)
                { 
                    try
                    {
                        //判断目录是否存在，不存在则创建目录
                        CreateDirectory(path);
                        //创建或打开指定日志文件
                        using (FileStream aFile = new FileStream(path + "" + fileName, FileMode.Append, FileAccess.Write))
                        {
                            //处理字节数组写入文件中
                            using (StreamWriter sw = new StreamWriter(aFile, System.Text.Encoding.GetEncoding(encoding)))
                            {
                                sw.Write(content);
                            }
                        }
                        IsOpen = true;
                    }
                    catch
                    { }
                }
                return IsOpen;
            }
            catch (Exception)
            {
                return false;
            }

        }

        /// <summary>  
        /// 创建文件夹  
        /// </summary>  
        /// <param name="path">文件夹路径</param>  
        /// <returns></returns>  
        public static bool CreateDirectory(string path)
        {
            try
            {
                // 判断目录是否存在  
                if (!Directory.Exists(path))
                {
                    // 创建目录  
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

        /// <summary>  
        /// 将源文件夹内容拷贝到目标文件夹  
        /// </summary>  
        /// <param name="sourceDirectory">源文件夹名</param>  
        /// <param name="destDirectory">目标文件夹名</param>  
        /// <returns></returns>  
        public static void copyDirectory(string sourceDirectory, string destDirectory)
        {
            if (!Directory.Exists(sourceDirectory))
            {
                // A missing source is created empty, so the copy then produces only the
                // destination folder.
                Directory.CreateDirectory(sourceDirectory);
            }

            if (!Directory.Exists(destDirectory))
            {
                Directory.CreateDirectory(destDirectory);
            }

            //先来copy文件  
            copyFile(sourceDirectory, destDirectory);
            string[] sourceDirectorys = Directory.GetDirectories(sourceDirectory);
            foreach (var item in sourceDirectorys)
            {
                // The part of each subfolder path after the source prefix is appended to the
                // destination, keeping the tree shape at every level.
                string destDirectoryStr = destDirectory + "\\" + item.Substring(sourceDirectory.Length);
                copyDirectory(item, destDirectoryStr);
            }
        }
        /// <summary>  
        /// 将源文件内容拷贝到目标文件夹  
        /// </summary>  
        /// <param name="sourceDirectory">源文件夹名</param>  
        /// <param name="destDirectory">目标文件夹名</param>  
        /// <returns></returns>  
        public static void copyFile(string sourceDirectory, string destDirectory)
        {
            string[] files = Directory.GetFiles(sourceDirectory);
            foreach (var item in files)//意思是遍历该目录下的所有文件  
            {
                string destFileStr = destDirectory + "\\" + item.Substring(sourceDirectory.Length);
                // Both branches copy the file; an existing target is overwritten, and a new one is
                // created.
                if (File.Exists(destFileStr))
                {
                    File.Copy(item, destFileStr, true);//如果文件存在就强制覆盖  
                }
                else
                {
                    File.Copy(item, destFileStr);    //如果该文件不存在就拷贝  
                }
            }
        }
    }
}
