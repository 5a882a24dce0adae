/*
 * Fetches undelivered messages addressed to one recipient, oldest first. Each record becomes a
 * Message with its sender, id, read flag, creation time and remaining fields. The constructor
 * fixes the filter and the field list; Update is then polled until Success or Failure, after which
 * messages holds the results.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using Gamespy.Common;
using Gamespy.CloudStorage;

namespace Zenmetor.GameSpy
{
	/// <summary>
	/// Request for receiving messages from the GameSpy server
	/// </summary>
	public class ReceiveMessagesRequest : Request
	{
		private GameDataTable _dataTable;
		private string _filter;
		private Message[] _messages;

		private string[] _fieldNames;
		
		private int _numToReceive;
		
		public ReceiveMessagesRequest(GameSpy parent, string messageTableName, string[] fieldNames, UserIdentity recipient, int numToReceive, string optionalFilter) : base(parent)
		{
			_dataTable = new GameDataTable(account.SecurityToken, messageTableName);
			
			// A null recipient maps to receiver id 0, and the parser later marks records with
			// receiverid 0 as local.
			int receiverId = recipient == null ? 0 : recipient.gamespyId;
			
			// Example: recipient id 42 with no extra filter gives (receiverid=42) and
			// delivered='false'; an optional filter is joined on with and.
			_filter = string.Format("({0}={1}) and {2}='false'", "receiverid", Convert.ToString(receiverId), "delivered");
			if ( !string.IsNullOrEmpty(optionalFilter) )
				_filter += " and " + optionalFilter;
			
			HashSet<string> fieldSet = new HashSet<string>();
			for(int i =0; i < fieldNames.Length; ++i)
			{
				fieldSet.Add(fieldNames[i]);
			}
			// The fields the parser reads by name are always added, so any record can be turned
			// into a Message whatever fieldNames contains.
			fieldSet.Add(CREATED_AT);
			fieldSet.Add(OWNER_ID_FIELD);
			fieldSet.Add(RECORD_ID_FIELD);
			fieldSet.Add("sender_name");
			fieldSet.Add("acknowledged");
			fieldSet.Add("receiverid");

			_fieldNames =  new string[fieldSet.Count];
			fieldSet.CopyTo(_fieldNames);
			
			_numToReceive = numToReceive;
		}
		
		public Message[] messages
		{
			get { return _messages; }
		}
		
		override protected RequestStatus Update() 
		{
			string sort = "created_at asc";
				
			// Returns at most _numToReceive messages from page 1, sorted by creation time
			// ascending.
			RequestState state = _dataTable.Search(_fieldNames,_filter,sort,null,_numToReceive,1);
			switch (state) {
			case RequestState.Complete :
				if(_dataTable.Result != SakeRequestResult.NoError)
				{
					failureCode = _dataTable.Result.ToString();
					failureDetails = _dataTable.ResultMessage;
					return RequestStatus.Failure;
				}
				else
				{ //parse result
					List<Record> records = _dataTable.Search_Records;
					// Control parsed return objects
					_messages = new Message[records.Count];
					for (int i=0; i < records.Count; i++) {
						Record record = records[i];
						List<Field> fields = record.Fields;
						Dictionary<string, object> propertyMap = new Dictionary<string, object>();
						
						int ownerId = 0;
						string nick = string.Empty;
						int messageID = 0;
						bool acknowledged = false;
						bool isLocal = false;
						
						DateTime createdAt = DateTime.MinValue;
						
						for (int j=0; j < fields.Count; j++) 
						{
							if(fields[j].Name == OWNER_ID_FIELD) 
							{
								ownerId = int.Parse(fields[j].ValueString);
							}
							else if(fields[j].Name == RECORD_ID_FIELD)
							{
								messageID = int.Parse(fields[j].ValueString);
							}
							else if(fields[j].Name == "sender_name")
							{
								nick = fields[j].ValueString;
							}
							else if(fields[j].Name == "acknowledged")
							{
								// bool.Parse accepts only true or false text, ignoring case, and
								// throws otherwise. The int.Parse and DateTime.Parse calls nearby
								// likewise throw on unreadable values, which ends this Update call
								// with an exception.
								acknowledged = bool.Parse(fields[j].ValueString);
							}
							else if(fields[j].Name == "receiverid")
							{
								isLocal = int.Parse(fields[j].ValueString) == 0;
							}
							else if(fields[j].Name == CREATED_AT)
							{
								createdAt = DateTime.Parse(fields[j].ValueString, CultureInfo.InvariantCulture);
							}
							else
							{
								// Only fields not handled above reach the property map, which
								// keeps the first value for each name.
								object obj = GameSpyUtil.GetFieldObject(fields[j]);
								if( ! propertyMap.ContainsKey( fields[j].Name )) propertyMap.Add( fields[j].Name, obj);
							}
						}
						
						UserIdentity sender = new UserIdentity(ownerId, nick);
						_messages[i] = new Message( sender, propertyMap, messageID, isLocal);
						// Every message is built as undelivered, matching the filter. acknowledged
						// becomes isRead, and a missing created_at leaves creationTime at
						// DateTime.MinValue.
						_messages[i].delivered = false;
						_messages[i].isRead = acknowledged;
						_messages[i].creationTime = createdAt;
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
