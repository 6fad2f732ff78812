/*
 * Generic writers that store a value as a file, with BinaryFormatter or with UTF-8 XML. Each
 * writer keeps the target path from its constructor, creates the needed directories, overwrites
 * any existing file, and reports success as a bool, mapping every exception to false.
 */
namespace Elp.Config.FileIO
{
    using System;
    using System.IO;
    using System.Runtime.Serialization.Formatters.Binary;
    using System.Text;
    using System.Xml.Serialization;

    public class BinaryFileWriter<T>
    {
        private string filePath;

        public BinaryFileWriter(string filePath)
        {
            this.filePath = filePath;
        }

        public bool WriteData(T dataList)
        {
            bool result;
            try
            {
                // Creates any missing parent directories. Failures, including a path without a
                // directory part, are caught below and return false.
                Directory.CreateDirectory(Path.GetDirectoryName(this.filePath));

                // FileMode.Create replaces an existing file, so a failed serialization can leave a
                // partially written file.
                using (FileStream fs = new FileStream(this.filePath, FileMode.Create))
                {
                    BinaryFormatter serialize = new BinaryFormatter();
                    serialize.Serialize(fs, dataList);
                }

                result = true;
            }
            catch (Exception)
            {
                result = false;
            }

            return result;
        }
    }

    public class XmlFileWriter<T>
    {
        private string filePath;

        public XmlFileWriter(string filePath)
        {
            this.filePath = filePath;
        }

        public bool WriteData(T dataList)
        {
            bool result;
            FileStream fs = null;
            StreamWriter w = null;
            try
            {
                // MakeAllDirectory
                Util.FilePathUtil.SafeCreateUserDirectory();
                // Directory creation goes through the shared helpers for both the user directory
                // and the file's own folder.
                Util.FilePathUtil.CreateDirectoryWithSecurity(Path.GetDirectoryName(this.filePath), true);

                fs = new FileStream(this.filePath, FileMode.Create);
                w = new StreamWriter(fs, Encoding.UTF8);
                // Once the writer owns the stream, fs is cleared so that the finally block closes
                // only the writer. If the StreamWriter constructor throws, fs is still set and
                // gets closed directly.
                fs = null;

                var ns = new XmlSerializerNamespaces();
                // An empty prefix mapped to an empty namespace stops the serializer from adding
                // its default xsi and xsd declarations.
                ns.Add(string.Empty, string.Empty);

                XmlSerializer serializer = new XmlSerializer(typeof(T));
                serializer.Serialize(w, dataList, ns);
                w.Flush();

                result = true;
            }
            catch (Exception)
            {
                result = false;
            }
            finally
            {
                if (w != null)
                {
                    w.Close();
                }

                if (fs != null)
                {
                    fs.Close();
                }
            }

            return result;
        }
    }
}
