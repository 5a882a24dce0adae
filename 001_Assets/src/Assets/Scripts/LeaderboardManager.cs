using UnityEngine;
using System.Collections.Generic;
using System.Globalization;
using Zenmetor.GameSpy;

public class LeaderboardManager {

    private class LBoard {
        public DataEvent eventData;
        public List<ScoreRecord> scores;
        public float requestTime;
        public GameSpyObject.QueuedRequest request;
    }

    private List<LBoard> _lboards = new List<LBoard>();

    public void RequestLBoards() {
        if (!GameSpyObject.Instance.GSTime.IsTimeReady()) {
            return;
        }

        DataEvent ev = GameManager.instance.pveEvent.GetCurrentEvent();
        if (ev == null) {
            return;
        }

        LBoard lboard = FindLBoard(ev);
        if (lboard == null) {
            lboard = new LBoard();
            lboard.eventData = ev;
            _lboards.Add(lboard);
        }
        else if (lboard.request != null || Time.realtimeSinceStartup - lboard.requestTime < GameManager.instance.multiplayerConsts.LEADERBOARDS_UPDATE_INTERVAL) {
            return;
        }

        string scoreColumn = PVEEvent.GetEventScoreColumnName(ev);
        string timeColumn = PVEEvent.GetEventTimeColumnName(ev);
        string filter = timeColumn + ">'" + FormatDate(ev.startDate) + "' and " + timeColumn + "<'" + FormatDate(ev.endDate) + "'";
        string[] fields = new string[] { scoreColumn, GameSpyConsts.FIELD_PLAYER_LEVEL, GameSpyConsts.FIELD_LEADER_ID,
                                         GameSpyConsts.FIELD_LEADER_LEVEL, GameSpyConsts.FIELD_ABILITY_LEVEL };

        QueryTopScoresRequest request = new QueryTopScoresRequest(GameSpyObject.GameSpy, "player_data_and", fields, scoreColumn,
                                                                  QueryTopScoresRequest.SortOrder.Descend,
                                                                  GameManager.instance.multiplayerConsts.NUM_OF_SCORES_IN_LEADERBOARD, filter);
        lboard.request = GameSpyObject.Instance.queueRequest(request, GameSpyObject.FailureAction.AUTO_RETRY_THEN_IGNORE);
        lboard.requestTime = Time.realtimeSinceStartup;
    }

    public void Update() {
        foreach (LBoard lboard in _lboards) {
            if (lboard.request == null) {
                continue;
            }

            if (lboard.request.finished) {
                if (lboard.request.request.status == Request.RequestStatus.Success) {
                    ScoreRecord[] records = ((QueryTopScoresRequest)lboard.request.request).scoreRecords;
                    lboard.scores = (records != null) ? new List<ScoreRecord>(records) : new List<ScoreRecord>();
                }
                else {
                    Helpers.LogToConsoleAndFileAsDev("LBM: leaderboard download failed: " + lboard.request.request.failureCode);
                }
                lboard.request = null;
            }
            else if (Time.realtimeSinceStartup - lboard.requestTime > GameManager.instance.multiplayerConsts.LEADERBOARDS_UPDATE_INTERVAL) {
                // dropped from a cleared request queue
                lboard.request = null;
            }
        }
    }

    public bool LBoardReady(DataEvent ev) {
        LBoard lboard = FindLBoard(ev);
        return lboard != null && lboard.scores != null && lboard.request == null;
    }

    public bool IsRefreshing(DataEvent ev) {
        LBoard lboard = FindLBoard(ev);
        return lboard != null && lboard.request != null;
    }

    public List<ScoreRecord> GetLBoard(DataEvent ev) {
        LBoard lboard = FindLBoard(ev);
        return (lboard != null) ? lboard.scores : null;
    }

    private LBoard FindLBoard(DataEvent ev) {
        return _lboards.Find(x => x.eventData.IsIdentical(ev));
    }

    private static string FormatDate(System.DateTime date) {
        return date.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
    }
}
