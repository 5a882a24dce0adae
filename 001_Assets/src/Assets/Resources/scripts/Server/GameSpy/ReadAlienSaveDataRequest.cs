/*
 * Reads chosen fields of another user's save record, selected by that user's id, and flattens the
 * returned fields into one name-to-value dictionary. Update is polled until Success or Failure.
 */
using System.Collections.Generic;
using Gamespy.Common;
using Gamespy.CloudStorage;

namespace Zenmetor.GameSpy
{
	public class ReadAlienSaveDataRequest: Request
	{
		// Query gamerdata
		protected Dictionary<string, object> _data;
		public Dictionary <string, object> data
		{
			get { return _data; }
			protected set { _data = value; }
		}
		
		private GameDataTable _dataTable;
		private string[] _fieldNames;
		private int[] _alienGamespyId;

		public ReadAlienSaveDataRequest(GameSpy parent, string saveTableName, string[] fieldNames, UserIdentity alien) : base(parent) 
		{
			_dataTable = new GameDataTable(account.SecurityToken,saveTableName);
			// The field list is used exactly as given, with no id or name fields added.
			_fieldNames = fieldNames;
			_alienGamespyId = new int[1] {alien.gamespyId};
		}
		
		override protected RequestStatus Update() 
		{
			int localOffset = 1;
			int localNumberOfRowsToReturn = 1;
			// Both trailing arguments are 1, so the search asks for at most one row from the first
			// page.
			RequestState state = _dataTable.Search(_fieldNames,string.Empty,null,_alienGamespyId,localOffset,localNumberOfRowsToReturn);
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
				{
					//parse result
					List<Record> records = _dataTable.Search_Records;
					// Control parsed return objects
					_data = new Dictionary<string,object>();
					for (int i=0; i < records.Count; i++) {
						Record record = records[i];
						List<Field> fields = record.Fields;
						for (int j=0; j < fields.Count; j++) {
								object obj = GameSpyUtil.GetFieldObject(fields[j]);
							// When the same field name occurs more than once, the first value read
							// is kept.
							if( ! _data.ContainsKey( fields[j].Name )) _data.Add( fields[j].Name, obj);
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
