// Part of the local GameSpy stand-in server: Sake record calls (create, update and delete by record id by any logged-in caller, own records, search with filter/sort/owner ids/paging, count; per-owner record limits).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Gamespy.CloudStorage;
using Gamespy.Common;

namespace Gamespy
{
	internal static class SakeTables
	{
		public static void Insert(ServerData data, string table, int ownerId, Dictionary<string, string> values)
		{
			List<Dictionary<string, string>> rows;
			if (!data.Tables.TryGetValue(table, out rows))
			{
				rows = new List<Dictionary<string, string>>();
				data.Tables[table] = rows;
			}
			Dictionary<string, string> row = new Dictionary<string, string>(values);
			row[SakeSchema.RECORD_ID] = (data.NextRecordId++).ToString(CultureInfo.InvariantCulture);
			row[SakeSchema.OWNER_ID] = ownerId.ToString(CultureInfo.InvariantCulture);
			row[SakeSchema.CREATED_AT] = SakeSchema.FormatDate(DateTime.UtcNow.AddSeconds(data.ClockOffsetSeconds));
			rows.Add(row);
		}

		static List<Dictionary<string, string>> Rows(ServerData data, string table)
		{
			List<Dictionary<string, string>> rows;
			return data.Tables.TryGetValue(table, out rows) ? rows : new List<Dictionary<string, string>>();
		}

		static int Owner(Dictionary<string, string> row)
		{
			return int.Parse(row[SakeSchema.OWNER_ID], CultureInfo.InvariantCulture);
		}

		static Dictionary<string, string> Find(ServerData data, string table, int recordId)
		{
			string id = recordId.ToString(CultureInfo.InvariantCulture);
			return Rows(data, table).Find(r => r[SakeSchema.RECORD_ID] == id);
		}

		static SakeRequestResult Check(ServerData data, string ticket, string table, out int caller, out Dictionary<string, FieldType> columns)
		{
			caller = StandInServer.ProfileOf(data, ticket);
			columns = SakeSchema.Columns(table);
			if (caller <= 0)
				return SakeRequestResult.LoginTicketInvalid;
			return columns == null ? SakeRequestResult.TableNotFound : SakeRequestResult.NoError;
		}

		static SakeRequestResult Values(Record record, Dictionary<string, FieldType> columns, Dictionary<string, string> values)
		{
			foreach (Field field in record.Fields)
			{
				FieldType type;
				if (!columns.TryGetValue(field.Name, out type) || SakeSchema.IsSystemColumn(field.Name))
					return SakeRequestResult.FieldNotFound;
				string stored = SakeSchema.Store(type, field);
				if (stored == null)
					return SakeRequestResult.FieldTypeInvalid;
				values[field.Name] = stored;
			}
			return SakeRequestResult.NoError;
		}

		public static SakeRequestResult Create(ServerData data, string ticket, string table, Record record)
		{
			int caller;
			Dictionary<string, FieldType> columns;
			SakeRequestResult result = Check(data, ticket, table, out caller, out columns);
			if (result != SakeRequestResult.NoError)
				return result;
			int limit = SakeSchema.RecordsPerOwner(table);
			if (limit > 0 && Rows(data, table).Count(r => Owner(r) == caller) >= limit)
				return SakeRequestResult.RecordLimitReached;
			Dictionary<string, string> values = new Dictionary<string, string>();
			result = Values(record, columns, values);
			if (result == SakeRequestResult.NoError)
				Insert(data, table, caller, values);
			return result;
		}

		public static SakeRequestResult Update(ServerData data, string ticket, string table, int recordId, Record record)
		{
			int caller;
			Dictionary<string, FieldType> columns;
			SakeRequestResult result = Check(data, ticket, table, out caller, out columns);
			if (result != SakeRequestResult.NoError)
				return result;
			Dictionary<string, string> row = Find(data, table, recordId);
			if (row == null)
				return SakeRequestResult.RecordNotFound;
			Dictionary<string, string> values = new Dictionary<string, string>();
			result = Values(record, columns, values);
			if (result == SakeRequestResult.NoError)
			{
				foreach (KeyValuePair<string, string> value in values)
					row[value.Key] = value.Value;
			}
			return result;
		}

