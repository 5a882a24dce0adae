/*
 * Pages through a score table sorted on one field and turns each record into a ScoreRecord with
 * its owner, record id, name and remaining fields. Update is polled until Success or Failure.
 * RequestNextPage and RequestPreviousPage reset the request, move the page counter and execute
 * again. An empty page is taken as the end of the table: the counter steps back, and that page
 * becomes the upper bound for later paging.
 */
using System;
using System.Collections.Generic;
using Gamespy.Common;
using Gamespy.CloudStorage;

namespace Zenmetor.GameSpy
{
	/// <summary>
	/// Request for retrieving top scores from the GameSpy server.
	/// </summary>
	public class QueryTopScoresRequest : Request
	{
		public enum SortOrder { Ascend, Descend }
		
		protected ScoreRecord[] _scoreRecords;
		public ScoreRecord[] scoreRecords
		{
			get { return _scoreRecords; }
			protected set { _scoreRecords = value; }
		}		

		private GameDataTable _dataTable;
		private string[] _fieldNames;
		private string _sort;
		private int _limit;
		private int _currentPage;
		private int _lastPage;
		private string _filter;
		
		public QueryTopScoresRequest(GameSpy parent, 
				string scoreTableName,
				string[] queryFields,
				string sortField,
				SortOrder order,
				int limit, string optionalFilter) : base(parent)
		{
			_dataTable = new GameDataTable(account.SecurityToken,scoreTableName);
			
			string order_str = order == SortOrder.Ascend ? " asc " : " desc";
			
			_sort =  sortField + order_str;
			
			_limit = limit;
			_currentPage = 1;
			
			// The three identity fields always take the last three slots after the caller's
			// fields, so they are requested even when the caller left them out.
			_fieldNames = new string[queryFields.Length + 3];
			Array.Copy(queryFields,_fieldNames,queryFields.Length);
			_fieldNames[_fieldNames.Length - 3] = OWNER_ID_FIELD;
			_fieldNames[_fieldNames.Length - 2] = RECORD_ID_FIELD;
			_fieldNames[_fieldNames.Length - 1] = NAME_FIELD;
			
			// Starting upper bound for paging; it is lowered as soon as a page comes back empty.
			_lastPage = 100;
			_filter = optionalFilter;
		}
		
		override protected RequestStatus Update()
		{
			RequestState state = _dataTable.Search(_fieldNames, _filter, _sort, null, _limit, _currentPage);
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
					List<Record> records = _dataTable.Search_Records;
					if(records.Count == 0)
					{
						// Example: if page 4 comes back with no records, both counters become 3,
						// so a later RequestNextPage asks for page 3 again. _scoreRecords is not
						// replaced here and still holds the previous page's results.
						_lastPage=--_currentPage;
						return RequestStatus.Success;
					}
					else
					{
						_scoreRecords = new ScoreRecord[records.Count];		
						for (int i=0; i < records.Count; i++)
						{
							Record record = records[i];
							List<Field> fields = record.Fields;
							int ownerId = -1;
							int recordId = -1;
							string name = string.Empty;
							Dictionary<string, object> propertyMap = new Dictionary<string, object>(); //don't use second copy of property from parser
							for (int j=0; j < fields.Count; j++)
							{
								if(fields[j].Name == OWNER_ID_FIELD)
								{
									ownerId = int.Parse(fields[j].ValueString);
								}
								else if(fields[j].Name == RECORD_ID_FIELD)
								{
									recordId = int.Parse(fields[j].ValueString);
								}
								else if(fields[j].Name == NAME_FIELD)
								{
									name = fields[j].ValueString;		
								}
								else
								{
									object obj = GameSpyUtil.GetFieldObject(fields[j]);
									// Fields other than the three identity ones go into the
									// property map, which keeps the first value when a name
									// repeats.
									if( ! propertyMap.ContainsKey( fields[j].Name )) propertyMap.Add( fields[j].Name, obj);
								}
							}
							UserIdentity user = new UserIdentity(ownerId, name);
							_scoreRecords[i] = new ScoreRecord( user, propertyMap, recordId);
						}
					}
					return RequestStatus.Success;
				}
			default:
				break;
			}
			
			return RequestStatus.Pending;
		}
		
		public void RequestNextPage()
		{
			Reset();
			_currentPage++;
			// The page moves forward at most to _lastPage. Once the end is known, asking past it
			// fetches the last page again.
			if(_currentPage>_lastPage)
			{
				_currentPage = _lastPage;
			}
			Execute();
		}
		
		public void RequestPreviousPage()
		{
			Reset();
			_currentPage--;
			// Going below page 1 puts the counter back and throws before Execute, so no search is
			// started.
			if(_currentPage<1)
			{
				_currentPage = 1;
				throw new ApplicationException("previous page doesn't exist");
			}
			Execute();
		}
	}
}
