/*
 * Weapon data filled from a weapons table row. FillFromTable reads the clip size, animation name,
 * three shoot sounds and icon, and always reports success. The spawner selects a shoot sound by
 * volume index.
 */
using UnityEngine;
using System.Xml.Serialization;

[XmlRoot("weapon")]
public class Weapon : CombatMonoBehaviour, IFillableFromTable {
    public string animationName = "pistol";
    public string icon;
    public string[] shootSounds = new string[3];
    public int maxBullets       = 5;

    bool IFillableFromTable.FillFromTable(Table table) {
        // A fresh array means the sounds from an earlier fill are never kept.
        shootSounds = new string[3];
        maxBullets = table.GetIntValue("clip");
        animationName = table.GetValue("animation");
        shootSounds[0] = table.GetValue("shoot sound 1");
        shootSounds[1] = table.GetValue("shoot sound 2");
        shootSounds[2] = table.GetValue("shoot sound 3");
        icon = table.GetValue("Icon");
        return true;
    }

    public void Start() {
    }
}
