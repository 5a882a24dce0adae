/*
 * Fetches co-op partners from the player data table, filters them, and hands them out in picked
 * batches. RequestCoopPartners only sets a flag. The next Update queues a scores-around query on
 * player level, and a later Update reads the result, drops entries without a leader card as well
 * as the player and friends, and returns to idle. GetRandomCoopPartners shuffles the cached list
 * and fixes one selection, which it returns until RegisterRandomPartnerUsage removes the used
 * partners and queries again once too few remain.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenmetor.GameSpy;
using System;

public class MatchmakingManager {

    /// <summary>
    /// Columns fetched for each candidate partner.
    /// </summary>
    readonly string[] COOP_PARTNER_FIELDS = new string[] { "player_name",
                                                          "player_level",
                                                          "leader_id",
                                                          "leader_level",
                                                          "ability_level",
                                                          "last_update_time" };
    
    List<ScoreRecord> _coopPartners;
    /// <summary>
    /// Selection reused by every GetRandomCoopPartners call until cleared; slots that could not be
    /// filled stay null.
    /// </summary>
    ScoreRecord[] _pickedCoopPartners;
    /// <summary>
    /// Set by RequestCoopPartners and cleared when the query ends; while it is set in idle, Update
    /// queues a search.
    /// </summary>
    bool _coopPartnersRequested;

    enum MatchMakingState {
        STATE_IDLE,
        STATE_GETTING_COOP_PARTNERS
    }

    GameSpyObject.QueuedRequest _opponentsQR;
    ScoreRecord _ownGeneralScore;

    MatchMakingState _mState = MatchMakingState.STATE_IDLE;
    public MatchmakingManager() {
        Reset();
    }

    /// <summary>
    /// Drops the cached partners and the pending request handle, and returns to idle so a request
    /// in flight is no longer polled.
    /// </summary>
    public void Reset() {
        _coopPartners = null;
        _pickedCoopPartners = null;
        _mState = MatchMakingState.STATE_IDLE;
        _coopPartnersRequested = false;
        _opponentsQR = null;
    }

    public void Update() {
        switch(_mState) {
            case MatchMakingState.STATE_IDLE:
                if(_coopPartnersRequested) {
                    QueueCoopPartnersSearch();
                }
                break;

            case MatchMakingState.STATE_GETTING_COOP_PARTNERS:
                // Polled each frame until the queued request reports it has finished.
                if(_opponentsQR.finished) {
                    QueryScoresAroundRequest request = (QueryScoresAroundRequest)_opponentsQR.request;
                    if(request.status == Request.RequestStatus.Failure) {
                        string details = "ScoresAround:" + request.failureCode + " (get opponents tourn)";
                        // A failure is reported as a critical network error and clears the flag,
                        // so no new search starts until another request is made.
                        GameManager.instance.OnCriticalNetworkError(ErrorCodes.Code.GET_PARTNERS_FAILURE, request.failureCode, details);
                        _coopPartnersRequested = false;
                        _mState = MatchMakingState.STATE_IDLE;

                    } else if(request.status == Request.RequestStatus.Success) {
                        _coopPartners = new List<ScoreRecord>(request.scoreRecords);
                        Helpers.LogToConsoleAndFileAsDev("MMManager: got " + _coopPartners.Count + " coop partners");

                        // Removals are collected first and applied after the loop, because
                        // removing entries while indexing the same list would skip some.
                        ScoreRecord[] toRemoveSR = new ScoreRecord[_coopPartners.Count];
                         int removeArrayIdx = 0;
                        if(_coopPartners != null || _coopPartners.Count > 0) {
                            for(int i = 0; i < _coopPartners.Count; i++) {
                                int gamespyId = _coopPartners[i].user.gamespyId;
                                // The wrapper is built only to test for a leader card; entries
                                // without one are dropped.
                                CoopPartner aux = new CoopPartner(_coopPartners[i], Relation.EXPLORER);
                                if(aux.GetLeaderCard() == null) {
                                     toRemoveSR[removeArrayIdx] = _coopPartners[i];
                                     removeArrayIdx++;
                                } else if(gamespyId == GameSpyObject.Instance.PVPDataManager.OwnRecord.user.gamespyId || 
                                          (!GameSpyUtils.IsUserAGuest() && GameSpyObject.Instance.FriendsManager.IsUserAFriend(gamespyId))) {
                                    // The player's own record is also dropped, and so are friends
                                    // when the user is not a guest.
                                    toRemoveSR[removeArrayIdx] = _coopPartners[i];
                                    removeArrayIdx++;
                                }
                            }
                        }

                        // Unused slots at the end of the array are null and are skipped.
                        foreach(ScoreRecord sc in toRemoveSR) {
                            if(sc != null) {
                                _coopPartners.Remove(sc);
                            }
                        }

                        toRemoveSR = null;

                        _coopPartnersRequested = false;
                        _mState = MatchMakingState.STATE_IDLE;
                    }
                }

                break;
        }
    }

    public void RequestCoopPartners() {
        _coopPartnersRequested = true;
    }

    private void QueueCoopPartnersSearch() {
        string levelField = "player_level";

        // Writes the current profile level into the own record so the query centers on it.
        if (!(GameSpyObject.Instance.PVPDataManager.OwnRecord.scores.ContainsKey("player_level"))) {
            GameSpyObject.Instance.PVPDataManager.OwnRecord.scores.Add("player_level", GameManager.instance.profile.level);
        } else {
            // Players' level may be different from the one in keylist like when PreUpdateHack for items and cash is being called.
            GameSpyObject.Instance.PVPDataManager.OwnRecord.scores["player_level"] = GameManager.instance.profile.level;
        }

        QueryScoresAroundRequest.Position pos = QueryScoresAroundRequest.Position.Around;

        if(GameSpyObject.Instance.GSTime.IsTimeReady()) {
            // Expired recent partners are cleared only when server time is known.
            GameManager.instance.profile.recentPartners.ClearExpired(GameSpyObject.Instance.GSTime.GetTime());
        }

        // Excludes banned players, players without a leader, the guest name and the player's own
        // id, and requires leader_id to contain "Tier".
        string queryRequest = "is_banned= 'false' and leader_level>0 and leader_id!='' " +
                              "and is_banned='false' and player_name!='" + GameManager.instance.multiplayerConsts.GUEST_NAME + 
                              "' and leader_id like '%Tier%' and ownerid != " + GameSpyObject.Instance.PVPDataManager.OwnRecord.user.gamespyId;

        // Asks for NUM_OF_COOP_PARTNERS_TO_QUERY records around the player's level, sorted by
        // level descending.
        QueryScoresAroundRequest qsar = new QueryScoresAroundRequest(GameSpyObject.GameSpy,
                                                    "player_data_and",
                                                    COOP_PARTNER_FIELDS,
                                                    GameSpyObject.Instance.PVPDataManager.OwnRecord.scores[levelField],
                                                    GameManager.instance.multiplayerConsts.NUM_OF_COOP_PARTNERS_TO_QUERY,
                                                    pos,
                                                    levelField,
                                                    QueryScoresAroundRequest.SortOrder.Descend,
                                                    queryRequest);

        // The failure policy given to the queue depends on whether the tutorial step is empty.
        if (GameManager.instance.profile.Tutorialstep == string.Empty) {
            _opponentsQR = GameSpyObject.Instance.queueRequest(qsar, GameSpyObject.FailureAction.AUTO_RETRY_TNEN_RESTART);
        } else {
            _opponentsQR = GameSpyObject.Instance.queueRequest(qsar, GameSpyObject.FailureAction.RESTART);
        }

        // Entering this state makes Update poll _opponentsQR.
        _mState = MatchMakingState.STATE_GETTING_COOP_PARTNERS;
    }

    /// <summary>
    /// Returns null when no partners are cached. The result has num slots; if fewer non-friends are
    /// cached, the remaining slots stay null.
    /// </summary>
    public ScoreRecord[] GetRandomCoopPartners(int num) {
        if (_coopPartners == null || _coopPartners.Count == 0) {
            return null;
        }

        if (_pickedCoopPartners == null || _pickedCoopPartners.Length == 0) {

            // Swaps each position, from the end down to index 1, with a random index anywhere in
            // the list.
            for (int i = _coopPartners.Count - 1; i > 0; i--) {
                int j = UnityEngine.Random.Range(0, _coopPartners.Count);
                ScoreRecord swap = _coopPartners[i];
                _coopPartners[i] = _coopPartners[j];
                _coopPartners[j] = swap;
            }

            // Friends are skipped again here using their combat info, for non-guests only.
            List<ScoreRecord> friendsInfo = GameSpyObject.Instance.FriendsManager.GetFriendCombatInfo();
            _pickedCoopPartners = new ScoreRecord[num];
            for (int i = 0, j = 0; j < num && i < _coopPartners.Count; i++) {
                bool isFriend = false;
                if (!GameSpyUtils.IsUserAGuest()) {
                    foreach (ScoreRecord sr in friendsInfo) {
                        if ((sr.user.gamespyId) == (_coopPartners[i].user.gamespyId)) {
                            isFriend = true;
                        }
                    }
                }

                if (!isFriend) {
                    _pickedCoopPartners[j] = _coopPartners[i];
                    j++;
                }
            }
        }

        return _pickedCoopPartners;
    }

    public void ClearPickedCoopPartners()
    {
        _pickedCoopPartners = null;
    }

    /// <summary>
    /// Removes every cached partner whose id matches a picked one, clears the selection, and
    /// queries again when the cache falls below NUM_OF_COOP_PARTNERS_TO_SHOW.
    /// </summary>
    public void RegisterRandomPartnerUsage() {
        if (_pickedCoopPartners == null) {
            return;
        }

        ScoreRecord[] toRemove = new ScoreRecord[_pickedCoopPartners.Length];
        int removeArrayIdx = 0;

        for (int i = 0; i < _coopPartners.Count; i++) {
            for (int j = 0; j < _pickedCoopPartners.Length; j++) {
                Helpers.LogToConsoleAndFileAsDev("coop at " + i + ", picked at " + j);
                // Null slots in the selection are skipped so unfilled picks never match.
                if (_pickedCoopPartners[j] != null && _coopPartners[i].user.gamespyId == _pickedCoopPartners[j].user.gamespyId) {
                    toRemove[removeArrayIdx] = _coopPartners[i];
                    removeArrayIdx++;
                }
            }
        }

        foreach(ScoreRecord sc in toRemove) {
            if(sc != null) {
                _coopPartners.Remove(sc);
            }
        }

        toRemove = null;

        ClearPickedCoopPartners();
        RequestCoopPartnersIfNeeded();
    }

    private void RequestCoopPartnersIfNeeded() {
        // Queues the search directly instead of through the flag, unless a flagged request is
        // already pending. Setting the cache to null first makes GetRandomCoopPartners return null
        // until the new result arrives.
        if (_coopPartners == null || _coopPartners.Count < (GameManager.instance.multiplayerConsts.NUM_OF_COOP_PARTNERS_TO_SHOW)) {
            if (!_coopPartnersRequested) {
                _coopPartners = null;
                QueueCoopPartnersSearch();
            }
        }
    }
}
