/*
 * Saves objects to files as XML and loads them back, using XmlSerializer for a runtime type
 * supplied by the caller. A save runs SerializeWithXML, then SerializeToFile, then
 * SerializeToXmlString. Failures are logged with a fixed module prefix instead of thrown. Loading
 * returns null on any exception.
 */
using System;
using System.Xml.Serialization;
using System.Xml;
using System.Xml.Schema;
using System.IO;
using Privotec.Core;
using Privotec.Core.Protocols;

namespace DrabeTia.B2B.Modules.LocalWatchList
{
    internal static class Utilities
    {
        /// <summary>
        /// Makes at most two write attempts. The second attempt's result is discarded, so callers
        /// cannot tell whether either one succeeded.
        /// </summary>
        public static void SerializeWithXML(System.Type type, object obj, string path)
        {
            var serializeSuccess = SerializeToFile(type, obj, path);
            if (!serializeSuccess)
            {
                SerializeToFile(type, obj, path);
            }
        }

        /// <summary>
        /// Returns false after logging when serialization gives null or blank text, or when
        /// creating the directory or writing throws. It returns true only once the whole text is
        /// written, replacing any existing file.
        /// </summary>
        static bool SerializeToFile(System.Type type, object obj, string path)
        {
            var serializedString = SerializeToXmlString(type, obj);
            if (!string.IsNullOrWhiteSpace(serializedString))
            {
                try
                {
                    var dirName = new FileInfo(path).DirectoryName;
                    if (!Directory.Exists(dirName))
                    {
                        Directory.CreateDirectory(dirName);
                    }

                    File.WriteAllText(path, serializedString);
                }
                catch (Exception ex)
                {
                    LogError("保存xml字符到文件失败" + ex.ToString());
                    return false;
                }

                return true;
            }
            else
            {
                LogError("Serialized string is null or whitespace");
                return false;
            }
        }

        /// <summary>
        /// Any exception is logged and swallowed, yielding null, which SerializeToFile treats as
        /// failure.
        /// </summary>
        public static string SerializeToXmlString(System.Type type, Object obj)
        {
            try
            {
                using (var stringwriter = new System.IO.StringWriter())
                {
                    var serializer = new System.Xml.Serialization.XmlSerializer(type);
                    serializer.Serialize(stringwriter, obj);
                    return stringwriter.ToString();
                }
            }
            catch (Exception ex)
            {
                LogError("序列化出现异常" + ex.ToString());
            }

            return null;
        }

        /// <summary>
        /// Callers must cast the result to the given type. A missing file, bad XML or mismatched
        /// type gives null, with the error printed to the console.
        /// </summary>
        public static Object DeserializeWithXML(System.Type type, string path)
        {
            try
            {
                // FileShare.Read lets other readers open the file at the same time but blocks
                // writers while it is open.
                using (FileStream fsforsel = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    var reader = new StreamReader(fsforsel);
                    XmlSerializer xs = new XmlSerializer(type);
                    return xs.Deserialize(reader);
                }
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.ToString());
                return null;
            }
        }

        /// <summary>
        /// Both helpers add the same fixed tag to the front of every message.
        /// </summary>
        static void LogError(string logTxt)
        {
            Logger.Error("[自选数据层-本地]:" + logTxt, true);
        }

        static void LogInfo(string logTxt)
        {
            Logger.Info("[自选数据层-本地]:" + logTxt, true);
        }
    }
}
