/*
 * Generic readers that load a file into T, one with BinaryFormatter and one with XmlSerializer. A
 * missing file, or any exception during deserialization, yields default(T) instead of an error.
 */
namespace Elp.Config.FileIO
{
    using System;
    using System.IO;
    using System.Runtime.Serialization.Formatters.Binary;
    using System.Xml;
    using System.Xml.Serialization;

    //バイナリシリアライズ
    public class BinaryFileReader<T>
    {
        public T ReadData(string filePath)
        {
            T readData = default(T);
            if (File.Exists(filePath))
            {
                // Opening the stream is outside the try block, so an exception while opening an
                // existing file still reaches the caller.
                using (FileStream fs = new FileStream(filePath, FileMode.Open))
                {
                    try
                    {
                        BinaryFormatter serialize = new BinaryFormatter();
                        // A deserialized object of another type fails the cast, and that failure
                        // is caught below as default(T).
                        readData = (T)serialize.Deserialize(fs);
                    }
                    catch (Exception)
                    {
                        readData = default(T);
                    }
                }
            }
            return readData;
        }
    }


    //XMLシリアライズ
    public class XmlFileReader<T>
    {
        public T ReadData(string filePath)
        {
            T readData = default(T);
            if (File.Exists(filePath))
            {
                using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                {
                    try
                    {
                        // インスタンス化
                        XmlSerializer serialize = new XmlSerializer(typeof(T));
                        // A document containing a DTD is rejected, and that rejection is caught
                        // below, returning default(T).
                        var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                        using (XmlReader reader = XmlReader.Create(fs, settings))
                        {
                            readData = (T)serialize.Deserialize(reader);
                        }
                    }
                    catch (Exception)
                    {
                        readData = default(T);
                    }
                }
            }
            return readData;
        }
    }
}
