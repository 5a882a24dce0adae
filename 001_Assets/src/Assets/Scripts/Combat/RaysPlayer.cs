/*
 * Replays rays endlessly: each frame, every ray whose timer has run out is shown again, animated,
 * from ours[i] to enemies[i], matched by index.
 */
using UnityEngine;

[AddComponentMenu("Combat/RaysPlayer")]
public class RaysPlayer : MonoBehaviour {
    public GangsterRay[] _rays;
    public GangsterSpawn[] ours;
    public GangsterSpawn[] enemies;

    void Start () {
    }
	
	void Update () {
        int i = 0;
        foreach (GangsterRay ray in _rays) {
            if (ray && ray.TimeTillHide <= 0) {
                ray.Show(ours[i].transform.position, enemies[i].transform.position, true);
            }
            ++i;
        }
	}
}
