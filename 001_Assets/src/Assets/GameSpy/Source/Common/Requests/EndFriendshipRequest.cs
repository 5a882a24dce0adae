/*
 * Removes the friendship rows that link two users in a cloud table, in two phases. It first
 * searches for the record ids of rows naming the pair in either order, then deletes those records,
 * one per completed call. _efstate holds the phase, _recordIds holds the collected ids, and
 * _currentRecordToUpdate marks the next id to delete. If no rows match, the request ends in
 * Success without deleting anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gamespy.CloudStorage;
using Gamespy.Common;

namespace Zenmetor.GameSpy
{
    public class EndFriendshipRequest : Request
    {
        private GameDataTable _dataTable;
        private string _filter;
        private string[] _fieldNames;
        private List<int> _recordIds = new List<int>();

        private int _currentRecordToUpdate;

        private enum EFState { STATE_GETTING_RECORD, STATE_DELETING_RECORD };
        private EFState _efstate;

        public EndFriendshipRequest(GameSpy parent, string friendshipTableName, UserIdentity[] friends)
            : base(parent) {
            // With anything other than exactly two users the constructor stops here and leaves
            // _dataTable null, so the first Update, run from Execute, returns Failure with only
            // failureDetails set.
            if ((null == friends) || friends.Length != 2) {
                failureDetails = "Specify 2 users for ending their friendship";
                return;
            }

            _dataTable = new GameDataTable(account.SecurityToken, friendshipTableName);
            _efstate = EFState.STATE_GETTING_RECORD;

            string nick0 = EscapeFilterValue(friends[0].uniqueNick);
            string nick1 = EscapeFilterValue(friends[1].uniqueNick);

            // Matches both orderings of the pair; e.g. nicks a and b give (friendname1='a' and
            // friendname2='b') or (friendname1='b' and friendname2='a'), with any quotes in the
            // nicks doubled.
            _filter = "(friendname1='" + nick0 + "' and friendname2='" + nick1 + "') or " +
                        "(friendname1='" + nick1 + "' and friendname2='" + nick0 + "')";
            // Only the record id is requested, because the rows are located solely to delete them.
            _fieldNames = new string[] { Request.RECORD_ID_FIELD };
            _currentRecordToUpdate = 0;
        }

        protected override RequestStatus Update() {
            if (null == _dataTable) {
                return RequestStatus.Failure;
            }

            // first query for the record id;
            switch (_efstate) {
                case EFState.STATE_GETTING_RECORD:
                    // Asks for at most 50 matches on page 1, so one run can find and delete no
                    // more than that many rows.
                    RequestState getState = _dataTable.Search(_fieldNames, _filter, null, null, 50, 1);
                    switch (getState) {
                        case RequestState.Complete:
                            if (_dataTable.Result != SakeRequestResult.NoError) {
                                failureCode = _dataTable.Result.ToString();
                                failureDetails = _dataTable.ResultMessage;                                
                                return RequestStatus.Failure;
                            }

                            List<Record> records = _dataTable.Search_Records;
                            for (int i = 0; i < records.Count; i++) {
                                Record record = records[i];
                                List<Field> fields = record.Fields;
                                // Stays -1 when a record has no recordid field, and such records
                                // are skipped; a non-numeric value makes int.Parse throw.
                                int recordId = -1;
                                for (int j = 0; j < fields.Count; j++) {
                                    if (fields[j].Name == RECORD_ID_FIELD) {
                                        recordId = int.Parse(fields[j].ValueString);
                                    }
                                }
                                if (recordId != -1) {
                                    _recordIds.Add(recordId);
                                }
                            }

                            if (_recordIds.Count > 0) {
                                // Switching phase returns Pending, and deleting starts on the next
                                // poll.
                                _efstate = EFState.STATE_DELETING_RECORD;
                            }
                            else {
                                // nothing to delete, done
                                return RequestStatus.Success;
                            }
                            break;
                        case RequestState.Error:
                        case RequestState.Fail:
                        case RequestState.TimedOut:
                            // Let's deal with after a certain amount of time has passed.
                            break;
                    }
                    break;
                case EFState.STATE_DELETING_RECORD:
                    // The end of the list is reported on the poll after the last delete.
                    if (_currentRecordToUpdate == _recordIds.Count) {
                        return RequestStatus.Success;
                    }

                    // delete friendship
                    RequestState state = _dataTable.DeleteRecord(_recordIds[_currentRecordToUpdate]);
                    switch (state) {
                        case RequestState.Complete:
                            if (_dataTable.Result != SakeRequestResult.NoError) {
                                failureCode = _dataTable.Result.ToString();
                                failureDetails = _dataTable.ResultMessage;
                                return RequestStatus.Failure;
                            }
                            // Advances only on a clean completed delete, so any other state
                            // retries the same id.
                            _currentRecordToUpdate++;
                            break;
                        case RequestState.Error:
                        case RequestState.Fail:
                        case RequestState.TimedOut:
                            // Let's deal with after a certain amount of time has passed.
                            break;
                    }
                    break;
            }
            return RequestStatus.Pending;
        }
    }
}
