/*
 * Deletes a batch of message records from a cloud table one at a time, working through the record
 * ids copied from the messages in the constructor.
 */
using Gamespy.CloudStorage;
using Gamespy.Common;

namespace Zenmetor.GameSpy
{
    public class DismissMessagesRequest : Request
    {
        private GameDataTable _dataTable;
        private int[] _recordIds;

        /// <summary>
        /// Index of the next id to delete; it moves only after a completed delete with no error, so
        /// any other state retries the same id on the next poll.
        /// </summary>
        private int _currentRecordToDismiss;

        public DismissMessagesRequest(GameSpy parent,
                                      string messageTableName,
                                      Message[] messages)
            : base(parent) {
            _recordIds = new int[messages.Length];
            for (int i = 0; i < messages.Length; i++) {
                _recordIds[i] = messages[i].recordId;
            }

            _dataTable = new GameDataTable(account.SecurityToken, messageTableName);

            _currentRecordToDismiss = 0;
        }

        public int[] RecordIds {
            get { return _recordIds; }
        }

        protected override RequestStatus Update() {
            // The end is detected on the poll after the last delete; e.g. with 2 ids the index
            // reaches 2 and the following Update returns Success, and an empty batch succeeds
            // inside Execute.
            if (_currentRecordToDismiss == _recordIds.Length) {
                return RequestStatus.Success;
            }

            RequestState state = _dataTable.DeleteRecord(_recordIds[_currentRecordToDismiss]);
            switch (state) {
                case RequestState.Complete:
                    if (_dataTable.Result != SakeRequestResult.NoError) {
                        failureCode = _dataTable.Result.ToString();
                        failureDetails = _dataTable.ResultMessage;
                        return RequestStatus.Failure;
                    }
                    _currentRecordToDismiss++;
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
