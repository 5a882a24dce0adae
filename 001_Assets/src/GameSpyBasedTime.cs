/*
 * Keeps a game clock anchored to the server. One time request is queued through GameSpyObject, and
 * the owner polls Update until that request's handle reports finished. A successful reply is
 * stored together with the local realtime clock reading at that moment. After that, GetTime
 * extrapolates from the two, and IsTimeReady and FailedToGetTime expose the outcome.
 */
using UnityEngine;
using System;
using Zenmetor.Localization;

public class GameSpyBasedTime
{
	/// <summary>
	/// Only RequestTime moves the state to PENDING, and only Update moves it on to COMPLETE or
	/// ERROR; Reset returns it to NOT_STARTED.
	/// </summary>
	private enum TimeState {
		NOT_STARTED,
		PENDING,
		COMPLETE,
		ERROR
	}

	private DateTime		_lastPolledGameSpyTime;
	private float			_timePassedBeforeSync;
	
	private GameSpyObject.QueuedRequest	_serverTimeRequest;
	
	private TimeState		_state;
	
	public GameSpyBasedTime()
	{
	}
	
	public void Reset()
	{
		_state = TimeState.NOT_STARTED;
	}
	
	/// <summary>
	/// Forces a fresh request from any state except PENDING, so a request already in flight is not
	/// duplicated.
	/// </summary>
	public void RequestTimeNeedReset()
	{
		if( _state != TimeState.PENDING)
		{
			RequestTime(true);
		}
	}
	
	public void RequestTime()
	{
		RequestTime(false);
	}
	
	private void RequestTime(bool needReset)
	{
		if(_state == TimeState.NOT_STARTED || needReset == true)
		{
			Helpers.LogToConsoleAndFileAsDev("**************** GST: requesting server time");
			Zenmetor.GameSpy.ServerTimeRequest r = new Zenmetor.GameSpy.ServerTimeRequest(GameSpyObject.GameSpy, "player_data_and");
			_serverTimeRequest = GameSpyObject.Instance.queueRequest(r, GameSpyObject.FailureAction.AUTO_RETRY_TNEN_RESTART);
			_state = TimeState.PENDING;
		}
		else
		{
			Helpers.LogToConsoleAndFileAsDev("**************** GST: NOT requesting server time");
		}
	}
	
	public void Update()
	{
		if(_state == TimeState.PENDING && _serverTimeRequest.finished == true)
		{
			Zenmetor.GameSpy.ServerTimeRequest r = (Zenmetor.GameSpy.ServerTimeRequest)_serverTimeRequest.request;
			if(r.status == Zenmetor.GameSpy.Request.RequestStatus.Failure) {
				Helpers.LogToConsoleAndFileAsDev("GST: failed to get server time: error = "+r.failureCode+", details = "+r.failureDetails);

				string failureStr = "ServerTimeRequst failure: error="+r.failureCode+", details: "+r.failureDetails;

				Helpers.LogToConsoleAndFileAsDev("**************** GST:failed to get new time");
				_state = TimeState.ERROR;
			}
			else if(r.status == Zenmetor.GameSpy.Request.RequestStatus.Success) {
				Helpers.LogToConsoleAndFileAsDev("**************** GST: received time: "+r.ServerTime);
				
				_lastPolledGameSpyTime = System.DateTime.SpecifyKind(r.ServerTime, DateTimeKind.Utc);
				_timePassedBeforeSync = Time.realtimeSinceStartup;
				_state = TimeState.COMPLETE;
			}
		}
	}
	
	public bool IsTimeReady()
	{
		return _state == TimeState.COMPLETE;
	}

	public bool FailedToGetTime()
	{
		return _state == TimeState.ERROR;
	}

	public DateTime GetTime()
	{		
		// Adds the seconds elapsed since the sync to the server reading; for example, 12:00:00
		// received at realtime 100 s gives 12:00:30.5 at realtime 130.5 s. The result is only
		// meaningful once IsTimeReady is true.
		return _lastPolledGameSpyTime.AddSeconds(Time.realtimeSinceStartup - _timePassedBeforeSync);
	}
}
