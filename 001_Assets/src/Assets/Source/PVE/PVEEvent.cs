/*
 * Tracks which entry in a fixed array of timed events is running now, and which one ended most
 * recently, using the clock on GameSpyObject. Each query re-runs DetermineEvents first, except
 * GetCurrEventDetailsStr. DetermineEvents changes nothing until that clock reports ready, so until
 * then queries return the last result, which starts as null. NotifyEventSwitch is raised when the
 * current event changes or ends. The class also builds a localized rules text for the current
 * event and maps an event's table column to score and time column names.
 */
using UnityEngine;
using System;
using Zenmetor.Localization;

public class PVEEvent
{
	private DataEvent[] _eventData;
	private DataEvent _currEvent;
	private DataEvent _prevEvent;

    public Action NotifyEventSwitch;

	public PVEEvent (DataEvent[] data)
	{
		_eventData = data;
	}
	
	public void Init ()
	{
		DetermineEvents ();
	}
	
	/// <summary>
	/// Recomputes _currEvent and _prevEvent from scratch on every call, keeping the old current
	/// event only so it can detect a change.
	/// </summary>
	private void DetermineEvents ()
	{
		DataEvent prevCurreEvent = null;
		
		if (GameSpyObject.Instance.GSTime.IsTimeReady ())
        {
			prevCurreEvent = this._currEvent;

			this._currEvent = null;
			this._prevEvent = null;
			
			DateTime currTime = GameSpyObject.Instance.GSTime.GetTime ();
			
			// An event counts as current when start <= now < end. If several overlap, the last one
			// in the array wins, and the notification can fire once for each differing match.
			for (int i = 0; i < _eventData.Length; i++) {
				if (_eventData [i].startDate.CompareTo (currTime) <= 0 && _eventData [i].endDate.CompareTo (currTime) > 0) {
					_currEvent = _eventData [i];
                    if( ! _currEvent.IsIdentical( prevCurreEvent ) && NotifyEventSwitch != null ) {
                        NotifyEventSwitch();
                    }
                }
            }

			// The previous event is the one whose end is latest while still strictly before the
			// current event's start, or before now if nothing is running. For example, with events
			// ending on days 3 and 5 and the current event starting on day 6, the day-5 event is
			// chosen.
			DateTime dt = _currEvent != null ? _currEvent.startDate : currTime;
			int index = -1;
			
			for (int i = 0; i < _eventData.Length; i++) {
				if (_eventData [i].endDate.CompareTo (dt) < 0) {
					if (index < 0 || _eventData [i].endDate.CompareTo (_eventData [index].endDate) > 0) {
						index = i;
					}
                }
            }
			
			if (index >= 0) {
				_prevEvent = _eventData [index];
			}
            // Covers the case where an event has ended and no other has taken its place, which the
            // loop above cannot detect.
            if( prevCurreEvent != null && _currEvent == null && NotifyEventSwitch != null ) {
                NotifyEventSwitch();
            }
        }
	}
	
	public string GetCurrEventType ()
	{
		DetermineEvents ();

        if (_currEvent != null)
            return _currEvent.type;
        
        return null;
    }
	
	public bool IsEventActive (string type)
	{
		// Without a positive profile id this returns false and skips recomputing.
		if (GameSpyObject.GameSpy.account.Authenticate_ProfileId > 0) {
			DetermineEvents ();
			
			if (_currEvent != null)
				return _currEvent.type.Equals (type);
		}
		
		return false;
	}
	
	public bool NeedToAward ()
	{
		return false;
	}
	
	public DataEvent GetCurrentEvent ()
	{
		DetermineEvents ();
		
		return _currEvent;
	}
	
	/// <summary>
	/// True when previousDate is before the current event's start, meaning the event began after
	/// that date. Each GetCurrentEvent call recomputes the events again.
	/// </summary>
	public bool NewEventStarted (DateTime previousDate)
	{
		if (GetCurrentEvent () != null)
			return previousDate.CompareTo (GetCurrentEvent ().startDate) < 0;
	
		return false;
	}
	
	public DataEvent GetPreviousEvent ()
	{
		DetermineEvents ();
		
		return _prevEvent;
	}
	
	/// <summary>
	/// Both bounds are exclusive, so a time exactly at the start or the end is outside.
	/// </summary>
	public bool isDateWithinPreviousEvent (DateTime time)
	{
		DetermineEvents ();
		
		if (GetPreviousEvent () != null)
			return (time.CompareTo (GetPreviousEvent ().startDate) > 0) && (time.CompareTo (GetPreviousEvent ().endDate) < 0);
		
		return false;
	}
	
