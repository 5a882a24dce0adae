/*
 * Shows a leaderboard entry. SetData reads the leader id, leader level, ability level and player
 * level from the score record and builds a leader card for the card view created in Awake. It then
 * fills in the nick, place, level and formatted points. The three level entries are unboxed as
 * int, so a value stored as another type throws InvalidCastException.
 */
using System.Security.Policy;
using UnityEngine;
using Zenmetor.Localization;

public class WindowScoreDescription : WindowExpandedDescription
{
    public SpriteText textUserName;
    public SpriteText textPlace, textRank, textLBPoints;
    public GameObject pvtCard;

    private CardGangsterView _cardView;

    void Awake()
    {
        _cardView = CreatePrefab<CardGangsterView>("CardGangsterView", pvtCard.transform);
    }

    public void SetData(ScoreRecord score, int index, int lbPoints)
    {
        string leaderID = (string)score.scores["leader_id"];
        int leaderLevel = (int)score.scores["leader_level"];
        int leaderAbilityLevel = (int)score.scores["ability_level"];
        int profileLevel = (int)score.scores["player_level"];

        CardGangster leaderCard = CardGangster.CreateGangsterCard(leaderID, leaderLevel, 0, leaderAbilityLevel, 0);

        _cardView.SetData(leaderCard);

        textUserName.Text = score.user.uniqueNick;
        textPlace.Text = Strings.GetStringFormat("IDS_TEXTS_LB_PLACE", index);
        textRank.Text = Strings.GetStringFormat("IDS_TEXTS_STATUS_BAR_LVL", profileLevel);

        textLBPoints.Text = Utils.ToStringLP(lbPoints);
       
    }
}
