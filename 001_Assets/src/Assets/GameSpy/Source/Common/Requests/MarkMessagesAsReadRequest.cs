/*
 * Sets the acknowledged flag to true on a batch of message records, updating one record per
 * completed call, in the order the messages were given.
 */
using System.Collections.Generic;
using Gamespy.CloudStorage;
using Gamespy.Common;

namespace Zenmetor.GameSpy
{
    public class MarkMessagesAsReadRequest : Request
    {
        private GameDataTable _dataTable;
        private int[] _recordIds;

        private Record[] _records;

        private int _currentRecordToMarkAsRead;

        public MarkMessagesAsReadRequest(GameSpy parent,
                               string messageTableName,
                               Message[] messages)
            : base(parent) {
            _recordIds = new int[messages.Length];
            // One update record per message, each holding a single boolean field acknowledged with
            // value "true"; _records[i] pairs with _recordIds[i].
            _records = new Record[messages.Length];
            for (int i = 0; i < messages.Length; i++) {
                _recordIds[i] = messages[i].recordId;

                List<Field> updateFields = new List<Field>();
                updateFields.Add(new Field("acknowledged", FieldType.booleanValue, "true"));
                _records[i] = new Record(updateFields);

            }

            _dataTable = new GameDataTable(account.SecurityToken, messageTableName);

            _currentRecordToMarkAsRead = 0;
        }

        public int[] RecordIds {
            get { return _recordIds; }
        }

        protected override RequestStatus Update() {
            // The end is reported on the poll after the last update completes; an empty batch
            // succeeds straight from Execute.
            if (_currentRecordToMarkAsRead == _recordIds.Length) {
                return RequestStatus.Success;
            }

            RequestState state = _dataTable.UpdateRecord(_recordIds[_currentRecordToMarkAsRead], _records[_currentRecordToMarkAsRead]);
            switch (state) {
                case RequestState.Complete:
                    if (_dataTable.Result != SakeRequestResult.NoError) {
                        failureCode = _dataTable.Result.ToString();
                        failureDetails = _dataTable.ResultMessage;
                        return RequestStatus.Failure;
                    }
                    // The index moves only on a clean completed update, so Error, Fail and
                    // TimedOut resend the same record on the next poll until the base timeout ends
                    // the request.
                    _currentRecordToMarkAsRead++;
                    break;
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
