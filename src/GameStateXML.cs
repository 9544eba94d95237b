/*
 * Converts objects to XML text and back, and stores or reads that text as files under the app's
 * persistent data folder. SerializeObject runs XmlSerializer into an in-memory UTF-8 stream and
 * decodes the bytes into a string. DeserializeObject reverses this by re-encoding the string to
 * UTF-8 bytes. The string from SerializeObject can go to CreateXML, and text from LoadXML can go
 * to DeserializeObject under the same type name.
 */
using System;
using System.Text;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;
using Debug = UnityEngine.Debug;

// for save/load xml
public class GameStateXML : MonoBehaviour {
    #region xml
    public static string UTF8ByteArrayToString(byte[] characters) {
        UTF8Encoding encoding = new UTF8Encoding();
        string constructedString = encoding.GetString(characters);
        return (constructedString);
    }
    public static byte[] StringToUTF8ByteArray(string pXmlString) {
        UTF8Encoding encoding = new UTF8Encoding();
        Byte[] byteArray = encoding.GetBytes(pXmlString);
        return byteArray;
    }
    public static string SerializeObject(object pObject, string typeName)
    {
        // The type is looked up by name alone, so typeName must be namespace-qualified, or
        // assembly-qualified for types in other assemblies; an unknown name gives null.
        Type objType = Type.GetType(typeName);
        
        string XmlizedString = null;
        MemoryStream memoryStream = new MemoryStream();
        XmlSerializer xs = new XmlSerializer(objType);
        XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);
        xs.Serialize(xmlTextWriter, pObject);
        // BaseStream is the same MemoryStream the writer was built on, so its bytes are exactly
        // the serialized XML.
        memoryStream = (MemoryStream)xmlTextWriter.BaseStream;
        XmlizedString = UTF8ByteArrayToString(memoryStream.ToArray());
        return XmlizedString;
    }
    public static object DeserializeObject(string pXmlizedString, string myType)
    {
        Type objType = Type.GetType(myType);

        XmlSerializer xs = new XmlSerializer(objType);
        MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(pXmlizedString));
        return xs.Deserialize(memoryStream);
    }
    public static void CreateXML(string _FileName, string _data)
    {
        string _path = Application.persistentDataPath;

        Debug.Log("Saving game to: " + _path + "/" + _FileName);

        StreamWriter writer;
        FileInfo t = new FileInfo(_path + "/" + _FileName);
        // An existing file is deleted before it is re-created, so the new text replaces the old
        // contents entirely.
        if (!t.Exists)
        {
            writer = t.CreateText();
        }
        else
        {
            t.Delete();
            writer = t.CreateText();
        }

        writer.Write(_data);
        writer.Close();
    }
    public static string LoadXML(string _FileName)
    {
        string _path = Application.persistentDataPath;

        // File.OpenText throws if no file with this name exists yet.
        StreamReader reader = File.OpenText(_path + "/" + _FileName);
        string data = reader.ReadToEnd();
        reader.Close();

        return data;
    }

    #endregion xml
}
