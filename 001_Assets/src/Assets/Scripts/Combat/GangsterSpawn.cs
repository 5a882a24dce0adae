/*
 * Spawn point that also holds a muzzle light and born and wave points.
 */
using System.Xml.Serialization;

[XmlRoot("gangster_spawn")]
public class GangsterSpawn : Spawn {
    public UnityEngine.Light    muzzleLight;
    public Spawn[]              bornPoints;
    public Spawn[]              wavePoints;
}
