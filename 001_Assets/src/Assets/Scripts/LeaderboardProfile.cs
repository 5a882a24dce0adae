/*
 * Tracks the player's leaderboard scores for timed PvE events and decides which end-of-event and
 * checkpoint rewards to offer. Scores are kept in a list of Score objects, one per event.
 * InitOldScore seeds the list from stored table columns, and SetNewScore merges new values through
 * InsertScore using an add, replace or keep-higher rule. A per-frame state machine in Update waits
 * for server time, checks whether the previous event earned a reward, asks the server for the
 * player's rank, and then raises reward callbacks for the previous event and for reached
 * checkpoints of the current one. ApplyReward grants the money, stamps reward times in the profile
 * and clears the flag that holds further reward dialogs back.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using Zenmetor.GameSpy;
using Zenmetor.Localization;

public class LeaderboardProfile {

    /// <summary>
    /// Score names that SetNewScore accepts; IsValidScoreType rejects any name not in this array.
    /// </summary>
    public static string[] LB_SET = {  "weekly_regular_wins",
                                "weekly_won_as_helper",     //Weekly_Coop_Wins
                                "weekly_gang_xp_gained" };    //Weekly_gangWar_XpGained

    /// <summary>
    /// Column names for event scores and their timestamps; InitOldScore maps "event_score_1" to
    /// column 1 and every other name to column 2.
    /// </summary>
    public static string[] LB_TABLE_FIELDS = new string[] { "event_score_1", "event_score_2", "event_score_1_time", "event_score_2_time" };
    private float _checkEventsTimer = 0;

    /// <summary>
    /// Steps of the reward check run by Update. The constructor starts at waiting-for-server-time,
    /// and the flow ends in idle.
    /// </summary>
    private enum LBPState {
        LBP_IDLE,
        LBP_WAITING_FOR_SERVER_TIME,
        LBP_CHECKING_CURR_EVENT,
        LBP_CHECKING_PREV_EVENT_REWARD_ELIGIBILITY,
        LBP_GETTING_PREV_EVENT_RANK,
        LBP_CALC_PREV_EVENT_REWARD,
        LBP_CALC_CHECKPOINT_REWARD
    }

    /// <summary>
    /// How InsertScore merges an incoming value: add it, overwrite with it, or overwrite only when
    /// CompareValue says the stored value is smaller.
    /// </summary>
    public enum NewScoreAction {
        ADD,
        SUBSTITUTE,
        SUBSTITUTE_IF_HIGHER
    }

    private LBPState _lbpState;
    private List<Score> _lbScores;
    /// <summary>
    /// Raised with the previous event and one combined reward covering the tier, the medal and
    /// previous-event checkpoints.
    /// </summary>
    public Action<DataEvent, EventReward> NeedToRewardEventParticipation;
    public Action<DataEvent, EventReward> NeedToRewardEventCheckpoint;
    /// <summary>
    /// Set when a reward callback fires and cleared by ApplyReward. While it is set, both reward
    /// states of Update wait and EventRewardReady returns true, so only one reward dialog is open
    /// at a time.
    /// </summary>
    bool _rewardDialogInvoked = false;
    /// <summary>
    /// Handle to the rank query queued by RequestRank, polled by Update while in the rank-waiting
    /// state.
    /// </summary>
    private GameSpyObject.QueuedRequest _getRankRequest;
    /// <summary>
    /// Rank from the last successful query. GetReward uses it for medal tiers, and it is copied
    /// into every EventReward built here; it stays 0 until a query succeeds.
    /// </summary>
    private int _prevEventRank;

    public LeaderboardProfile() {
        _lbScores = new List<Score>();
        // Both callbacks get a subscriber here, and Update still checks them for null before
        // raising.
        NeedToRewardEventParticipation += Dialogs.ShowEventRewardDialog;
        NeedToRewardEventCheckpoint += Dialogs.ShowEventCheckpointRewardDialog;
        _lbpState = LBPState.LBP_WAITING_FOR_SERVER_TIME;

        // Plain assignment, so this replaces any handler previously set for event switches.
        GameManager.instance.pveEvent.NotifyEventSwitch = ManageEventMessage;
    }

    /// <summary>
    /// Advances at most one step per call. The rank-waiting state and both reward states stay put
    /// until the server answers or the open dialog's reward has been applied.
    /// </summary>
    public void Update() {
        switch (_lbpState) {
            case LBPState.LBP_WAITING_FOR_SERVER_TIME:
                // Eligibility and reward stamps compare against event dates and server time, so
                // nothing proceeds until the server clock is ready.
                if (GameSpyObject.Instance != null && GameSpyObject.Instance.GSTime.IsTimeReady()) {
                    _lbpState = LBPState.LBP_CHECKING_CURR_EVENT;
                }
                break;

            // Passes straight through to the eligibility check on the next frame.
            case LBPState.LBP_CHECKING_CURR_EVENT:
                _lbpState = LBPState.LBP_CHECKING_PREV_EVENT_REWARD_ELIGIBILITY;
                break;

            case LBPState.LBP_CHECKING_PREV_EVENT_REWARD_ELIGIBILITY:
                // Rank is requested only when a stored score exists for the previous event and
                // EligibleForEventReward passes. Otherwise the previous event is skipped and only
                // the current event's checkpoints are checked.
                Score prevEventScore = _lbScores.Find(x => x.ScoreType.IsIdentical(GameManager.instance.pveEvent.GetPreviousEvent()));
                if (prevEventScore != null && EligibleForEventReward()) {
                    RequestRank(prevEventScore, GameManager.instance.pveEvent.GetPreviousEvent());
                    _lbpState = LBPState.LBP_GETTING_PREV_EVENT_RANK;
                } else {
                    _lbpState = LBPState.LBP_CALC_CHECKPOINT_REWARD;
                }

                break;

            case LBPState.LBP_GETTING_PREV_EVENT_RANK:
                // A failure ends the flow in idle, so neither previous-event nor current
                // checkpoint rewards are offered by this instance. While the status is neither
                // failure nor success, the state is kept and polled again next frame.
                if (_getRankRequest.request.status == Request.RequestStatus.Failure) {
                    Helpers.LogToConsoleAndFileAsDev("reading failed: " + _getRankRequest.request.failureCode);
                    Helpers.LogToConsoleAndFileAsDev("details: " + _getRankRequest.request.failureDetails);
                    _lbpState = LBPState.LBP_IDLE;

                } else if (_getRankRequest.request.status == Request.RequestStatus.Success) {
                    // The queued request is the QueryUserRankRequest built in RequestRank, so this
                    // cast holds.
                    QueryUserRankRequest request = (QueryUserRankRequest)_getRankRequest.request;
                    _prevEventRank = request.userRank;
                    Helpers.LogToConsoleAndFileAsDev("rank = " + _prevEventRank);

                    _lbpState = LBPState.LBP_CALC_PREV_EVENT_REWARD;
                }

                break;

            case LBPState.LBP_CALC_PREV_EVENT_REWARD:
                // Waits while an earlier reward dialog has not yet been applied.
                if (!_rewardDialogInvoked) {
                    EventReward prevEventReward = new EventReward();
                    bool thereIsANonMedalReward = false;
                    DataEvent prevEvent = GameManager.instance.pveEvent.GetPreviousEvent();
                    List<EventReward> checkpointsRewards = null;

                    // EventChanged returns true, so this reduces to running the eligibility check
                    // a second time.
                    if(EventChanged() && EligibleForEventReward()) {
                        Score prevEventScore2 = _lbScores.Find(x => x.ScoreType.IsIdentical(prevEvent));

                        // This part asigns eventar and medal rewards (if eligible, of course to the cached up event) gives domination dialog
                        if(NeedToRewardEventParticipation != null) {
                            // The tier reward is built only when a participation handler is
                            // attached. That same flag later raises the dialog, so previous-event
                            // checkpoints alone never raise it in this state.
                            EventReward currReward = GetReward();
                            prevEventReward.AddEventReward(currReward);
                            thereIsANonMedalReward = true;
                        }

                        // This part give backs all checkpoints until last reached
                        checkpointsRewards = GetAvailableCheckpointRewards(prevEvent);

                        // Previous-event checkpoints are merged into the same reward object, so
                        // one dialog covers both.
                        if(checkpointsRewards != null && checkpointsRewards.Count > 0 && NeedToRewardEventCheckpoint != null) {
                            foreach(EventReward checkpointR in checkpointsRewards) {
                                prevEventReward.AddEventReward(checkpointR);
                            }
                        }
                    }

                    if (thereIsANonMedalReward) {
                        Score previousScore = _lbScores.Find(x => x.ScoreType.IsIdentical(prevEvent));
                        // Unboxing to int requires that the stored ScoreValue actually holds an
                        // int.
                        prevEventReward.PointsAcumulated = (int)previousScore.ScoreValue;
                        NeedToRewardEventParticipation(prevEvent, prevEventReward);
                        _rewardDialogInvoked = true;
                    }

                    // Moves on even when nothing was granted. If a dialog was raised, the next
                    // state waits for ApplyReward before checking the current checkpoints.
                    _lbpState = LBPState.LBP_CALC_CHECKPOINT_REWARD;
                }

                break;

            case LBPState.LBP_CALC_CHECKPOINT_REWARD:
                // Runs only after any previous-event dialog has been applied and the flag cleared.
                if (!_rewardDialogInvoked) {
                    bool thereIsReward = false;
                    EventReward checkpointReward = new EventReward();
                    DataEvent currEvent = GameManager.instance.pveEvent.GetCurrentEvent();
                    List<EventReward> checkpointsRewards = null;

                    // Checkpoints of the current event that the stored score meets and that have
                    // no stamp later than the event start.
                    checkpointsRewards = GetAvailableCheckpointRewards(currEvent);
                    if (checkpointsRewards != null && checkpointsRewards.Count > 0 && NeedToRewardEventCheckpoint != null) {
                        foreach (EventReward checkpointR in checkpointsRewards) {
                            checkpointReward.AddEventReward(checkpointR);
                        }

                        thereIsReward = true;
                    }

                    if (thereIsReward) {
                        NeedToRewardEventCheckpoint(GameManager.instance.pveEvent.GetCurrentEvent(), checkpointReward);
                        _rewardDialogInvoked = true;
                    }

                    // Nothing in this class leaves idle, so the reward checks run once per
                    // instance.
                    _lbpState = LBPState.LBP_IDLE;
                }

                break;

            case LBPState.LBP_IDLE:
                break;
        }
    }

    /// <summary>
    /// Keeps one local "event_announcement" message in step with the current event. It updates the
    /// message when its text differs, creates it when it is absent, and deletes all such messages
    /// when no event is running.
    /// </summary>
    private void ManageEventMessage() {
        if (GameManager.instance.pveEvent.GetCurrentEvent() != null) {
            Message message = GameSpyObject.Instance.MessageManager.GetFirstMessageByType("event_announcement");
            
            string strTitle = string.Format(Strings.GetString("IDS_TEXTS_EVENT_MSG_TITLE"), GameManager.instance.pveEvent.GetCurrentEvent().title);

            DateTime st = GameManager.instance.pveEvent.GetCurrentEvent().startDate;
            // Dates use month / day / year order with unpadded numbers and fixed separators,
            // whatever the device culture.
            string strStartDate = string.Format("{0} / {1} / {2}", st.Month, st.Day, st.Year);

            DateTime end = GameManager.instance.pveEvent.GetCurrentEvent().endDate;
            string strEndDate = string.Format("{0} / {1} / {2}", end.Month, end.Day, end.Year);

            string strMessage = string.Format("{0}\n\n{1}  -  {2}", strTitle, strStartDate, strEndDate);

            if (message != null) {
                string text = message.messageParts["message_text"] as string;
                // Comparing the full text avoids rewriting and re-sending an unchanged message
                // every time the handler fires.
                if (!text.Equals(strMessage)) {
                    message.messageParts["message_text"] = strMessage;
                    message.messageParts["title"] = strTitle;
                    GameSpyObject.Instance.MessageManager.UpdateMessage(message, true);
                }
            } else {
                GameSpyObject.Instance.MessageManager.AddLocalTextMessage("event_announcement", strTitle, strMessage, true);
            }
        } else {
            GameSpyObject.Instance.MessageManager.DeleteMessagesByType("event_announcement");
        }
    }

    /// <summary>
    /// Returns true in every case.
    /// </summary>
    public bool EventChanged() {
        return true;
    }

    /// <summary>
    /// Zeroes the stored score for the current event. It does nothing when no event is running or
    /// no score is stored for it.
    /// </summary>
    public void ResetCurrEventScore() {
        if (GameManager.instance.pveEvent.GetCurrentEvent() == null) {
            return;
        }

        Score currentEventScore = _lbScores.Find(x => x.ScoreType.IsIdentical(GameManager.instance.pveEvent.GetCurrentEvent()));
        if (currentEventScore != null) {
            currentEventScore.ScoreValue = 0;
        }
    }

    /// <summary>
    /// The player qualifies when no event reward was stamped after the previous event ended, and a
    /// positive score for that event was last set strictly between its start and end.
    /// </summary>
    public bool EligibleForEventReward() {
        bool eligible = false;

        // player should not have a reward for this event
        DataEvent prevEvent = GameManager.instance.pveEvent.GetPreviousEvent();
        string lastEventRewardDate = GameManager.instance.profile.LastEventRewardDate;
        bool alreadyReceivedEventReward = false;
        if (!string.IsNullOrEmpty(lastEventRewardDate)) // Special case when player has never received event rewards: first event (bug)
        {
            // DateTime.Parse reads the text with the current culture. ApplyReward writes this
            // value with DateTime.ToString.
            DateTime lastReview = DateTime.Parse(lastEventRewardDate);
            // A stamp later than the previous event's end means that event was already rewarded.
            // For example, an event that ended on day 10 with a stamp on day 12 is blocked, while
            // a stamp on day 9 belongs to an older event.
            alreadyReceivedEventReward = lastReview.CompareTo(prevEvent.endDate) > 0;
        }

        // should have win at least 1 battle
        if (!alreadyReceivedEventReward) {
            Score score = _lbScores.Find(x => x.ScoreType.IsIdentical(GameManager.instance.pveEvent.GetPreviousEvent()));
            if (score != null) {
                int points = (int)score.ScoreValue;
                // Both bounds are exclusive, so a score last set exactly at the event's start or
                // end does not qualify.
                bool withinEventTime = score.LastScoreTime.CompareTo(prevEvent.startDate) > 0 && score.LastScoreTime.CompareTo(prevEvent.endDate) < 0;

                if (points > 0 && withinEventTime) {
                    eligible = true;
                }
            }
        }

        return eligible;
    }

    /// <summary>
    /// Returns one reward for each checkpoint whose requirement the score meets and that
    /// CheckpointRewardReceived reports as unclaimed. The list is empty, never null, when there is
    /// no positive score or the event has no checkpoints. For example, a score of 250 against
    /// requirements 100, 200 and 300, with checkpoint 0 already stamped, yields a reward for
    /// checkpoint 1 only.
    /// </summary>
    public List<EventReward> GetAvailableCheckpointRewards(DataEvent ev) {
        List<EventReward> checkPointsRewards = new List<EventReward>();

        // get player score
        Score score = _lbScores.Find(x => x.ScoreType.IsIdentical(ev));
        if (score != null && IsScorePositive(score) && ev.checkpoints != null) {
            // checkpoints
            for (int i = 0; i < ev.checkpoints.Length; i++) {
                // Have reward?
                if(CompareValue(score, ev.checkpoints[i].Requirement) >= 0) { // score.ScoreValue >= ev.checkpoints[i].Requirement
                    // Check if already received?
                    if (!CheckpointRewardReceived(ev, i))
                    {
                        // Passes -1 for both tier slots and the checkpoint index i in the slot
                        // that GetReward leaves at -1.
                        checkPointsRewards.Add(new EventReward(ev.checkpoints[i], -1, -1, i, this._prevEventRank));
                    }
                }
            }
        }

        int l = checkPointsRewards.Count;

        return checkPointsRewards;
    }

    /// <summary>
    /// Only checkpoints 0 to 2 have profile stamps; any other index leaves lastReward null and
    /// reads as not received. A stamp counts only if it is later than this event's start, so stamps
    /// from earlier events do not block a new claim.
    /// </summary>
    private bool CheckpointRewardReceived(DataEvent de, int checkpoint)
    {
        bool hasBeenReceived = false;
        string lastReward = null;

        switch(checkpoint) {
            case 0:
                lastReward = GameManager.instance.profile.LastCheckPoint1RewardDate;
                break;

            case 1:
                lastReward = GameManager.instance.profile.LastCheckPoint2RewardDate;
                break;

            case 2:
                lastReward = GameManager.instance.profile.LastCheckPoint3RewardDate;
                break;
        }

        if (!string.IsNullOrEmpty(lastReward))
        {
            DateTime lastReview = DateTime.Parse(lastReward);
            if (lastReview != DateTime.MinValue)
            {
                // hasBeen received
                // (last reward time is greater than last event start time) ==> has been received BEFORE
                hasBeenReceived = (lastReview.CompareTo(de.startDate) > 0);
            }
        }

        return hasBeenReceived;
    }

    /// <summary>
    /// Builds the previous event's reward from two tables. The medal tier is the entry with the
    /// smallest ScoreOffset still at or above the player's rank. The non-medal tier is the entry
    /// with the highest Requirement not above the points. When both exist, the non-medal reward is
    /// merged into the medal one; when neither applies, it returns null. For example, rank 7 with
    /// offsets 3, 10 and 50 picks the offset-10 medal, and 450 points with requirements 100, 400
    /// and 1000 picks the 400 tier.
    /// </summary>
    public EventReward GetReward() {
        DataEvent ev = GameManager.instance.pveEvent.GetPreviousEvent();

        DataEventReward[] nonMedalRewards = ev.nonMedalRewards;
        DataEventReward[] medalRewards = ev.medalRewards;

        Score score = _lbScores.Find(x => x.ScoreType.IsIdentical(GameManager.instance.pveEvent.GetPreviousEvent()));
        int prevEventPoints = (int)score.ScoreValue;

        // non medal reward
        int nonMedalRewardTier = -1;

        // medal reward
        int medalRewardTier = 100;

        int bestValue = -1;

        EventReward returnRe = null;

        // Medal rewards
        if (prevEventPoints > 0) {
            // Medals depend on rank position, not on points, but still require more than zero
            // points.
            for (int i = 0; i < medalRewards.Length; i++) {

                if (this._prevEventRank <= medalRewards[i].ScoreOffset) {
                    // The first matching entry always replaces the -1 start; later ones win only
                    // with a smaller offset, that is, a tighter rank band.
                    if (medalRewards[i].ScoreOffset < bestValue || bestValue == -1) {
                        medalRewardTier = i;
                        bestValue = medalRewards[i].ScoreOffset;
                    }
                }
            }
        }

        if (medalRewardTier < medalRewards.Length) {
            returnRe = new EventReward(medalRewards[medalRewardTier], medalRewardTier, -1, -1, this._prevEventRank);
        }

        bestValue = -1;

        // Non medal rewards
        for (int i = 0; i < nonMedalRewards.Length; i++) {
            // Strictly greater than bestValue, so among equal requirements the first entry wins.
            if (prevEventPoints >= nonMedalRewards[i].Requirement && nonMedalRewards[i].Requirement > bestValue) {
                nonMedalRewardTier = i;
                bestValue = nonMedalRewards[i].Requirement;
            }
        }

        if (nonMedalRewardTier >= 0) {
            EventReward nonMedalReward = new EventReward(nonMedalRewards[nonMedalRewardTier], -1, nonMedalRewardTier, -1, this._prevEventRank);

            if (returnRe == null) {
                returnRe = nonMedalReward;
            } else {
                returnRe.AddEventReward(nonMedalReward);
            }
        }

        return returnRe;
    }

    /// <summary>
    /// Grants the reward money, stamps server time into the profile for the event reward and for
    /// each reached checkpoint, saves at once, then clears the dialog flag so Update can offer the
    /// next reward.
    /// </summary>
    public void ApplyReward(EventReward reward, DataEvent eventData) {
        // money
        GameManager.instance.profile.AddMoney(reward.MoneyReward, GWalletTransaction.CREDIT_IN_GAME_AWARD, "Event Reward: " + eventData.title);
        
        // The event stamp is written only for a non-negative point total with a tier or medal
        // index of zero or more; EligibleForEventReward reads this stamp.
        if(reward.PointsAcumulated >= 0 && (reward.RewardTier >= 0 || reward.Medal >= 0)) {
            GameManager.instance.profile.LastEventRewardDate = GameSpyObject.Instance.GSTime.GetTime().ToString();
        }
        // check points
        if (reward.CheckpointsReached != null && reward.CheckpointsReached.Count > 0) {
            // Indexes other than 0 to 2 pass through the switch without a stamp, matching the
            // three slots CheckpointRewardReceived reads.
            for (int i = 0; i < reward.CheckpointsReached.Count; i++) {
                int checkpoint = reward.CheckpointsReached[i];
                
                switch(checkpoint) {
                    case 0:
                        GameManager.instance.profile.LastCheckPoint1RewardDate = GameSpyObject.Instance.GSTime.GetTime().ToString();
                        break;

                    case 1:
                        GameManager.instance.profile.LastCheckPoint2RewardDate = GameSpyObject.Instance.GSTime.GetTime().ToString();
                        break;

                    case 2:
                        GameManager.instance.profile.LastCheckPoint3RewardDate = GameSpyObject.Instance.GSTime.GetTime().ToString();
                        break;
                }
            }
        }

        // Saved immediately so the stamps are stored together with the granted money.
        GameManager.instance.SaveProgressImmediately();
        _rewardDialogInvoked = false;
    }

    /// <summary>
    /// Rebuilds a score entry from a stored column value and its time. The entry goes to the
    /// previous event if the time falls within it and the column matches its tableColumn, otherwise
    /// to the current event under the same test, otherwise it is dropped. Unparseable times and
    /// DateTime.MinValue are ignored. Entries are appended, so loading the same event twice leaves
    /// two entries, and Find returns the first.
    /// </summary>
    public void InitOldScore(object scoreValue, object scoreTime, string scoreColumnName) {
        if (!string.IsNullOrEmpty(scoreTime.ToString())) {
            DateTime eventTime;
            bool correctDateFormat = DateTime.TryParse(scoreTime.ToString(), out eventTime);
            // "event_score_1" maps to column 1; any other name, including "event_score_2", maps to
            // 2.
            int eventTableColumn = (scoreColumnName == "event_score_1") ? 1 : 2;

            if(correctDateFormat && eventTime != DateTime.MinValue) {
                if(GameManager.instance.pveEvent.isDateWithinPreviousEvent(eventTime) && eventTableColumn == GameManager.instance.pveEvent.GetPreviousEvent().tableColumn) {
                    Score prevEventScore = new Score();
                    prevEventScore.ScoreType = GameManager.instance.pveEvent.GetPreviousEvent();
                    prevEventScore.ScoreValue = scoreValue;
                    prevEventScore.LastScoreTime = eventTime;

                    _lbScores.Add(prevEventScore);
                }
                else if (GameManager.instance.pveEvent.isDateWithinCurrentEvent(eventTime) && eventTableColumn == GameManager.instance.pveEvent.GetCurrentEvent().tableColumn) {
                    Score currentEventScore = new Score();
                    currentEventScore.ScoreType = GameManager.instance.pveEvent.GetCurrentEvent();
                    currentEventScore.ScoreValue = scoreValue;
                    currentEventScore.LastScoreTime = eventTime;
                    _lbScores.Add(currentEventScore);
                }
            }
        }
    }

    /// <summary>
    /// Ignores guests, an unready clock, names outside LB_SET and names other than the current
    /// event's type. A current-event score last set before the event started is reset to zero
    /// first, and a missing one is created at zero, so InsertScore always finds an entry. Progress
    /// is saved afterwards.
    /// </summary>
    public void SetNewScore(string scoreName, object scoreValue, NewScoreAction newScoreAction) {
        if (GameSpyUtils.IsUserAGuest()) {
            return;
        }

        if(!GameSpyObject.Instance.GSTime.IsTimeReady() || !IsValidScoreType(scoreName) || !IsCurrentEvent(scoreName)) {
            return;
        }

        Score currentEventScore = _lbScores.Find(x => x.ScoreType.IsIdentical(GameManager.instance.pveEvent.GetCurrentEvent()));
        if (currentEventScore != null) {
            DateTime ultimoScore = currentEventScore.LastScoreTime;
            DateTime eventStartDate = GameManager.instance.pveEvent.GetCurrentEvent().startDate;

            // Clears a value carried over from before this event's start so it does not count
            // toward the new total.
            if(currentEventScore.LastScoreTime.CompareTo(GameManager.instance.pveEvent.GetCurrentEvent().startDate) < 0) {
                currentEventScore.ScoreValue = 0; 
                currentEventScore.LastScoreTime = DateTime.MinValue;
            }
        } else {
            Score score = new Score();
            score.ScoreType = GameManager.instance.pveEvent.GetCurrentEvent();
            // The literal 0 is boxed as int, so AddValue and CompareValue then treat this score as
            // int and unbox the incoming value as int.
            score.ScoreValue = 0;
            score.LastScoreTime = DateTime.MinValue;
            _lbScores.Add(score);
        }
        InsertScore(GameManager.instance.pveEvent.GetCurrentEvent(), scoreValue, GameSpyObject.Instance.GSTime.GetTime(), newScoreAction);
        GameManager.instance.SaveProgress();
    }

    /// <summary>
    /// Returns null when no event is running or no score is stored for it.
    /// </summary>
    public Score GetCurrentEventScore() {
        return (GameManager.instance.pveEvent.GetCurrentEvent() != null) ? _lbScores.Find(x => x.ScoreType.IsIdentical(GameManager.instance.pveEvent.GetCurrentEvent())) : null;
    }

    /// <summary>
    /// Gets the score by parameter. 
    /// Useful when you want to filter the scores by event.
    /// </summary>
    /// <returns>The score by parameter.</returns>
    public Score GetScore(DataEvent de) {
        if (de == null) {
            return null;
        }

        return _lbScores.Find(x => x.ScoreType.IsIdentical(de));
    }

    /// <summary>
    /// After clearing, every lookup by event finds nothing until scores are loaded or set again.
    /// </summary>
    public void ResetScores() {
        _lbScores.Clear();
    }

    /// <summary>
    /// Needs an existing entry for ev, which SetNewScore creates beforehand. The time is updated
    /// for every action, even when SUBSTITUTE_IF_HIGHER keeps the old value.
    /// </summary>
    private void InsertScore(DataEvent ev, object scoreValue, DateTime scoreTime, NewScoreAction newScoreAction) {
        Score score = _lbScores.Find(x => x.ScoreType.IsIdentical(ev));

        switch (newScoreAction) {
            case NewScoreAction.ADD:
                AddValue(score, scoreValue);
                break;

            case NewScoreAction.SUBSTITUTE:
                score.ScoreValue = scoreValue;
                break;

            case NewScoreAction.SUBSTITUTE_IF_HIGHER:
                if (CompareValue(score, scoreValue) < 0) {
                    score.ScoreValue = scoreValue;
                }
                break;
        }

        score.LastScoreTime = scoreTime;
    }

    /// <summary>
    /// Adds according to the runtime type of the stored value, int to int or float to float; any
    /// other stored type leaves the score unchanged. The new value must be boxed as the same type,
    /// since unboxing to a different type throws. For example, stored 12 plus 5 stores 17.
    /// </summary>
    private void AddValue(Score score, object newScore) {
        object objValue = score.ScoreValue;

        if (objValue.GetType() == typeof(int)) {
            int add = (int)objValue;
            add += (int)newScore;

            score.ScoreValue = add;
        } else if (objValue.GetType() == typeof(float)) {
            float add = (float)objValue;
            add += (float)newScore;

            score.ScoreValue = add;
        }
    }

    // return 1 if old > new
    // return 0 if old == new
    // return -1 if old < new
    private int CompareValue(Score oldScore, object newScoreValue) {
        // Branches on the stored value's runtime type. For any type other than int or float it
        // returns 0, so SUBSTITUTE_IF_HIGHER leaves such a value unchanged.
        int retVal = 0;

        if (oldScore.ScoreValue.GetType() == typeof(int)) {
            if ((int)oldScore.ScoreValue > (int)newScoreValue) {
                retVal = 1;
            } else if ((int)oldScore.ScoreValue < (int)newScoreValue) {
                retVal = -1;
            }
        } else if (oldScore.ScoreValue.GetType() == typeof(float)) {
            if ((float)oldScore.ScoreValue > (float)newScoreValue) {
                retVal = 1;
            } else if ((float)oldScore.ScoreValue < (float)newScoreValue) {
                retVal = -1;
            }
        }

        return retVal;
    }

    /// <summary>
    /// Types other than int and float count as not positive, which keeps such scores out of
    /// checkpoint rewards.
    /// </summary>
    private bool IsScorePositive(Score score) {
        bool retVal = false;
        if (score.ScoreValue.GetType() == typeof(int)) {
            int value = (int)score.ScoreValue;
            if (value > 0) {
                retVal = true;
            }
        } else if (score.ScoreValue.GetType() == typeof(float)) {
            float value = (float)score.ScoreValue;
            if (value > 0f) {
                retVal = true;
            }
        }

        return retVal;
    }

    /// <summary>
    /// Uses a strict comparison, so a score equal to the checkpoint value is not counted as
    /// reached.
    /// </summary>
    private bool CheakPointReached(Score score, int checkpoint) {
        bool retVal = false;

        if (score.ScoreValue.GetType() == typeof(int)) {
            retVal = (int)score.ScoreValue > checkpoint;
        } else if (score.ScoreValue.GetType() == typeof(float)) {
            retVal = (float)score.ScoreValue > checkpoint;
        }

        return retVal;
    }

    private bool IsValidScoreType(string scoreName) {
        bool isValid = false;

        foreach (string name in LB_SET) {
            if (name == scoreName) {
                isValid = true;
                break;
            }
        }

        return isValid;
    }

    /// <summary>
    /// Only the score named by the current event's type is recorded; the other LB_SET names are
    /// rejected while that event runs.
    /// </summary>
    private bool IsCurrentEvent(string scoreName) {
        return scoreName == GameManager.instance.pveEvent.GetCurrEventType();
    }

    /// <summary>
    /// Returns the smallest checkpoint requirement above currScore. If no checkpoint is above it,
    /// it returns the smallest non-medal requirement above it, or -1 when none is. For example, a
    /// score of 120 with checkpoints 100 and 250 returns 250.
    /// </summary>
    public int GetPointsRequiredForNextReward(int currScore) {
        int nextScoreReq = -1;
        DataEventReward[] dER = GameManager.instance.pveEvent.GetCurrentEvent().checkpoints;
        foreach (DataEventReward sr in dER) {
            if (sr.Requirement > currScore) {
                if (sr.Requirement < nextScoreReq || nextScoreReq == -1) {
                    nextScoreReq = sr.Requirement;
                }
            }
        }

        if (nextScoreReq < 0) {
            dER = GameManager.instance.pveEvent.GetCurrentEvent().nonMedalRewards;
            foreach (DataEventReward sr in dER) {
                if (sr.Requirement > currScore) {
                    if (sr.Requirement < nextScoreReq || nextScoreReq == -1) {
                        nextScoreReq = sr.Requirement;
                    }
                }
            }
        }

        return nextScoreReq;
    }

    /// <summary>
    /// Queues a rank lookup of the player's score in the event's score column. Rows are sorted by
    /// score descending, with ties broken by earlier time, and the where-clause keeps only rows
    /// whose time column lies strictly inside the event's dates. Dates are formatted with the
    /// invariant culture so the query text does not depend on device settings.
    /// </summary>
    private void RequestRank(Score score, DataEvent ev) {
        string findRankQuery = PVEEvent.GetEventTimeColumnName(ev) + ">'" + ev.startDate.ToString(CultureInfo.InvariantCulture) + "' and " + PVEEvent.GetEventTimeColumnName(ev) + "<'" + ev.endDate.ToString(CultureInfo.InvariantCulture) + "'";

        QueryUserRankRequest request = new QueryUserRankRequest(
                                                    GameSpyObject.GameSpy,
                                                    "player_data_and",
                                                    GameSpyObject.Instance.PVPDataManager.OwnRecord.user,
                                                    PVEEvent.GetEventScoreColumnName(ev),
                                                    score.ScoreValue,
                                                    QueryUserRankRequest.SortOrder.Descend,
                                                    PVEEvent.GetEventTimeColumnName(ev),
                                                    score.LastScoreTime,
                                                    QueryUserRankRequest.SortOrder.Ascend,
                                                    findRankQuery);
        // Update polls this handle's request status in the rank-waiting state.
        _getRankRequest = GameSpyObject.Instance.queueRequest(request, GameSpyObject.FailureAction.AUTO_RETRY_THEN_IGNORE);
    }

    /// <summary>
    /// True from the moment a reward dialog is raised until ApplyReward clears the flag.
    /// </summary>
    public bool EventRewardReady() {
        return _rewardDialogInvoked;
    }
}

/// <summary>
/// One event's score: the event it belongs to, the value boxed as int or float, and the time it was
/// last set.
/// </summary>
public class Score {
    public DataEvent ScoreType;
    public object ScoreValue;
    public DateTime LastScoreTime;
}
