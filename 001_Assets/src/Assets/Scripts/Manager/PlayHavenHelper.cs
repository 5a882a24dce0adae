using Zenmetor.Plugins.AAds;

public class PlayHavenHelper
{
    private const string FAIL_MISSION_PREFIX = "fail_mission_";

    private bool _missionFailed;
    private bool _socialPointsMaxReported;
    private string _leaderColor;

    public void Init()
    {
    }

    public void Destroy()
    {
    }

    public void Update()
    {
    }

    public void AddPlacement(string[] placement)
    {
        AAds.PlayHaven.ContentRequest(placement[0], placement[1] == "true");
    }

    private void AddPlacement(string placement)
    {
        AddPlacement(new string[] { placement, "false" });
    }

    public void OnFailMission(string placement)
    {
        if (placement.StartsWith(FAIL_MISSION_PREFIX))
        {
            _missionFailed = true;
        }
    }

    public void OnFinishCombat(string combatId)
    {
        if (!_missionFailed)
        {
            AddPlacement("mission_complete_" + combatId);
        }
        _missionFailed = false;
    }

    public void OnLevelUp(int level)
    {
        AddPlacement("level_up_" + level);
    }

    public void OnFinishedSpecialDungeon(CombatRules.CombatMode mode, CardHouse house)
    {
        if (mode == CombatRules.CombatMode.PVE && house != null && house.data.map.special)
        {
            AddPlacement("special_dungeon_finished_" + house.data.map.id);
        }
    }

    public void OnSocialPointsAdd(int points)
    {
        bool max = points >= GameManager.instance.consts.maxSocialPoints;
        if (max && !_socialPointsMaxReported)
        {
            AddPlacement("social_points_max");
        }
        _socialPointsMaxReported = max;
    }

    public void OnPurchaseCard()
    {
    }

    public void OnEvolveCard()
    {
        AddPlacement("card_evolved");
    }

    public void OnTrainCard()
    {
        AddPlacement("card_trained");
    }

    public void PlayhavenLeaderColor(CardGangster leader)
    {
        if (leader == null || leader.data.color == null || leader.data.color.id == _leaderColor)
        {
            return;
        }
        _leaderColor = leader.data.color.id;
        AddPlacement("leader_color_" + _leaderColor);
    }

    public void PurchaseInitiatedHandler(string id)
    {
        GameManager.instance.SendMessage("onPlayHavenShouldMakePurchase", id);
    }
}
