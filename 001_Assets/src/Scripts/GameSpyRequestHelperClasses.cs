/*
 * Plain holder pairing a UserIdentity with a score dictionary and the record id it updates;
 * SubmitScoresRequest reads recordId and scores from it.
 */
using System.Collections.Generic;
using Zenmetor.GameSpy;

public class ScoreRecord {
	UserIdentity _user;
	int _recordId;
	Dictionary<string, object> _scores;

	public ScoreRecord( UserIdentity user, Dictionary<string, object> scores, int recordId ) {
		_scores = scores;
		_recordId = recordId;
		_user = user;
	}
	
	public UserIdentity user {
		get { return _user; }
		set { _user = value; }
	}
	
	public int recordId {
		get { return _recordId; }
		set { _recordId = value; }
	}
	
	public Dictionary<string, object> scores {
		get { return _scores; }
		set { _scores = value; }
	}
}
