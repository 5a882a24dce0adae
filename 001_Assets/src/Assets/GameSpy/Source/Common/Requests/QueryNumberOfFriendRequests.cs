/*
 * Counts messages for one recipient per message type. It issues one record-count query per type,
 * in turn, and stores each count under its type in MessageAmounts.
 */
using System.Collections.Generic;
using Gamespy.CloudStorage;
using Gamespy.Common;

namespace Zenmetor.GameSpy
{
    public class QueryNumberOfMessagesRequest : Request
    {
        private GameDataTable _dataTable;
        private string[] _filters;
        private int _currTypeQueried;

        private string[] _types;
        private Dictionary<string, int> _messagesAmounts;

        public QueryNumberOfMessagesRequest(GameSpy parent,
                                            string messageTableName,
                                            UserIdentity recipient,
                                            string[] types,
                                            string field,
                                            string optionalFilter)
            : base(parent) {
            _dataTable = new GameDataTable(account.SecurityToken, messageTableName);

            _messagesAmounts = new Dictionary<string, int>();
            // Duplicate entries in types make Dictionary.Add throw in the constructor; every
            // listed type starts at 0, so each key exists before its query runs.
            _filters = new string[types.Length];
            
            for(int i = 0; i < types.Length; i++) {
                // default reset of amounts to zero
                _messagesAmounts.Add(types[i], 0);

                // E.g. recipient 42, field message and type invite give receiverid=42 and
                // message='invite'; only the type is quote-escaped, and optionalFilter is appended
                // with and.
                _filters[i] = "receiverid=" + recipient.gamespyId + " and " + field + "='" + EscapeFilterValue(types[i]) + "'";
                if (!string.IsNullOrEmpty(optionalFilter)) {
                    _filters[i] = _filters[i] + " and " + optionalFilter;
                    // Optional filter might not be the same for each index, but probably should.  Since we'd be testing
                    // the same ownerid.
                }
            }
            _types = types;

            _currTypeQueried = 0;
        }

        public Dictionary<string, int> MessageAmounts {
            get { return _messagesAmounts; }
        }

        protected override RequestStatus Update() {
            if (_currTypeQueried >= _types.Length) {
                return RequestStatus.Success;
            }
            // The filter for the current type is sent again on each poll until it completes.
            RequestState state = _dataTable.GetRecordCount(_filters[_currTypeQueried]);
            switch (state) {
                case RequestState.Complete:
                    if (_dataTable.Result != SakeRequestResult.NoError) {
                        failureCode = _dataTable.Result.ToString();
                        failureDetails = _dataTable.ResultMessage;

                        // A failure empties the whole dictionary, discarding the counts already
                        // gathered for earlier types.
                        _messagesAmounts.Clear();

                        return RequestStatus.Failure;
                    }
                    _messagesAmounts[_types[_currTypeQueried]] = _dataTable.GetRecordCount_Count;
                    // Moving to the next type returns Pending; Success comes on the poll after the
                    // last count.
                    _currTypeQueried++;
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
