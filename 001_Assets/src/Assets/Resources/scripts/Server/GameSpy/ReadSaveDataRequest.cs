/*
 * Loads save records through GetMyRecords for the requested fields. It exposes them as a
 * name-to-value dictionary, plus a UserIdentity built from the account's profile id and the stored
 * name. Update is polled until Success or Failure.
 */
using System;
using System.Collections.Generic;
using Gamespy.Common;
using Gamespy.CloudStorage;

namespace Zenmetor.GameSpy
{
	public class ReadSaveDataRequest : Request
	{
		protected Dictionary<string, object> _data;
		public Dictionary <string, object> data
		{
			get { return _data; }
			protected set { _data = value; }
		}
		
		
		protected UserIdentity _userIdentity;
		public UserIdentity userIdentity
		{
			get { return _userIdentity; }
		}
		
		private GameDataTable _dataTable;
		private string[] _fieldNames;

		
		public ReadSaveDataRequest(GameSpy parent, string saveTableName, string[] fieldNames) : base(parent)
		{
			_dataTable = new GameDataTable(account.SecurityToken,saveTableName);

			// The set removes duplicate names and makes sure NAME_FIELD and RECORD_ID_FIELD are
			// always requested.
			HashSet<string> fieldSet = new HashSet<string>();
			for(int i =0; i < fieldNames.Length; ++i)
			{
				fieldSet.Add(fieldNames[i]);
			}
			fieldSet.Add(NAME_FIELD);
			fieldSet.Add(RECORD_ID_FIELD);

			_fieldNames = new string[fieldSet.Count];
			fieldSet.CopyTo(_fieldNames);
		}
		
		override protected RequestStatus Update()
		{
			RequestState state = _dataTable.GetMyRecords(_fieldNames);
			switch (state)
			{
			case RequestState.Complete:
				if(_dataTable.Result != SakeRequestResult.NoError) {
					failureCode = _dataTable.Result.ToString();
					failureDetails = _dataTable.ResultMessage;
					return RequestStatus.Failure;
				}
				else
				{ //parse result
					List<Record> records = _dataTable.GetMyRecords_Records;
					// Control parsed return objects
					_data = new Dictionary<string,object>();
					
					// nick stays null until the name field is seen, so an identity built from an
					// earlier field carries a null name, and the last field processed decides the
					// final identity. With no records or no fields, _userIdentity is not assigned
					// here.
					string nick = null;
					for (int i=0; i < records.Count; i++) 
					{
                        Record record = records[i];
						List<Field> fields = record.Fields;
						for (int j=0; j < fields.Count; j++) {

							if(fields[j].Name == NAME_FIELD)
							{
								nick = fields[j].ValueString;
							}
							object obj = GameSpyUtil.GetFieldObject(fields[j]);
							// Across all records, the first value for each field name is kept.
							if( ! _data.ContainsKey( fields[j].Name )) _data.Add( fields[j].Name, obj);
							// Build User
							_userIdentity = new UserIdentity(account.Authenticate_ProfileId, nick);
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
