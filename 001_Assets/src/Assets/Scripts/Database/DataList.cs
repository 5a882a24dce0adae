/*
 * A Data entry wrapping an array of Data items, with enumeration, Length and a read-only indexer
 * that all pass straight to the array.
 */
using System.Collections;

public class DataList : Data, IEnumerable
{
    public Data[] items;

    #region IEnumerable

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    #endregion

    public IEnumerator GetEnumerator()
    {
        return items.GetEnumerator();
    }

    public int Length
    {
        get
        {
            return items.Length;
        }
    }

    public Data this [int index]
    {
        get
        {
            return items[index];
        }
    }
}
