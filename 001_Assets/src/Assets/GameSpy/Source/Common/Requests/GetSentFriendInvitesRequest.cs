using System;
using System.Collections.Generic;
using System.Globalization;
using Gamespy.CloudStorage;
using Gamespy.Common;

namespace Zenmetor.GameSpy
{
    /// <summary>
    /// Lists undelivered invites from the given user's rows, newest first, as Message objects.
    /// </summary>
    public class GetSentFriendInvitesRequest : Request
    {
        private GameDataTable _dataTable;

        private string _filter;
        private Message[] _messages;

        private string[] _fieldNames;
        private int _numToQuery;

        public GetSentFriendInvitesRequest(GameSpy parent,
                                    string messageTableName,
                                    string[] fieldNames,
                                    UserIdentity recipient,
                                    int numToQuery)
            : base(parent) {
            _dataTable = new GameDataTable(account.SecurityToken, messageTableName);
            // The filter is on ownerid, so the recipient argument is the owner of the invite rows.
            _filter = "ownerid=" + Convert.ToString(recipient.gamespyId) + " and message = 'invite' and delivered = 'false'";
            HashSet<string> fieldSet = new HashSet<string>();
            if (fieldNames != null) {
                for (int i = 0; i < fieldNames.Length; i++) {
                    fieldSet.Add(fieldNames[i]);
                }
            }
            // These four fields are always fetched because Update reads them by name. Every other
            // field becomes message data.
            fieldSet.Add(CREATED_AT);
            fieldSet.Add("receiverid");
            fieldSet.Add("receiver_name");
            fieldSet.Add(RECORD_ID_FIELD);

            _fieldNames = new string[fieldSet.Count];
            fieldSet.CopyTo(_fieldNames);

            _numToQuery = numToQuery;
        }

        public Message[] messages {
            get { return _messages; }
        }

        protected override RequestStatus Update() {
            // Sorted newest first, and returns at most numToQuery records from page 1.
            string order = CREATED_AT + " desc";
            RequestState state = _dataTable.Search(_fieldNames, _filter, order, null, _numToQuery, 1);
            switch (state) {
                case RequestState.Complete:
                    if (_dataTable.Result != SakeRequestResult.NoError) {
                        failureCode = _dataTable.Result.ToString();
                        failureDetails = _dataTable.ResultMessage;
                        return RequestStatus.Failure;
                    }

                    List<Record> records = _dataTable.Search_Records;
                    // No matches give an empty array, not null.
                    _messages = new Message[records.Count];

                    for (int i = 0; i < records.Count; i++) {
                        Record record = records[i];
                        List<Field> fields = record.Fields;

                        Dictionary<string, object> data = new Dictionary<string, object>();
                        // Fields missing from a record keep these defaults: 0 ids, an empty name
                        // and DateTime.MinValue.
                        int recipientId = 0;
                        string recipientName = string.Empty;
                        int recordId = 0;
                        DateTime creationTime = DateTime.MinValue;

                        for (int j = 0; j < fields.Count; j++) {
                            // Because we can entice the recipient to acknowledge our friendship, I don't see why we'd notify ourselves that I sent a friend request.
                            // I do need the recipient info for control though, so I'll still retrieve it.
                            if (fields[j].Name == "receiverid") {
                                recipientId = int.Parse(fields[j].ValueString);
                            }
                            else if (fields[j].Name == RECORD_ID_FIELD) {
                                // The message line in the database has its own recordid AND gamespy records all have recordid. They aren't the same.
                                // We need to know which one to dismiss
                                recordId = int.Parse(fields[j].ValueString);                                
                            }
                            else if (fields[j].Name == "receiver_name") {
                                recipientName = fields[j].ValueString;
                            }
                            else if (fields[j].Name == CREATED_AT) {
                                // Invariant culture keeps the parse independent of device locale.
                                // A value it cannot read throws FormatException.
                                creationTime = DateTime.Parse(fields[j].ValueString, CultureInfo.InvariantCulture);
                            }
                            else {
                                // All of the other fields in the set are the cloud fields of the message.
                                object obj = GameSpyUtil.GetFieldObject(fields[j]);
                                // When a field name repeats, the first value is kept.
                                if (!data.ContainsKey(fields[j].Name)) {
                                    data.Add(fields[j].Name, obj);
                                }
                            }
                        }

                        // The sender slot holds the receiver's id and name, taken from receiverid
                        // and receiver_name.
                        UserIdentity sender = new UserIdentity(recipientId, recipientName);

                        _messages[i] = new Message(sender, data, recordId, false);
                        // All messages retrieved here are still in the mailbox
                        _messages[i].delivered = false;
                        // We've never read the messages if we just pulled them.
                        _messages[i].isRead = false;
                        _messages[i].creationTime = creationTime;
                    }
                    return RequestStatus.Success;
                case RequestState.Error:
                case RequestState.Fail:
                case RequestState.TimedOut:
                    // Let's deal with after a certain amount of time has passed.
                    break;
            }            
            return RequestStatus.Pending;
        }
    }
}
