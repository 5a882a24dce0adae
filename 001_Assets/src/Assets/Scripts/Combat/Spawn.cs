/*
 * Spawn point that adds gizmo scale and colour fields to its base.
 */
using UnityEngine;
using System.Xml.Serialization;

[XmlRoot("spawn")]
public class Spawn : CombatMonoBehaviourVisual {
    public float GizmoScale = 4;
    public float CubeScale = 0.2f;
    public Color color = Color.gray;
}
