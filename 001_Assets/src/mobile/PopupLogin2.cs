/*
 * An empty window class that only inherits WindowBase behaviour.
 */
using UnityEngine;

public class PopupLogin2 : WindowBase
{

}
