/*
 * Looks up files embedded in an assembly by path and reads them whole as text; GetStringByPath
 * builds on GetFileStream, and both share one provider.
 */
using System;
using System.IO;
using Microsoft.Extensions.FileProviders;
using System.Text;

namespace DrabeTia.Resources
{
    public static class Resources
    {
        /// <summary>
        /// Created once, when the type is initialized, and shared by every lookup.
        /// </summary>
        private static readonly EmbeddedFileProvider _embeddedFileProvider = new EmbeddedFileProvider(System.Reflection.Assembly.GetCallingAssembly());

        public static Stream GetFileStream(string name)
        {
            var fileInfo = _embeddedFileProvider.GetFileInfo(name);
            // A missing file gives null, so callers must check before reading.
            return fileInfo.Exists ? fileInfo.CreateReadStream() : null;
        }

        public static string GetStringByPath(string path)
        {
            using (var stream = GetFileStream(path))
            using (var reader = new StreamReader(stream))
            {
                var bytes = System.Text.Encoding.UTF8.GetBytes(reader.ReadToEnd());
                return Encoding.Unicode.GetString(Encoding.Convert(Encoding.UTF8, Encoding.Unicode, bytes));
            }
        }
    }
}
