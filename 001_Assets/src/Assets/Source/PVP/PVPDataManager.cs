/*
 * Keeps the local player's own score record in step with the server through a small state machine
 * driven by Update. Start moves the machine from not-started to idle. While idle, it downloads the
 * personal fields if there is no record yet, and otherwise fetches the general fields when a
 * refresh is flagged. Both results are merged into the record. Update also drives an optional
 * friends manager, which RequestPartnerFriendList can replace with one for a partner.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.GameSpy;

public class PVPDataManager
{
    /// <summary>
    /// In STATE_NOT_STARTED the switch in Update does nothing until Start is called; each download
    /// state waits for its queued request to finish.
    /// </summary>
    private enum PDMState
    {
        STATE_NOT_STARTED,
        STATE_IDLE,
        STATE_GETTING_OWN_GENERAL_RECORD,
        STATE_DOWNLOAD_PERSONAL_PROFILE_DATA
    }

    private const float MIN_UPDATE_TIME = 45.0f;

    private ScoreRecord _ownRecord;
    private FriendsManager _friendDataManager;
    private GameSpyObject.QueuedRequest _getOwnDataQR;
    private bool _ownGeneralRecordRequested;
    private float _lastGeneralUpdateTime;
    private PDMState _pdmState;

    /// <summary>
    /// These are the server field lists: the general set for a refresh, and the personal set for
    /// the first download, which must include recordid.
    /// </summary>
    private string[] OWN_FIELDS_GENERAL = new string[] { "contested_soft", "player_level", "push_token" };
    private string[] OWN_FIELDS_PERSONAL = new string[] { "player_name", "player_level", "recordid" };

    public PVPDataManager() 
    {
        Reset();
    }
		
    public ScoreRecord OwnRecord {
        get { return this._ownRecord; }
    }

	public FriendsManager UserFriendDataManager { 
		get { return this._friendDataManager; }
		set { this._friendDataManager = value; }
	}

    /// <summary>
    /// Drops the record and returns to not-started, so Start must be called again before the idle
    /// state can download the record anew.
    /// </summary>
    public void Reset() {
        _pdmState = PDMState.STATE_NOT_STARTED;
        _ownGeneralRecordRequested = false;
        _ownRecord = null;
    }

    /// <summary>
    /// Writes the profile level into the record locally, without a server request.
    /// </summary>
    private void UpdateLevel() {
        SetFieldLocally("player_level", GameManager.instance.profile.level);
    }

    /// <summary>
    /// A null fields dictionary is replaced with an empty one so that later writes to scores
    /// succeed.
    /// </summary>
    public void SetOwnData(UserIdentity identity, Dictionary<string, System.Object> fields, int recordId) {
        if (fields == null) {
            fields = new Dictionary<string, object>();
        }
        _ownRecord = new ScoreRecord(identity, fields, recordId);
    }

    /// <summary>
    /// This needs an existing record.
    /// </summary>
    public void SetRecordId(int recordId) {
        _ownRecord.recordId = recordId;
    }

    public void Update() {
        switch (_pdmState)
        {
            case PDMState.STATE_IDLE:

                // The personal download takes priority: a flagged general refresh waits until a
                // record exists.
                if (_ownRecord == null)
                {
                    Zenmetor.GameSpy.ReadSaveDataRequest articleReq = new Zenmetor.GameSpy.ReadSaveDataRequest(GameSpyObject.GameSpy,
                        "player_data_and", OWN_FIELDS_PERSONAL);
                     _getOwnDataQR = GameSpyObject.Instance.queueRequest(articleReq, GameSpyObject.FailureAction.AUTO_RETRY_TNEN_RESTART);
                    _pdmState = PDMState.STATE_DOWNLOAD_PERSONAL_PROFILE_DATA;       
                }
                else if (_ownGeneralRecordRequested) {
                    Zenmetor.GameSpy.ReadSaveDataRequest articleReq = new Zenmetor.GameSpy.ReadSaveDataRequest(GameSpyObject.GameSpy,
                        "player_data_and", OWN_FIELDS_GENERAL);
                    _getOwnDataQR = GameSpyObject.Instance.queueRequest(articleReq, GameSpyObject.FailureAction.AUTO_RETRY_TNEN_RESTART);
                    _pdmState = PDMState.STATE_GETTING_OWN_GENERAL_RECORD;
                    // The flag is cleared once the request is queued, so one flag gives one
                    // request.
                    _ownGeneralRecordRequested = false;
                }               
                break;

            case PDMState.STATE_GETTING_OWN_GENERAL_RECORD:

                if (_getOwnDataQR.finished)
                {
                    Zenmetor.GameSpy.ReadSaveDataRequest sdr = (Zenmetor.GameSpy.ReadSaveDataRequest)_getOwnDataQR.request;

                    if (sdr.status == Zenmetor.GameSpy.Request.RequestStatus.Success)
                    {
                        // Server values overwrite local values key by key; local keys missing from
                        // the reply are kept.
                        foreach (KeyValuePair<string, object> pair in sdr.data)
                        {
                            if (_ownRecord.scores.ContainsKey(pair.Key))
                            {
                                _ownRecord.scores[pair.Key] = pair.Value;
                            }
                            else
                            {
                                _ownRecord.scores.Add(pair.Key, pair.Value);
                            }
                        }
                        if (_pdmState == PDMState.STATE_GETTING_OWN_GENERAL_RECORD) {
                            _lastGeneralUpdateTime = Time.realtimeSinceStartup;
                        }
                    }

                    // On failure the record is left unchanged, and either way the machine returns
                    // to idle.
                    _pdmState = PDMState.STATE_IDLE;                    
                }

                break;

            case PDMState.STATE_DOWNLOAD_PERSONAL_PROFILE_DATA:

                if (_getOwnDataQR.finished)
                {
                    Zenmetor.GameSpy.ReadSaveDataRequest sdr = (Zenmetor.GameSpy.ReadSaveDataRequest)_getOwnDataQR.request;

                    // Any status other than failure or success keeps this state, and the request
                    // is checked again on the next Update.
                    if (sdr.status == Zenmetor.GameSpy.Request.RequestStatus.Failure)
                    {
                        _pdmState = PDMState.STATE_IDLE;
                    }
                    else if (sdr.status == Zenmetor.GameSpy.Request.RequestStatus.Success)
                    {
                        // A fresh record replaces any old one; the reply must contain recordid
                        // boxed as an int.
                        _ownRecord = new ScoreRecord(sdr.userIdentity, new Dictionary<string, object>(), (int)sdr.data["recordid"]);
                        foreach (KeyValuePair<string, object> pair in sdr.data)
                        {
                            if (_ownRecord.scores.ContainsKey(pair.Key))
                            {
                                _ownRecord.scores[pair.Key] = pair.Value;
                            }
                            else
                            {
                                _ownRecord.scores.Add(pair.Key, pair.Value);
                            }
                        }
                        _pdmState = PDMState.STATE_IDLE;
                    }
                }

                break;
		}

		// The friends manager is updated on every call, whatever the state.
		if (_friendDataManager != null) {
			_friendDataManager.Update ();
		}
    }

    /// <summary>
    /// False while a general refresh is flagged or any download is running.
    /// </summary>
    public bool OwnDataReady() {
        return (_ownGeneralRecordRequested == false) && (_pdmState == PDMState.STATE_IDLE);        
    }

    public bool DatabaseUpdateDone() 
    {
        return (_pdmState == PDMState.STATE_IDLE);
    }

    /// <summary>
    /// This needs _ownRecord to be set; it adds the key or overwrites its value.
    /// </summary>
    public void SetFieldLocally(string key, System.Object newvalue) {
        if (_ownRecord.scores.ContainsKey(key)) {
            _ownRecord.scores[key] = newvalue;
        }
        else {
            _ownRecord.scores.Add(key, newvalue);
        }
    }

    public void Start() {
        _pdmState = PDMState.STATE_IDLE;
    }

    /// <summary>
    /// Replaces any existing friends manager with one for the partner; from then on, Update drives
    /// the new manager.
    /// </summary>
    public void RequestPartnerFriendList(UserIdentity partner)
    {
        this._friendDataManager = new FriendsManager();
        this._friendDataManager.Reset(partner);
        this._friendDataManager.RequestFriendListsDownload();
    }
}
