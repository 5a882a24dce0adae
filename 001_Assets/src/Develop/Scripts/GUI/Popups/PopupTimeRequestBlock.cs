/*
 * Modal window that only creates a LoadingIndicator prefab under itself on Start.
 */
using UnityEngine;

public class PopupTimeRequestBlock : WindowModal
{

    public void Start()
    {
        CreatePrefab("LoadingIndicator", transform);
    }
}
