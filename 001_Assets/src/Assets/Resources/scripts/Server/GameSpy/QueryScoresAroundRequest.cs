using Gamespy.Common;
using Gamespy.CloudStorage;
using System;
using System.Collections.Generic;

namespace Zenmetor.GameSpy
{
	/// <summary>
	/// Request for retrieving scores around the user's score from the GameSpy server.
	/// </summary>
	public class QueryScoresAroundRequest : Request
	{
		// in pvp journals for each game we query scores around score specified. Actualy only of specified
		// postions. E.g. first score equals specified record and Nth is the greatest and we request 
		// only scores less then specified. So, record are Second greatest-th, Third greatest-th and
		// so on up to Nth. This is not convinient that's why a little tricky way is choosen.
		// First of all sorting by the rule is organized (ascend/descend). After that by same rule
		// customized to the first record in specified sort order scores are requested in forward
		// and backward directions ( for example if descend sort order for forward is less 
		// and backword is greater). Two array of requested scores are combined into single array
		// and passed as a query result
		public enum Position {Greater, GreaterAndEquals, Less, LessAndEquals, Around}
		public enum SortOrder {Ascend, Descend}

		protected ScoreRecord[] _scoreRecords;
		public ScoreRecord[] scoreRecords
		{
			get { return _scoreRecords; }
			protected set { _scoreRecords = value; }
		}
		
		private GameDataTable _dataTable;
		private string[] _fieldNames; // Specify the fields to get the values for
		private string[] _filters; // in case of Around _filters.Length==2 , for other conditions - =1
		private int _current_filter_index;
		
		private int _numberOfScores;
		private SortOrder _requestedOrder;
		private SortOrder[] _currentOrder;
		private string[] _sort;

		List<ScoreRecord> _scoresPartOne;
		List<ScoreRecord> _scoresPartTwo;
		
		public QueryScoresAroundRequest(GameSpy parent, string scoreTableName, string[] queryFields, object filterScore, //filterScore is scoreValue
			int limit, Position pos, string sortField, SortOrder order, string optionalFilter) : base(parent)
		{
			_dataTable = new GameDataTable(account.SecurityToken, scoreTableName);

			_requestedOrder = order;

			//filter
			switch (pos)
			{
			case Position.Greater:
				// filterScore is inserted through its ToString with no quotes. The Around filters
				// below do the same.
				_filters = new string[] { sortField + " > " + filterScore};
				break;
			case Position.GreaterAndEquals:
				_filters = new string[] { sortField + " >= " + filterScore};
				break;
			case Position.Less:
				_filters = new string[] { sortField + " < " + filterScore};
				break;
			case Position.LessAndEquals:
				_filters = new string[] { sortField + " <= " + filterScore};
				break;
			
			case Position.Around:
			default:
				if (_requestedOrder == SortOrder.Descend)
				{
					// For Descend, part one holds the scores strictly above the anchor and part
					// two holds the anchor and the scores below it. Each filter is paired with the
					// sort at the same index.
					_filters = new string[] { sortField + " > " + filterScore, sortField + " <= " + filterScore};
				}
				else
				{
					_filters= new string[] { sortField + " < " + filterScore, sortField + " >= " + filterScore};
				}
				break;
			}

			// The optional condition is appended to every filter, so both halves of an Around
			// query are restricted the same way.
			if(optionalFilter != null && optionalFilter.Length > 0)
			{
				for(int i = 0; i < _filters.Length; ++i)
				{
					_filters[i] += " and " + optionalFilter;
				}
			}

			_current_filter_index = 0;
				
			//sort
			_sort = new string[2];
			_currentOrder = new SortOrder[2];

			_numberOfScores = limit;

			if (pos == Position.Around)
			{
				if (_requestedOrder == SortOrder.Descend)
				{
					// Part one is fetched ascending so that the scores nearest the anchor come
					// back first. It is reversed to descending after parsing, once the farthest
					// ones have been trimmed from its front.
					_sort[0] = sortField + " asc";
					_sort[1] = sortField + " desc";
					_currentOrder[0] = SortOrder.Ascend;
					_currentOrder[1] = SortOrder.Descend;

				}
				else
				{
					_sort[0] = sortField + " desc";
					_sort[1] = sortField + " asc";
					_currentOrder[0] = SortOrder.Descend;
					_currentOrder[1] = SortOrder.Ascend;
				}
			}
			else
			{
				// Only index 0 is used outside Around. The second sort stays null and is never
				// read.
				string order_str = order == SortOrder.Ascend ? " asc" : " desc";
				_sort[0] = sortField + order_str;
				_currentOrder[0] = order;
			}
			_scoresPartOne = new List<ScoreRecord>();
			_scoresPartTwo = new List<ScoreRecord>();

			_fieldNames = new string[queryFields.Length + 3];
			Array.Copy(queryFields, _fieldNames, queryFields.Length);
			_fieldNames[_fieldNames.Length - 3] = OWNER_ID_FIELD;
			_fieldNames[_fieldNames.Length - 2] = RECORD_ID_FIELD;
			_fieldNames[_fieldNames.Length - 1] = NAME_FIELD;
		}

