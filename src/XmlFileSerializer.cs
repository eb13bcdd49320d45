/*
 * Reads and writes one object of type T as an XML file with XmlSerializer, writing UTF-8 with a
 * byte-order mark. Both directions wrap any failure in a ConfigException whose message includes
 * the path.
 */
using System;

public sealed class XmlFileSerializer
{
    public static T ReadXml<T>(string path)
    {
        System.IO.StreamReader reader = null;
        try
        {
            System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(T));
            reader = new System.IO.StreamReader(path, new System.Text.UTF8Encoding(true));
            // The file content must deserialize to T; a mismatched root element throws and is
            // wrapped below.
            return (T)serializer.Deserialize(reader);
        }
        catch (Exception ex)
        {
            throw new ConfigException("ファイルの読み込みに失敗しました : " + path, ex);
        }
        finally
        {
            // The stream is closed even when deserialization throws, which releases the file
            // handle.
            if (reader != null)
                reader.Close();
            reader = null;
        }
    }

    public static void WriteXml<T>(string path, T value)
    {
        System.IO.StreamWriter writer = null;
        try
        {
            System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(T));
            // The false argument overwrites an existing file instead of appending to it.
            writer = new System.IO.StreamWriter(path, false, new System.Text.UTF8Encoding(true));
            serializer.Serialize(writer, value);
        }
        catch (Exception ex)
        {
            throw new ConfigException("ファイルの書き込みに失敗しました : " + path, ex);
        }
        finally
        {
            if (writer != null)
                writer.Close();
            writer = null;
        }
    }
}
