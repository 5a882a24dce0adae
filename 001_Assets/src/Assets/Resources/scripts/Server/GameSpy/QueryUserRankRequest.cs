using System;
using Gamespy.CloudStorage;
using Gamespy.Common;
using System.Xml;


namespace Zenmetor.GameSpy
{
	/// <summary>
	/// Request to get current User rank on the GameSpy server.
	/// </summary>
	public class QueryUserRankRequest : Request
	{
		public enum SortOrder { Ascend, Descend }
		
		private GameDataTable _dataTable;
		private UserIdentity _user;
		
		//to get user rank we requests records which lay before current user records (intermediate rank) and filtered record which lay before usere records too but not equal
		// and intermediate rank + count of filtered records = rank of user
		//Rank needs to be requested via two request because we don't have group by  SQL statement in GS SQL language.
		private int _intermediateRank;
		private string _filterForDifferent;
		private string _filterForEquals;
		private int _userRank;
		
		
		public QueryUserRankRequest(GameSpy parent, string tableName, UserIdentity user, 
		                            string rankField, object userRankFieldValue, SortOrder rankOrder,
		                            string secondaryField, object userSecondaryFieldValue, SortOrder secondaryFieldOrder, string optionalFilter
		                            ) : base(parent)
		{
			_dataTable = new GameDataTable(account.SecurityToken,tableName);
			_userRank=-1;
			_intermediateRank = -1;
			
			/*
			 * the root of below is that data time parsed in utc format ("2011-07-29T21:57:34.823") as "2011-07-29T21:57:34.823" but applied as local tz ("2011-07-29T21:57:34.823-07:00")
			 * it's expected to be during application work only, because records in database has come already in timezone-transfer state
			 */
			if (userRankFieldValue.GetType() == typeof(DateTime))
			{
				// DateTime values are written as UTC XML text, so they compare as strings against
				// the server's stored values.
				userRankFieldValue = XmlConvert.ToString((DateTime) userRankFieldValue, XmlDateTimeSerializationMode.Utc);
			}
			if (userSecondaryFieldValue.GetType() == typeof(DateTime))
			{
				userSecondaryFieldValue = XmlConvert.ToString((DateTime) userSecondaryFieldValue, XmlDateTimeSerializationMode.Utc);
			}

			string comp = rankOrder == SortOrder.Ascend ? "<" : ">";
			// Counts records strictly ahead of the user. With ascending order a smaller value
			// ranks higher.
			_filterForDifferent =  rankField + comp + "'" + userRankFieldValue.ToString() + "'";
			if ( !string.IsNullOrEmpty(optionalFilter) )
				_filterForDifferent += " and " + optionalFilter;

			comp = secondaryFieldOrder == SortOrder.Ascend ? "<" : ">";
			// Counts records tied on the rank field that win on the secondary field. The user's
			// own records are excluded through ownerid.
			_filterForEquals = rankField + "='" + userRankFieldValue + "' and " + secondaryField + comp + "'" + userSecondaryFieldValue.ToString() + "' and ownerid!=" + user.gamespyId;
			if ( !string.IsNullOrEmpty(optionalFilter) )
				_filterForEquals += " and " + optionalFilter;
		}
		
		public int userRank
		{
			get { return _userRank; }
		}
		
		override protected RequestStatus Update()
		{
			RequestState state;
			// The -1 sentinels order the two counts. The first count runs until it succeeds, then
			// the second count starts on the next Update. A count of 0 is enough to move on.
			if(_intermediateRank < 0)
			{
				state = _dataTable.GetRecordCount(_filterForDifferent);
				switch(state)
				{
				case RequestState.Complete:
				{
					if(_dataTable.Result != SakeRequestResult.NoError)
					{
						failureCode = _dataTable.Result.ToString();
						failureDetails = _dataTable.ResultMessage;
						return RequestStatus.Failure;
					}
					else
					{ //parse result
						_intermediateRank = _dataTable.GetRecordCount_Count ;	
					}
					break;
				}
				default:
					break;
				}
			}
			else if(_userRank<0)
			{
				state = _dataTable.GetRecordCount(_filterForEquals);
				switch(state)
				{
				case RequestState.Complete:
				{
					if(_dataTable.Result != SakeRequestResult.NoError)
					{
						failureCode = _dataTable.Result.ToString();
						failureDetails = _dataTable.ResultMessage;
						return RequestStatus.Failure;
					}
					else
					{ //parse result
						// Example: 12 records strictly ahead and 3 tied records ahead on the
						// secondary field give rank 12 + 3 + 1 = 16.
						_userRank = _intermediateRank+_dataTable.GetRecordCount_Count + 1;
						return RequestStatus.Success;
					}
				}
				default:
					break;
				}
			}
			
			return RequestStatus.Pending;
		}
		
	}
}
