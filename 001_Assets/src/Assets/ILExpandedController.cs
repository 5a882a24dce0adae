/*
 * Base for list rows that store their index and pass it to actionExpand from OnExpand; a row set
 * up as expanded deactivates its whole object tree.
 */
using UnityEngine;

public class ILExpandedController : MonoBehaviour {
    
    public System.Action<int> actionExpand;
    private int _index;
    
    public virtual void SetData(int index, bool expanded) {
        _index = index;
        if (expanded) {
            gameObject.SetActiveRecursively(false);
        }
    }
    
    public virtual void ReleaseData() {
    }
    
    protected void OnExpand() {
        if (actionExpand != null) {
            actionExpand(_index);
        }
    }
}
