using System.Collections.Generic;
using UnityEngine;

public class MessageComparerByRecordId : IComparer<Message> 
{
    /// <summary>
    /// Orders by recordId ascending. A null on either side compares as equal.
    /// </summary>
    public int Compare(Message m1, Message m2)
    {
        // if at least one of the parameter is null, we'll just say it's not applicable
        if (m1 == null || m2 == null) {
            return 0;
        }

        // equal
        if (m1.recordId == m2.recordId) {
            return 0;
        }

        // m1 wins
        if (m1.recordId > m2.recordId) {
            return 1;
        }
        
        // m2 wins
        return -1;
    }
}
