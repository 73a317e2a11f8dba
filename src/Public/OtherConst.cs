/*
 * BaseDirectory, read once; LogHelper appends a file name to it directly.
 */
using System;

namespace AutoWriteTechnic.Public
{
    public static class OtherConst
    {
        //程序所在目录，以分隔符结尾
        public static readonly string EXEPATH = AppDomain.CurrentDomain.BaseDirectory;
    }
}