	public bool isDateWithinCurrentEvent (DateTime time)
	{
		DetermineEvents ();
		
		if (GetCurrentEvent () != null)
			return (time.CompareTo (GetCurrentEvent ().startDate) > 0) && (time.CompareTo (GetCurrentEvent ().endDate) < 0);
		
		return false;
	}

    /// <summary>
    /// Any tableColumn value other than 1 falls back to the second column.
    /// </summary>
    public static String GetEventScoreColumnName(DataEvent ev) {
        if (ev.tableColumn == 1) {
            return "event_score_1";
        } else {
            return "event_score_2"; //default colum
        }
    }

    public static String GetEventTimeColumnName(DataEvent ev) {
        if (ev.tableColumn == 1) {
            return "event_score_1_time";
        } else {
            return "event_score_2_time"; //default colum
        }
    } 

    /// <summary>
    /// Uses the state from the last DetermineEvents call without refreshing it. Event types not
    /// listed below return an empty string.
    /// </summary>
    public String GetCurrEventDetailsStr() {
        if (_currEvent == null) {
            return Strings.GetString("IDS_TEXTS_EVENT_ENDED_INFO_MESSAGE_NOT_DELETED");
        }

        string str_eventTitle = null;
        if (_currEvent.type == "weekly_regular_wins")
        {
            str_eventTitle = "IDS_TEXTS_EVENT_RULES_GENERAL_WINS";
        }
        else if (_currEvent.type == "weekly_gang_xp_gained")
        {
            str_eventTitle = "IDS_TEXTS_EVENT_RULES_GANG_XP_GAINED";
        }

        if (string.IsNullOrEmpty(str_eventTitle))
        {
            return string.Empty;
        }
        
        string rewardsStr = String.Empty;
        if (_currEvent.medalRewards != null && _currEvent.medalRewards.Length > 0) {
            // prevOffset holds the first place of the next tier's range. With offsets 1, 3 and 10,
            // the tiers show "(1 …)", "(2 - 3 …)" and "(4 - 10 …)". A tier whose offset equals
            // prevOffset shows a single place.
            int prevOffset = -1;
            for (int i = 0; i < _currEvent.medalRewards.Length; i++) {
                if (_currEvent.medalRewards[i] != null) {
                    // Sets the separator on the shared reward object itself, so the change
                    // persists after this call.
                    _currEvent.medalRewards[i].MoneyReward.separator = "       ";
                    if (prevOffset < 0 || _currEvent.medalRewards[i].ScoreOffset == prevOffset) {
                        rewardsStr = string.Format("{0}{1} {2} ({3} {4})\n{5}\n\n", 
                                                                 rewardsStr,
                                                                 string.Format(Strings.GetString("IDS_TEXTS_MEDAL_REWARD_NAME_TIER"), i + 1),
                                                                 Strings.GetString("IDS_TEXTS_EVENT_REWARD"),
                                                                 _currEvent.medalRewards[i].ScoreOffset,
                                                                 Strings.GetString("IDS_TEXTS_EVENT_RULES_PLACES"), 
                                                                 _currEvent.medalRewards[i].MoneyReward.ToIconString() );
                    } else {
                        rewardsStr = string.Format("{0}{1} {2} ({3} - {4} {5})\n{6}\n\n", 
                                                                 rewardsStr,
                                                                 string.Format(Strings.GetString("IDS_TEXTS_MEDAL_REWARD_NAME_TIER"), i + 1),
                                                                 Strings.GetString("IDS_TEXTS_EVENT_REWARD"),
                                                                 prevOffset,
                                                                 _currEvent.medalRewards[i].ScoreOffset,
                                                                 Strings.GetString("IDS_TEXTS_EVENT_RULES_PLACES"),
                                                                 _currEvent.medalRewards[i].MoneyReward.ToIconString() );
                    }
                    prevOffset = _currEvent.medalRewards[i].ScoreOffset + 1;
                }
            }
        }

        if (_currEvent.nonMedalRewards != null && _currEvent.nonMedalRewards.Length > 0) {
            // Only the last non-medal reward is shown, together with its requirement.
            _currEvent.nonMedalRewards[_currEvent.nonMedalRewards.Length - 1].MoneyReward.separator = "       ";
            String nonMedalRewardsStr = string.Format(Strings.GetString("IDS_TEXTS_NON_MEDAL_REWARD_INFO"),
                                                                       _currEvent.nonMedalRewards[_currEvent.nonMedalRewards.Length - 1].MoneyReward.ToIconString(),
                                                                       _currEvent.nonMedalRewards[_currEvent.nonMedalRewards.Length - 1].Requirement );
            rewardsStr = string.Format("{0}\n{1}", rewardsStr, nonMedalRewardsStr);
        }
      
        // The localized title template receives the event title followed by the assembled rewards
        // text.
        return String.Format( Strings.GetString(str_eventTitle), _currEvent.title, rewardsStr );
    }
}
