/*
 * Stores the result of the last PVP battle on a scene object, which is found lazily by its
 * GameObject name.
 */
using UnityEngine;

public class PVPBattleSession : MonoBehaviour
{
    public enum LastResult
    {
        UNDEFINED,
        LOSS,
        WIN
    }

    public LastResult lastGameResult;

    private static PVPBattleSession _instance = null;

    /// <summary>
    /// Returns null while no object named PVPBattleSession exists, and repeats the lookup on every
    /// access until one is found.
    /// </summary>
    public static PVPBattleSession Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = GameObject.Find("PVPBattleSession");
                if (go != null) {
                    _instance = GameObject.Find("PVPBattleSession").GetComponent<PVPBattleSession>();
                }
            }

            return _instance;
        }
    }
}
