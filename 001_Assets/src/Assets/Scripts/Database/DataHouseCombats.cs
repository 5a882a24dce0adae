/*
 * Serializable wrapper over a DataCombat array that exposes indexing, Length and enumeration, each
 * passed straight to the array, so a null combats array fails on every access.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class DataHouseCombats : IEnumerable
{
    public DataCombat[] combats;

    #region IEnumerable

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    #endregion

    public DataCombat this[int id]{
        get{
            return combats[id];
        }
        set{
            combats[id] = value;
        }
    }

    public int Length{
        get{
            return combats.Length;
        }
    }

    public IEnumerator GetEnumerator()
    {
        return combats.GetEnumerator();
    }
}
