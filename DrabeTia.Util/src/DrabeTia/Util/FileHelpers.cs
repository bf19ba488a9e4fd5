/*
 * Two file helpers: one loads an Avalonia bitmap from a stream served by the resources assembly,
 * the other makes sure an empty file exists, creating its parent folder first if needed.
 */
using System.IO;
using Avalonia;
using Avalonia.Media.Imaging;
using Avalonia.Platform;

namespace DrabeTia.Util
{
    public static class FileHelpers
    {
        /// <summary>
        /// 从资源程序集中读取位图，找不到资源时返回null
        /// </summary>
        public static Bitmap GetResBitmap(string name)
        {
            using Stream stream = Resources.Resources.GetFileStream(name);
            // A missing resource gives null rather than an exception; the using declaration
            // disposes the stream when the method returns.
            if (stream == null)
            {
                return null;
            }

            return new Bitmap(stream);
        }

        /// <summary>
        /// 创建文件
        /// </summary>
        public static void FileCreate(string fileName)
        {
            var dirName = Path.GetDirectoryName(fileName);
            if (!Directory.Exists(dirName))
            {
                Directory.CreateDirectory(dirName);
            }
            // An existing file is left untouched; Close releases the handle that File.Create
            // opened.
            if (!File.Exists(fileName))
            {
                // 不存在文件，将信息写到文件中
                File.Create(fileName).Close();
            }
        }
    }
}
