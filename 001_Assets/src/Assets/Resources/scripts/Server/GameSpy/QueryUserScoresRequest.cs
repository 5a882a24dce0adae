/*
 * Fetches score records for a given set of users in one search and pairs each record with the
 * matching UserIdentity passed in. The constructor builds a field list without duplicates that
 * always includes the owner and record id, and it collects the users' ids. Update is then polled
 * until Success or Failure, after which scores holds one entry per returned record.
 */
using System;
using System.Collections.Generic;
using Gamespy.Common;
using Gamespy.CloudStorage;

namespace Zenmetor.GameSpy
{
	/// <summary>
	/// Request for retrieving users' scores from the GameSpy server.
	/// </summary>
	public class QueryUserScoresRequest : Request
	{
		protected ScoreRecord[] _scores;
		public ScoreRecord[] scores
		{
			get { return _scores; }
			protected set { _scores = value; }
		}		
		
		private GameDataTable _dataTable;
		private string[] _fieldNames;
		private int[] _alienGamespyId;
		private UserIdentity[] _users;

		// Construct the request with an aliens (UserIdentities array) to query for scores
		public QueryUserScoresRequest(GameSpy parent, string scoreTableName, string[] scoreFieldNames, UserIdentity[] users) : base(parent)
		{
			_dataTable = new GameDataTable(account.SecurityToken,scoreTableName);

			// The set drops repeated names, so listing OWNER_ID_FIELD or RECORD_ID_FIELD again
			// does not request it twice. A null scoreFieldNames requests only those two fields.
			HashSet<string> fieldSet = new HashSet<string>();
			fieldSet.Add(OWNER_ID_FIELD);
			fieldSet.Add(RECORD_ID_FIELD);

			if(scoreFieldNames != null)
			{
				for(int i =0; i < scoreFieldNames.Length; ++i)
				{
					fieldSet.Add(scoreFieldNames[i]);
				}
				_fieldNames = new string[fieldSet.Count];
			}
			else
			{
				_fieldNames = new string[fieldSet.Count];
			}
			fieldSet.CopyTo(_fieldNames);

			_alienGamespyId = new int[users.Length];
			for ( int i = 0; i < users.Length; i++ )
			{
				_alienGamespyId[i] = users[i].gamespyId;
			}

			_users = users;
		}
	
		
		override protected RequestStatus Update() 
		{
			// The search has no filter and no sort; it is narrowed by the owner id list and asks
			// for as many rows as there are users, from page 1.
			RequestState state = _dataTable.Search(_fieldNames,string.Empty,null,_alienGamespyId,_alienGamespyId.Length,1);
			switch (state)
			{
			case RequestState.Complete:
				if(_dataTable.Result != SakeRequestResult.NoError)
				{
					failureCode = _dataTable.Result.ToString();
					failureDetails = _dataTable.ResultMessage;
					return RequestStatus.Failure;
				}
				else
				{ //parse result
					// Control parsed return objects
					List<Record> records = _dataTable.Search_Records;
					_scores = new ScoreRecord[records.Count];
					for (int i=0; i < records.Count; i++) {
						Dictionary<string, object> propertyMap = new Dictionary<string, object>();
						Record record = records[i];
						List<Field> fields = record.Fields;
						int recordId = -1;
						int ownerId = -1;
						for (int j=0; j < fields.Count; j++) {
							object obj = GameSpyUtil.GetFieldObject(fields[j]);
							if(fields[j].Name == OWNER_ID_FIELD) {
								ownerId = int.Parse(fields[j].ValueString);
							}
							else if(fields[j].Name == RECORD_ID_FIELD) {
								recordId = int.Parse(fields[j].ValueString);
							}
							else if( ! propertyMap.ContainsKey( fields[j].Name )) {
								propertyMap.Add( fields[j].Name, obj);
							}
						}
						// A record is kept only through a matching user: when ownerId is missing
						// or is not among the given users, that slot of _scores stays null. If the
						// same id appears twice in users, the last match wins.
						if (ownerId != -1) {
							for (int k = 0; k < _users.Length; k++) {
								if (_users[k].gamespyId == ownerId) {
									_scores[i] = new ScoreRecord(_users[k],propertyMap,recordId);
								}
							}
						}
					}
					return RequestStatus.Success;
				}
			default:
				break;
			}
			
			return RequestStatus.Pending;
		}
		
	}
}
