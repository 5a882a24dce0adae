// Part of the local GameSpy stand-in server: the Sake tables set up for the game (columns, per-owner record limits) and how column values are stored, returned and compared.
using System;
using System.Collections.Generic;
using System.Globalization;
using Gamespy.Common;

namespace Gamespy
{
	internal static class SakeSchema
	{
		public const string RECORD_ID = "recordid";
		public const string OWNER_ID = "ownerid";
		public const string CREATED_AT = "created_at";
		const string DATE_FORMAT = "yyyy-MM-ddTHH:mm:ss.fffffff";
		const DateTimeStyles UTC = DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal;

		static readonly Dictionary<string, Dictionary<string, FieldType>> _tables = new Dictionary<string, Dictionary<string, FieldType>>();
		static readonly Dictionary<string, int> _recordsPerOwner = new Dictionary<string, int>();

		static SakeSchema()
		{
			Table("player_data_and", 1,
				"player_name:s player_level:i hard_currency:i contested_soft:i push_token:s build_tag:s device_id:s last_update_time:d " +
				"leader_id:s leader_level:i ability_level:i coop_msg_ack_time:d friend_slots_purchased:i is_banned:b " +
				"event_score_1:i event_score_1_time:d event_score_2:i event_score_2_time:d " +
				"player_save:x player_save_2:x player_save_3:x player_save_4:x");
			Table("messages_and", 0, "message:s message_text:s receiverid:i receiver_name:s sender_name:s delivered:b acknowledged:b");
			Table("friends_and", 0, "friendname1:s friend_id:i friendname2:s is_active:b");
			Table("server_status_and", 0,
				"is_available:b localized_message_id:s message_param_1:s message_param_2:s message_param_3:s non_localized_message:s excluded_versions:s");
		}

		static void Table(string name, int recordsPerOwner, string columns)
		{
			Dictionary<string, FieldType> table = new Dictionary<string, FieldType>();
			table[RECORD_ID] = FieldType.intValue;
			table[OWNER_ID] = FieldType.intValue;
			table[CREATED_AT] = FieldType.dateAndTimeValue;
			foreach (string column in columns.Split(' '))
			{
				string[] parts = column.Split(':');
				table[parts[0]] = parts[1] == "i" ? FieldType.intValue : parts[1] == "b" ? FieldType.booleanValue :
					parts[1] == "d" ? FieldType.dateAndTimeValue : parts[1] == "x" ? FieldType.binaryDataValue : FieldType.unicodeStringValue;
			}
			_tables[name] = table;
			_recordsPerOwner[name] = recordsPerOwner;
		}

		public static Dictionary<string, FieldType> Columns(string table)
		{
			Dictionary<string, FieldType> columns;
			return table != null && _tables.TryGetValue(table, out columns) ? columns : null;
		}

		public static int RecordsPerOwner(string table)
		{
			return _recordsPerOwner[table];
		}

		public static bool IsSystemColumn(string column)
		{
			return column == RECORD_ID || column == OWNER_ID || column == CREATED_AT;
		}

		public static string FormatDate(DateTime utc)
		{
			return utc.ToString(DATE_FORMAT, CultureInfo.InvariantCulture);
		}

		// The stored form of a value a client sends; null when it does not fit the column.
		public static string Store(FieldType type, Field field)
		{
			string text = field.ValueString;
			switch (type)
			{
				case FieldType.intValue:
					int i;
					return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out i) ? i.ToString(CultureInfo.InvariantCulture) : null;
				case FieldType.booleanValue:
					bool b;
					return bool.TryParse(text, out b) ? (b ? "true" : "false") : text == "1" ? "true" : text == "0" ? "false" : null;
				case FieldType.dateAndTimeValue:
					DateTime d;
					return DateTime.TryParse(text, CultureInfo.InvariantCulture, UTC, out d) ? FormatDate(d) : null;
				case FieldType.binaryDataValue:
					return field.BinaryValue != null ? Convert.ToBase64String(field.BinaryValue) : null;
				default:
					return text;
			}
		}

		public static Field Output(string name, FieldType type, string stored)
		{
			if (type == FieldType.binaryDataValue)
				return new Field(name, type, string.IsNullOrEmpty(stored) ? new byte[0] : Convert.FromBase64String(stored));
			if (stored == null)
				stored = type == FieldType.intValue ? "0" : type == FieldType.booleanValue ? "false" : string.Empty;
			return new Field(name, type, stored);
		}

		// A stored value for comparing and sorting: a missing int, bool or string reads as its default, a missing date as null.
		public static IComparable Value(FieldType type, string stored)
		{
			switch (type)
			{
				case FieldType.intValue:
					return stored == null ? 0L : long.Parse(stored, CultureInfo.InvariantCulture);
				case FieldType.booleanValue:
					return stored == "true";
				case FieldType.dateAndTimeValue:
					return string.IsNullOrEmpty(stored) ? null : (IComparable)DateTime.Parse(stored, CultureInfo.InvariantCulture, UTC);
				case FieldType.binaryDataValue:
					return null;
				default:
					return stored ?? string.Empty;
			}
		}

		// A filter literal read as a value of the column's type: numbers and booleans may come quoted, dates in the
		// XML form or in the form DateTime.ToString gives in the client's culture.
		public static IComparable Literal(FieldType type, string text)
		{
			switch (type)
			{
				case FieldType.intValue:
					return (long)Math.Round(double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture));
				case FieldType.booleanValue:
					return text == "1" || (text != "0" && bool.Parse(text));
				case FieldType.dateAndTimeValue:
					DateTime d;
					if (DateTime.TryParse(text, CultureInfo.CurrentCulture, UTC, out d) || DateTime.TryParse(text, CultureInfo.InvariantCulture, UTC, out d))
						return d;
					throw new FormatException("not a date: " + text);
				case FieldType.binaryDataValue:
					throw new FormatException("binary columns cannot be compared");
				default:
					return text;
			}
		}

		public static int Compare(IComparable a, IComparable b)
		{
			if (a == null || b == null)
				return a == null ? (b == null ? 0 : -1) : 1;
			string s = a as string;
			if (s != null)
				return string.Compare(s, (string)b, StringComparison.OrdinalIgnoreCase);
			return a.CompareTo(b);
		}
	}
}
