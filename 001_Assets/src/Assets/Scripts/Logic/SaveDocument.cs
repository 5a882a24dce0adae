using System;
using System.IO;
using System.Text;
using System.Text.Json;

public class SaveDocument
{
    private const string FILE_EXTENSION = ".bin";
    private const string TAG_VERSION = "Version";
    private const string TAG_ROOT = "Root";

    private SaveObject _root = new SaveObject();

    public int Version { get; set; }

    public SaveObject Root
    {
        get { return _root; }
    }

    public bool Save(string path)
    {
        try
        {
            File.WriteAllBytes(path + FILE_EXTENSION, AsByteArray(null));
            return true;
        }
        catch (IOException)
        {
            return false;
        }
        catch (UnauthorizedAccessException)
        {
            return false;
        }
    }

    public static SaveDocument Load(string path)
    {
        string fileName = path + FILE_EXTENSION;
        return File.Exists(fileName) ? LoadFromBinaryArray(File.ReadAllBytes(fileName)) : null;
    }

    public byte[] AsByteArray(Encoding encoding)
    {
        SaveObject document = new SaveObject();
        document[TAG_VERSION] = Version;
        document[TAG_ROOT] = _root;

        MemoryStream stream = new MemoryStream();
        using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true }))
        {
            document.Write(writer);
        }
        byte[] bytes = stream.ToArray();
        return encoding == null ? bytes : Encoding.Convert(Encoding.UTF8, encoding, bytes);
    }

    public static SaveDocument LoadFromBinaryArray(byte[] data)
    {
        try
        {
            string text = data == null ? string.Empty : Encoding.UTF8.GetString(data).TrimStart('\uFEFF');
            using (JsonDocument json = JsonDocument.Parse(text))
            {
                SaveObject document = SaveValue.Read(json.RootElement) as SaveObject;
                SaveObject root = document == null ? null : document[TAG_ROOT] as SaveObject;
                if (root == null)
                {
                    return null;
                }
                SaveDocument result = new SaveDocument();
                result.Version = (int)document[TAG_VERSION];
                result._root = root;
                return result;
            }
        }
        catch (JsonException)
        {
            return null;
        }
    }
}