		public static SakeRequestResult Delete(ServerData data, string ticket, string table, int recordId)
		{
			int caller;
			Dictionary<string, FieldType> columns;
			SakeRequestResult result = Check(data, ticket, table, out caller, out columns);
			if (result != SakeRequestResult.NoError)
				return result;
			Dictionary<string, string> row = Find(data, table, recordId);
			if (row == null)
				return SakeRequestResult.RecordNotFound;
			data.Tables[table].Remove(row);
			return SakeRequestResult.NoError;
		}

		public static SakeRequestResult GetMyRecords(ServerData data, string ticket, string table, string[] fields, out List<Record> records)
		{
			int caller = StandInServer.ProfileOf(data, ticket);
			return Search(data, ticket, table, fields, null, null, new int[] { caller }, 0, 1, out records);
		}

		public static SakeRequestResult Search(ServerData data, string ticket, string table, string[] fields, string filter, string sort,
			int[] ownerIds, int perPage, int page, out List<Record> records)
		{
			records = new List<Record>();
			IEnumerable<Dictionary<string, string>> rows;
			Dictionary<string, FieldType> columns;
			SakeRequestResult result = Select(data, ticket, table, filter, ownerIds, out rows, out columns);
			if (result != SakeRequestResult.NoError)
				return result;
			foreach (string field in fields ?? new string[0])
			{
				if (!columns.ContainsKey(field))
					return SakeRequestResult.FieldNotFound;
			}
			if (!string.IsNullOrWhiteSpace(sort))
			{
				string[] parts = sort.Trim().Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				FieldType type;
				bool descending = parts.Length == 2 && parts[1].Equals("desc", StringComparison.OrdinalIgnoreCase);
				if (parts.Length > 2 || !columns.TryGetValue(parts[0], out type) || (parts.Length == 2 && !descending && !parts[1].Equals("asc", StringComparison.OrdinalIgnoreCase)))
					return SakeRequestResult.SortInvalid;
				string column = parts[0];
				Comparer<IComparable> order = Comparer<IComparable>.Create(SakeSchema.Compare);
				Func<Dictionary<string, string>, IComparable> key = r => SakeSchema.Value(type, r.ContainsKey(column) ? r[column] : null);
				rows = descending ? rows.OrderByDescending(key, order) : rows.OrderBy(key, order);
			}
			if (perPage > 0)
				rows = rows.Skip((Math.Max(page, 1) - 1) * perPage).Take(perPage);
			foreach (Dictionary<string, string> row in rows)
			{
				List<Field> output = new List<Field>();
				foreach (string field in fields ?? new string[0])
					output.Add(SakeSchema.Output(field, columns[field], row.ContainsKey(field) ? row[field] : null));
				records.Add(new Record(output));
			}
			return SakeRequestResult.NoError;
		}

		public static SakeRequestResult Count(ServerData data, string ticket, string table, string filter, out int count)
		{
			count = 0;
			IEnumerable<Dictionary<string, string>> rows;
			Dictionary<string, FieldType> columns;
			SakeRequestResult result = Select(data, ticket, table, filter, null, out rows, out columns);
			if (result == SakeRequestResult.NoError)
				count = rows.Count();
			return result;
		}

		static SakeRequestResult Select(ServerData data, string ticket, string table, string filter, int[] ownerIds,
			out IEnumerable<Dictionary<string, string>> rows, out Dictionary<string, FieldType> columns)
		{
			rows = null;
			int caller;
			SakeRequestResult result = Check(data, ticket, table, out caller, out columns);
			if (result != SakeRequestResult.NoError)
				return result;
			Func<Dictionary<string, string>, bool> test;
			try
			{
				test = SakeFilter.Parse(filter, columns);
			}
			catch (FormatException)
			{
				return SakeRequestResult.FilterInvalid;
			}
			rows = Rows(data, table).Where(r => (ownerIds == null || ownerIds.Length == 0 || ownerIds.Contains(Owner(r))) && test(r)).ToList();
			return SakeRequestResult.NoError;
		}
	}
}
