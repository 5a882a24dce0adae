// Stand-in for Gamespy.CloudStorage.GameDataTable (GameSpy SDK): Sake calls on one table of the local stand-in server; each completes at once (Error when its data file can't be reached, ErrorSendingRequest without network).
using System;
using System.Collections.Generic;
using System.IO;
using Gamespy.Common;

namespace Gamespy.CloudStorage
{
	public class GameDataTable
	{
		readonly string _ticket;
		readonly string _table;

		public GameDataTable(string securityToken, string tableName)
		{
			_ticket = securityToken;
			_table = tableName;
			Search_Records = new List<Record>();
			GetMyRecords_Records = new List<Record>();
		}

		public SakeRequestResult Result { get; private set; }
		public string ResultMessage { get; private set; }
		public List<Record> Search_Records { get; private set; }
		public List<Record> GetMyRecords_Records { get; private set; }
		public int GetRecordCount_Count { get; private set; }
		public DateTime GetCurrentTime_Time { get; private set; }

		RequestState Call(Func<ServerData, SakeRequestResult> call)
		{
			try
			{
				Result = StandInServer.Reachable ? StandInServer.Transact(call) : SakeRequestResult.ErrorSendingRequest;
			}
			catch (IOException e)
			{
				ResultMessage = e.Message;
				return RequestState.Error;
			}
			ResultMessage = Result == SakeRequestResult.NoError ? string.Empty : Result + " (" + _table + ")";
			return RequestState.Complete;
		}

		public RequestState CreateRecord(Record record)
		{
			return Call(d => SakeTables.Create(d, _ticket, _table, record));
		}

		public RequestState UpdateRecord(int recordId, Record record)
		{
			return Call(d => SakeTables.Update(d, _ticket, _table, recordId, record));
		}

		public RequestState DeleteRecord(int recordId)
		{
			return Call(d => SakeTables.Delete(d, _ticket, _table, recordId));
		}

		public RequestState GetMyRecords(string[] fields)
		{
			List<Record> records = new List<Record>();
			RequestState state = Call(d => SakeTables.GetMyRecords(d, _ticket, _table, fields, out records));
			GetMyRecords_Records = records;
			return state;
		}

		public RequestState Search(string[] fields, string filter, string sort, int[] ownerIds, int perPage, int page)
		{
			List<Record> records = new List<Record>();
			RequestState state = Call(d => SakeTables.Search(d, _ticket, _table, fields, filter, sort, ownerIds, perPage, page, out records));
			Search_Records = records;
			return state;
		}

		public RequestState GetRecordCount(string filter)
		{
			int count = 0;
			RequestState state = Call(d => SakeTables.Count(d, _ticket, _table, filter, out count));
			GetRecordCount_Count = count;
			return state;
		}

		public RequestState GetCurrentTime()
		{
			double offset = 0;
			RequestState state = Call(d => { offset = d.ClockOffsetSeconds; return SakeRequestResult.NoError; });
			GetCurrentTime_Time = DateTime.UtcNow.AddSeconds(offset);
			return state;
		}
	}
}
