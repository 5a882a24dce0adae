using System.Collections.Generic;
using UnityEngine;

public class MaterialsStore
{
    private class Entry
    {
        public Material original;
        public Shader shader;
        public Color color;
        public Material material;
    }

    private List<Entry> _entries = new List<Entry>();

    public Material FindMaterial(Material source, Shader shader, Color color)
    {
        Material original = source;
        foreach (Entry entry in _entries)
        {
            if (entry.material == source)
            {
                original = entry.original;
                break;
            }
        }
        foreach (Entry entry in _entries)
        {
            if (entry.original == original && entry.shader == shader && entry.color == color)
            {
                return entry.material;
            }
        }

        Entry created = new Entry();
        created.original = original;
        created.shader = shader;
        created.color = color;
        created.material = new Material(original);
        created.material.name = original.name;
        if (shader != null)
        {
            created.material.shader = shader;
        }
        if (color != Color.black && created.material.HasProperty("_Color"))
        {
            created.material.SetColor("_Color", color);
        }
        _entries.Add(created);
        return created.material;
    }
}
