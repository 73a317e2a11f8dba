/*
 * Appends a timestamp, info and the exception's text to log.txt in the program directory, creating
 * the file on first write.
 */
using System;
using System.IO;

namespace AutoWriteTechnic.Public
{
    public static class LogHelper
    {
        //写入程序目录下的日志文件
        public static void WriteLog(string info, Exception ex)
        {
            File.AppendAllText(OtherConst.EXEPATH + "log.txt",
                $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {info}{Environment.NewLine}{ex}{Environment.NewLine}");
        }
    }
}
