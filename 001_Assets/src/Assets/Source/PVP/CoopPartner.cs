/*
 * Describes a possible co-op partner: identity, player level, leader gangster card, relation to
 * the local player and last play time. One constructor reads these values from a ScoreRecord's
 * scores dictionary. Each reader falls back to a default when the record, the dictionary or the
 * key is missing. The other constructor takes the values directly.
 */
using UnityEngine;
using System;

public class CoopPartner
{
    private int _playerLevel;
    private CardGangster _card;
    private Relation _relation;
    private UserIdentity _user;
    private DateTime _lastPlayed;


    /// <summary>
    /// A leader card is built only when there is a non-empty leader id and a positive level. A card
    /// whose data has isEvoMaterial set is discarded, which leaves the partner without a leader.
    /// </summary>
    public CoopPartner(ScoreRecord sr, Relation r) {
        _card = null;
        _playerLevel = 0;
        _user = null;
 
        String leaderID = GetLeaderID(sr);
        int leaderLevel = GetLeaderLevel(sr);

        if (leaderID != null && leaderID.Length > 0 && leaderLevel > 0) {
            _card = CardGangster.CreateGangsterCard(leaderID, leaderLevel, 0, GetAbilityLevel(sr), 0);
            if (_card != null && _card.data.isEvoMaterial) {
                _card = null;
            }
        }

        SetLevel(sr);
        SetUser(sr);
        SetLastPlayed(sr);

        _relation = r;
        
        this.GetLastPlayedStr();

    }

    public CoopPartner(int gamespyid, String name, int level, CardGangster leadercard, Relation r, DateTime lastPlayed) {
        _user = new UserIdentity(gamespyid, name);
        _card = leadercard;
        _relation = r;
        _playerLevel = level;
        _lastPlayed = lastPlayed;
    }

    private void SetUser(ScoreRecord scoreRecord) {
        if (scoreRecord != null && scoreRecord.user != null) {
            _user = scoreRecord.user;
        } else {
            _user = null;
        }
    }

    private void SetLevel(ScoreRecord scoreRecord) {
        if (scoreRecord != null && scoreRecord.scores != null && scoreRecord.scores.ContainsKey("player_level")) {
            // The unboxing cast expects the stored value to be an int; any other boxed type throws
            // InvalidCastException.
            _playerLevel = (int)scoreRecord.scores["player_level"];
        } else {
            _playerLevel = 0;
        }
    }

    private String GetLeaderID(ScoreRecord scoreRecord) {
        if (scoreRecord != null && scoreRecord.scores != null && scoreRecord.scores.ContainsKey("leader_id")) {
            return scoreRecord.scores["leader_id"].ToString();
        } else {
            return null;
        }
    }

    private int GetLeaderLevel(ScoreRecord scoreRecord) {
        // The level is read only when the stored value is boxed as an int; any other type gives 0,
        // and then no card is created.
        if (scoreRecord != null && scoreRecord.scores != null && scoreRecord.scores.ContainsKey("leader_level") &&
            ((Type)scoreRecord.scores["leader_level"].GetType()) == typeof(int)) {
            return (int)scoreRecord.scores["leader_level"];
        } else {
            return 0;
        }
    }

    private int GetAbilityLevel(ScoreRecord scoreRecord) {        
        if (scoreRecord != null && scoreRecord.scores != null && scoreRecord.scores.ContainsKey("ability_level") &&
            ((Type)scoreRecord.scores["ability_level"].GetType()) == typeof(int))
        {
            return (int)scoreRecord.scores["ability_level"];
        }
        else
        {
            // A missing or non-int ability level defaults to 1, not 0.
            return 1;
        }
    }

    public Relation GetRelation() {
        return _relation;
    }

    public CardGangster GetLeaderCard() {
        return _card;
    }

    public int GetPlayerLevel() {
        return _playerLevel;
    }

    public String GetPlayerName() {
        if (_user != null) {
            return _user.uniqueNick;
        } else {
            return null;
        }
    }

    public UserIdentity GetUserIdentity() {
        return _user;
    }

    private void SetLastPlayed(ScoreRecord scoreRecord)  {
        if (scoreRecord != null && scoreRecord.scores != null && scoreRecord.scores.ContainsKey("last_update_time")) {
            // DateTime.Parse uses the current culture and throws FormatException on text it cannot
            // parse. DateTime.MinValue marks an unknown time.
            _lastPlayed = System.DateTime.Parse(scoreRecord.scores["last_update_time"].ToString());
        } else {
            _lastPlayed = DateTime.MinValue;
        }
    }

    public DateTime GetLastPlayed() {
        return _lastPlayed;
    }

    /// <summary>
    /// Returns empty when the server clock is not ready or the last play time is unknown; otherwise
    /// it gives a relative phrase measured against server time.
    /// </summary>
    public String GetLastPlayedStr() {
        if (GameSpyObject.Instance.GSTime.IsTimeReady() && _lastPlayed != DateTime.MinValue)
        {
            return Utils.TimeAgoAsString(_lastPlayed, GameSpyObject.Instance.GSTime.GetTime());
        }
        else
        {
            return String.Empty;
        }
    }
}
