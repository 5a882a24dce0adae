using System;
using UnityEngine;

public class AnimEventCatcher : MonoBehaviour
{
    public Action actionEvent1;

    private void Event1()
    {
        if (actionEvent1 != null)
        {
            actionEvent1();
        }
    }
}