		override protected RequestStatus Update()
		{
			string filter = _filters[_current_filter_index];
			string sort = _sort[_current_filter_index];

			// Each half asks for up to the full limit on page 1. This lets one side fill in when
			// the other side has few scores, and the merge below trims the total back to the
			// limit.
			RequestState state = _dataTable.Search(_fieldNames, filter, sort, null, _numberOfScores,1);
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
					List<ScoreRecord> scores;
					if(_current_filter_index == 0)
					{
						scores = _scoresPartOne;
					}
					else
					{
						scores = _scoresPartTwo;
					}

					for (int i=0; i < records.Count; i++)
					{
						Record record = records[i];
						List<Field> fields = record.Fields;
						int ownerId = -1;
						int recordId = -1;
						string name = string.Empty;
						// If a field name repeats, only its first value is kept.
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
								if( ! propertyMap.ContainsKey( fields[j].Name )) propertyMap.Add( fields[j].Name, obj);
							}
						}
						UserIdentity user = new UserIdentity(ownerId, name);
						scores.Add( new ScoreRecord(user, propertyMap, recordId));
					}
					// Outside Around the fetched order always equals the requested one, so no
					// reversal happens.
					if(_requestedOrder != _currentOrder[_current_filter_index])
					{ //reverse list
						scores.Reverse();
					}
			
					// The request stays Pending after the first half, so the second half's search
					// starts on the next Update.
					_current_filter_index++;
					if (_current_filter_index >= _filters.Length)
					{
						_current_filter_index=0;
						//concatinate scores
						if (_scoresPartOne.Count > _numberOfScores / 2 && _scoresPartTwo.Count > _numberOfScores / 2)
						{
							int removeCount = _scoresPartOne.Count - _numberOfScores / 2;
							_scoresPartOne.RemoveRange(0, removeCount);
							int itemsToRemove = _scoresPartTwo.Count - (_numberOfScores - _scoresPartOne.Count);
							_scoresPartTwo.RemoveRange(_scoresPartTwo.Count - itemsToRemove, itemsToRemove);
						}
						else if (_scoresPartOne.Count <= _numberOfScores / 2 && _scoresPartTwo.Count > _numberOfScores / 2)
						{
							int itemsToRemove = _numberOfScores - _scoresPartOne.Count;
							if (_scoresPartTwo.Count > itemsToRemove)
							{
								_scoresPartTwo.RemoveRange(itemsToRemove, _scoresPartTwo.Count-itemsToRemove);
							}
						}
						else if (_scoresPartTwo.Count <= _numberOfScores / 2 && _scoresPartOne.Count > _numberOfScores / 2)
						{
							int itemsToRemove = _numberOfScores - _scoresPartTwo.Count;
							if (_scoresPartOne.Count > itemsToRemove)
							{
								_scoresPartOne.RemoveRange(0, _scoresPartOne.Count-itemsToRemove);
							}
						}

						_scoresPartOne.AddRange(_scoresPartTwo);
						_scoreRecords = _scoresPartOne.ToArray();
						// Clearing the lists and resetting the index allows the same request to be
						// run again.
						_scoresPartOne.Clear();
						_scoresPartTwo.Clear();
						
						return RequestStatus.Success;
					}
			
					break;
				}
			default:
				break;
			}
			
			return RequestStatus.Pending;
		}
		
	}
}
