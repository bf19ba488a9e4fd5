/*
 * Turns an object into an XML string with XmlSerializer and writes it to a path, creating the
 * parent folder first, and reads such a file back into an object. Errors at every stage are caught
 * and logged, so callers see a false or null result instead of an exception.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Privotec.Core.Protocols;

namespace Product.B2B.WatchList
{
    static class Utilities
    {
        /// <summary>
        /// 序列化保存到文件
        /// </summary>
        public static void SerializeWithXML(Type type, object obj, string path)
        {
            try
            {
                // A failed attempt, from either an empty serialization or a failed write, is tried
                // once more; the second result is not checked.
                if (!SerializeToFile(type, obj, path))
                {
                    SerializeToFile(type, obj, path);
                }
            }
            catch (Exception e)
            {
                Logger.Error("序列化并保存到文件出现异常:" + e.ToString(), true);
            }
        }

        private static bool SerializeToFile(Type type, object obj, string path)
        {
            string xmlString = SerializeToXmlString(type, obj);
            // A null or blank string means serialization failed, so nothing is written and false
            // is returned.
            if (!string.IsNullOrWhiteSpace(xmlString))
            {
                try
                {
                    string directory = new FileInfo(path).DirectoryName;
                    if (!Directory.Exists(directory))
                    {
                        // CreateDirectory builds every missing level of the path, so a new cache
                        // location works on the first save.
                        Directory.CreateDirectory(directory);
                    }
                    File.WriteAllText(path, xmlString);
                }
                catch (Exception e)
                {
                    Logger.Error("保存xml字符到文件失败" + e.ToString(), true);
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// 序列化一个对象到XML
        /// </summary>
        public static string SerializeToXmlString(Type type, object obj)
        {
            try
            {
                using (StringWriter sw = new StringWriter())
                {
                    XmlSerializer xmlSerializer = new XmlSerializer(type);
                    xmlSerializer.Serialize(sw, obj);
                    return sw.ToString();
                }
            }
            catch (Exception e)
            {
                Logger.Error("序列化出现异常" + e.ToString(), true);
            }
            // Reached only when serialization threw.
            return null;
        }

        /// <summary>
        /// XML反序列化成一个对象
        /// </summary>
        public static object DeserializeWithXML(Type type, string path)
        {
            try
            {
                // FileShare.Read lets other readers open the file while it is being deserialized.
                using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    StreamReader sr = new StreamReader(fs);
                    XmlSerializer xmlSerializer = new XmlSerializer(type);
                    return xmlSerializer.Deserialize(sr);
                }
            }
            catch (Exception e)
            {
                // Any failure, such as malformed XML or a missing file, is printed to the console
                // and yields null.
                Console.WriteLine(e.ToString());
                return null;
            }
        }
    }
}
