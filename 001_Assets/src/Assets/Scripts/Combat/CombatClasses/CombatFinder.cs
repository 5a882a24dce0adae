/*
 * Holds per-side arrays of combat participants and their scene objects, and answers lookup queries
 * against them. CombatScene allocates, for each of the two sides, arrays sized by
 * CombatSpawner.gangstersNumber for gangsters, their visuals, spawns and weapon visuals.
 * CombatFinder needs Init before any query, since every method reads _scene or _post. Direct
 * lookups index the scene arrays by side and slot. Pattern queries pass a fresh array or list
 * through _post.MessageToGangsters and read the answer back from it after the call.
 * SetPositionIndexesByWave chooses which spawn point the position getters return.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class CombatScene
{
    /// <summary>
    /// Indexed first by side and then by slot; a null entry means no gangster is stored in that
    /// slot.
    /// </summary>
    public Gangster[][] gangsters = new Gangster[2][];
    public CombatMonoBehaviour[][] gangsterVisuals = new CombatMonoBehaviour[2][];
    public CombatMonoBehaviour[][] gangsterSpawns = new CombatMonoBehaviour[2][];
    public CombatMonoBehaviour[][] weaponVisuals = new CombatMonoBehaviour[2][];

    public CombatScene()
    {
        // Both sides are filled here, and the finder later indexes sides as 0 and 1 (and as 1 -
        // side), so the two side ids must be exactly those indexes.
        InitObjects(CombatSpawner.enemySide);
        InitObjects(CombatSpawner.ourSide);
    }

    void InitObjects(int sideId)
    {
        gangsterVisuals[sideId] = new CombatMonoBehaviour[CombatSpawner.gangstersNumber];
        gangsters[sideId] = new Gangster[CombatSpawner.gangstersNumber];
        gangsterSpawns[sideId] = new CombatMonoBehaviour[CombatSpawner.gangstersNumber];
        weaponVisuals[sideId] = new CombatMonoBehaviour[CombatSpawner.gangstersNumber];
        // Array creation already fills these slots with null, so the loop only restates the empty
        // starting state.
        for (int i = 0; i < CombatSpawner.gangstersNumber; ++i)
        {
            gangsterVisuals[sideId][i] = null;
            gangsters[sideId][i] = null;
            gangsterSpawns[sideId][i] = null;
        }
    }
}

public class CombatFinder: MonoBehaviour {
    CombatScene _scene;
    CombatPost _post;
    Combat _combat;

    /// <summary>
    /// -1 means enemies spawn at bornPoints[0]; 0 or 1 selects a wavePoints entry in
    /// GetSpawnPosition.
    /// </summary>
    int _enemyBornPositionIndex = -1;
    /// <summary>
    /// Index into each spawn's wavePoints, used by GetGangsterSpawnPoint and therefore by
    /// GetWavePosition and GetAttackPosition.
    /// </summary>
    int _wavePositionIndex = 0;
    /// <summary>
    /// Reused buffer for FindNumber; it is cleared on each call so counts from earlier queries
    /// don't add up.
    /// </summary>
    List<Gangster> _objects = new List<Gangster>();

    public void Init(CombatScene scene, CombatPost post, Combat combat) {
        _scene = scene;
        _combat = combat;
        _post = post;
    }

    public void SetPositionIndexesByWave(int wave, bool isLastWave)
    {
        // Worked cases: wave 0 gives wave index 0 and born index 0; a later wave that is the last
        // gives 1 and 1; any other wave gives 0 and -1, so enemies then use bornPoints[0].
        _wavePositionIndex = wave != 0 && isLastWave ? 1 : 0;
        _enemyBornPositionIndex = -1;
        if (wave == 0)
        {
            _enemyBornPositionIndex = 0;
        }
        if (wave != 0 && isLastWave)
        {
            _enemyBornPositionIndex = 1;
        }
    }

    public bool AreGangsters(int side, bool alive) {
        // n[0] starts at 0 and is read back after the message, so the result is true only if the
        // handlers raised it above zero.
        int[] n = new int[1];
        _post.MessageToGangsters(alive ? "OnLookAlive" : "OnLookAny", side, n);
        return n[0] > 0 ? true : false;
    }

    public bool AreResurectingGangsters() {
        // Starts as false and is read back after the message; no side argument is passed here.
        object[] n = new object[] {false};
        _post.MessageToGangsters("OnLooksResurectingGangster", n);
        return (bool)n[0];
    }

    public List<Gangster> FindAll(int side, string pattern) {
        List<Gangster> gangsters = new List<Gangster>();
        // A side of -1 selects the overload that takes no side; any other value is passed on as
        // the side.
        if (side != -1) {
            _post.MessageToGangsters(pattern, side, gangsters);
        } else {
            _post.MessageToGangsters(pattern, gangsters);
        }
        return gangsters;
    }

    /// <summary>
    /// Collects slots on combat.side that have no Gangster object but do have a deck card and are
    /// marked dead by the combat; Selector uses these to show dead icons.
    /// </summary>
    public List<int> FindDeadIds(Combat combat) {
        List<int> res = new List<int>();
        for (int scenId = 0; scenId < CombatSpawner.gangstersNumber; ++scenId) {
            Gangster g = GetGangster(combat.side, scenId);

            if (!g && combat.GetCardGangsterFromDeck(combat.side, scenId) != null && combat.IsDead(combat.side, scenId)) {
                res.Add(scenId);
            }
        }
        return res;
    }

    public int FindNumber(int side, string pattern) {
        _objects.Clear();
        if (side != -1) {
            _post.MessageToGangsters(pattern, side, _objects);
        } else {
            _post.MessageToGangsters(pattern, _objects);
        }
        return _objects.Count;
    }

    /// <summary>
    /// objects[0] starts at -1 and stays there if no handler writes an index; the unbox to int
    /// needs any written value to be a boxed int.
    /// </summary>
    public int FindIndexOf(int side, string pattern) {
        object[] objects = { -1 };
        if (side != -1) {
            _post.MessageToGangsters(pattern, side, objects);
        } else {
            _post.MessageToGangsters(pattern, objects);
        }
        return (int)objects[0];
    }

    public int FindTarget(Gangster seeker, int side, string pattern) {
        return FindTarget(seeker, side, null, pattern, 0f);
    }

    /// <summary>
    /// Returns a slot index on side, or -1. Each pattern seeds an object array with a starting best
    /// value, the current index and extra flags, sends it through _post, and reads the chosen index
    /// back from slot 1. Patterns not listed fall through and return -1.
    /// </summary>
    public int FindTarget(Gangster seeker, int side, List<Gangster> ignoreList, string pattern, float param) {
        int to = -1;
        switch (pattern) {
        case "opposite":
            if (seeker == null) {
                return to;
            }
            // opposite prefers the gangster in the seeker's own slot on the target side if it
            // exists, is alive and is not the seeker; otherwise it asks the handlers for a
            // replacement and reads slot 0.
            Gangster enemyOpposite = _scene.gangsters[side][seeker.SceneId];
            if (enemyOpposite && enemyOpposite.Health > 0 && enemyOpposite != seeker) {
                to = seeker.SceneId;
                return to;
            }
            object[] opposite = { -1, seeker };
            _post.MessageToGangsters("OnLooksTarget", side, opposite);
            to = (int)opposite[0];
            break;
        case "random":
            // random draws slots until one holds a living gangster. The counter reaches 100 on the
            // 100th draw, which is then dropped for -1, so a side with no survivors ends after 99
            // tested draws.
            int cycleCounter = 0;
            while (to == -1 || (_scene.gangsters[side][to] == null || _scene.gangsters[side][to].Health <= 0)) {
                to = UnityEngine.Random.Range(0, CombatSpawner.gangstersNumber);
                ++cycleCounter;
                if (cycleCounter > 99) {
                    to = -1;
                    break;
                }
            }
            break;
        case "lowestHPForColor":
            if (seeker == null) {
                return to;
            }
            // Seeded with float.MaxValue so any real value compares lower; the seeker's color
            // travels in slot 2.
            object[] lowestHPForColor = { float.MaxValue, to, seeker.color };
            _post.MessageToGangsters("OnLooksLowestHPForColor", side, lowestHPForColor);
            to = (int)lowestHPForColor[1];
            break;
        case "lowestHP":
            object[] lowestHP = { int.MaxValue, to };
            _post.MessageToGangsters("OnLooksLowestHPTarget", side, ignoreList, lowestHP);
            to = (int)lowestHP[1];
            break;
        case "highestDamageWithCounterLess":
            // param is truncated to int, so 2.7 becomes 2, and carried in slot 2.
            object[] highestDamageWithCounterLess = { float.MinValue, to, (int)param};
            _post.MessageToGangsters("OnLooksHighestDamageTargetWithCounterLess", side, highestDamageWithCounterLess);
            to = (int)highestDamageWithCounterLess[1];
            break;
        case "highestDamage":
            object[] highestDamage = { float.MinValue, to };
            _post.MessageToGangsters("OnLooksHighestDamageTarget", side, ignoreList, highestDamage);
            to = (int)highestDamage[1];
            break;
        case "lowestDamage":
            // lowestDamage and lowestDamageIdler send the same message through the inverted
            // dispatch and differ only in the third flag, false here and true below.
            object[] lowestDamage = { float.MaxValue, to, false };
            _post.MessageToGangstersInverted("OnLooksLowestDamageTarget", side, ignoreList, lowestDamage);
            to = (int)lowestDamage[1];
            break;
        case "lowestDamageIdler":
            object[] lowestDamageIdler = { float.MaxValue, to, true };
            _post.MessageToGangstersInverted("OnLooksLowestDamageTarget", side, ignoreList, lowestDamageIdler);
            to = (int)lowestDamageIdler[1];
            break;
        case "bestTargetWithoutRetargeting":
            if (seeker == null) {
                return to;
            }
            // The three best-target variants share one message and array layout; they differ only
            // in slot 4 (false only here) and slot 7 (false only for bestTargetWithoutCovers).
            object[] bestTargetWithoutRetargeting = { string.Empty, to, seeker, int.MinValue, false, int.MaxValue, false, true };
            _post.MessageToGangsters("OnLooksBestTarget", side, bestTargetWithoutRetargeting);
            to = (int)bestTargetWithoutRetargeting[1];
            break;
        case "bestTarget":
            if (seeker == null) {
                return to;
            }
            object[] bestTarget = { string.Empty, to, seeker, int.MinValue, true, int.MaxValue, false, true };
            _post.MessageToGangsters("OnLooksBestTarget", side, bestTarget);
            to = (int)bestTarget[1];
            break;
        case "bestTargetWithoutCovers":
            if (seeker == null) {
                return to;
            }
            object[] bestTargetWithoutCovers = { string.Empty, to, seeker, int.MinValue, true, int.MaxValue, false, false };
            _post.MessageToGangsters("OnLooksBestTarget", side, bestTargetWithoutCovers);
            to = (int)bestTargetWithoutCovers[1];
            break;
        case "goodTarget":
            if (seeker == null) {
                return to;
            }
            object[] goodTarget = { seeker, to};
            _post.MessageToGangsters("OnLooksGoodTarget", side, goodTarget);
            to = (int)goodTarget[1];
            break;
        }

        return to;
    }

    public Gangster GetGangster(int sceneSide, int id) {
        // -1 maps to null instead of indexing; any other id must lie within the side's array or
        // the indexing throws.
        return id == -1 ? null : _scene.gangsters[sceneSide][id];
    }

    /// <summary>
    /// Treats id as an ordinal among occupied slots and skips empty ones. Example: slots [null, A,
    /// null, B] with id 1 return B; an id past the last occupied slot returns null.
    /// </summary>
    public Gangster GetNextGangster(int sceneSide, int id) {
        foreach (Gangster gangster in _scene.gangsters[sceneSide]) {
            if (gangster) {
                if (id == 0) {
                    return gangster;
                }
                --id;
            }
        }
        return null;
    }

    public GangsterVisual GetVisual(int sceneSide, int id) {
        return id == -1 ? null : (GangsterVisual)_scene.gangsterVisuals[sceneSide][id];
    }

    /// <summary>
    /// Picks the occupied visual slot nearest to id by index distance; the strict comparison keeps
    /// the lower index on a tie, so id 2 with visuals at 0 and 4 returns slot 0.
    /// </summary>
    public GangsterVisual GetNearestVisual(int sceneSide, int id) {
        float l = float.MaxValue;
        GangsterVisual rVisual = null;
        for (int i = 0; i < CombatSpawner.gangstersNumber; ++i) {
            if (_scene.gangsterVisuals[sceneSide][i] && l > Mathf.Abs(id - i)) {
                l = Mathf.Abs(id - i);
                rVisual = (GangsterVisual)_scene.gangsterVisuals[sceneSide][i];
            }
        }
        return rVisual;
    }

    /// <summary>
    /// Scans side 0 before side 1 and returns the first match, so duplicate names resolve to the
    /// lower side and slot.
    /// </summary>
    public Gangster FindGangster(string name) {
        for (int side = 0; side < 2; ++side) {
            for (int id = 0; id < CombatSpawner.gangstersNumber; ++id) {
                if (_scene.gangsters[side][id] && _scene.gangsters[side][id].Name == name) {
                    return _scene.gangsters[side][id];
                }
            }
        }
        return null;
    }

    public Vector3 GetSpawnPosition(int sceneSide, int id) {
        GangsterSpawn spawn = (GangsterSpawn)_scene.gangsterSpawns[sceneSide][id];
        // Enemies spawn at a wave point once SetPositionIndexesByWave has set a born index; our
        // side and the -1 case use the first born point.
        if (sceneSide == CombatSpawner.enemySide && _enemyBornPositionIndex != -1)
        {
            return spawn.wavePoints[_enemyBornPositionIndex].transform.position;
        }

        return spawn.bornPoints[0].transform.position;
    }

    public Vector3 GetWavePosition(int sceneSide, int id) {
        return GetGangsterSpawnPoint(sceneSide, id).transform.position;
    }

    public Vector3 GetAttackPosition(int sceneSide, int id) {
        // With k at 0 the blend reduces to the gangster's own wave point; raising k moves the
        // result along the line toward the same slot on the opposite side.
        float k = 0f;
        return (1f - k) * GetGangsterSpawnPoint(sceneSide, id).transform.position + k * GetGangsterSpawnPoint(1 - sceneSide, id).transform.position;
    }

    public Spawn GetGangsterSpawnPoint(int sceneSide, int id) {
        // Returns null for id -1 or an empty spawn slot; otherwise the wave point chosen by
        // _wavePositionIndex.
        return id == -1 || _scene.gangsterSpawns[sceneSide][id] == null ?
            null : ((GangsterSpawn)_scene.gangsterSpawns[sceneSide][id]).wavePoints[_wavePositionIndex];
    }

    public Gangster GetOpponent(Gangster seeker) {
        // OpponentId indexes the opposite side, found as 1 - SceneSide.
        if (seeker.OpponentId != -1) {
            return _scene.gangsters[1 - seeker.SceneSide][seeker.OpponentId];
        }
        return null;
    }
}
