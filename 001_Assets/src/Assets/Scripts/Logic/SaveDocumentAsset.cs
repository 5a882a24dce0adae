using System.Text;
using UnityEngine;

public class SaveDocumentAsset : ScriptableObject
{
    public string content;

    public SaveDocument Document
    {
        get { return content == null ? null : SaveDocument.LoadFromBinaryArray(Encoding.UTF8.GetBytes(content)); }
    }
}
