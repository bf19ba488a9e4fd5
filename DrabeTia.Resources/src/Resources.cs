/*
 * Reads embedded assembly files as streams or strings; GetStringByPath reads a stream whole and
 * re-encodes its text.
 */
using Microsoft.Extensions.FileProviders;
using System;
using System.IO;
using System.Reflection;
using System.Text;

namespace DrabeTia.Resources
{
    public static class Resources
    {
        /// <summary>
        /// Looks up files in the assembly that defines this class.
        /// </summary>
        private static readonly EmbeddedFileProvider _embeddedFileProvider = new EmbeddedFileProvider(typeof(Resources).Assembly);

        public static Stream GetFileStream(string name)
        {
            var fileInfo = _embeddedFileProvider.GetFileInfo(name);
            // A missing file yields null rather than an exception.
            if (fileInfo.Exists)
                return fileInfo.CreateReadStream();
            else return null;
        }

        public static string GetStringByPath(string path)
        {
            using (Stream stream = GetFileStream(path))
            using (StreamReader reader = new StreamReader(stream))
            {
                byte[] utf8Bytes = Encoding.UTF8.GetBytes(reader.ReadToEnd());
                string ucs2String = Encoding.Unicode.GetString(Encoding.Convert(Encoding.UTF8, Encoding.Unicode, utf8Bytes));
                return ucs2String;
            }
        }
    }
}
