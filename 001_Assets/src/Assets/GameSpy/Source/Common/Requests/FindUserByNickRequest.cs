/*
 * Searches a cloud table for users by nickname. Each returned record becomes a UserIdentity plus a
 * dictionary of the other requested fields. The constructor fixes the filter, the page size and
 * the field list. Update repeats the search on each poll until it completes, then fills UsersFound
 * and data so that their indexes match. The owner id and name fields are always requested because
 * the identities are built from them.
 */
using System.Collections.Generic;
using Gamespy.CloudStorage;
using Gamespy.Common;

namespace Zenmetor.GameSpy
{
    public class FindUserByNickRequest : Request
    {
        private GameDataTable _dataTable;
        private string[] _fieldNames;
        private string _nickname;
        private string _filter;
        private bool _exactMatch;

        /// <summary>
        /// Page size passed to Search, and therefore the most users one run can return; an exact
        /// match forces it to 1.
        /// </summary>
        private int _numToQuery;

        private Dictionary<string, object>[] _data;
        private UserIdentity[] _usersFound;

        private string[] requiredFields = new string[] { OWNER_ID_FIELD, NAME_FIELD };

        public FindUserByNickRequest(GameSpy parent,
                                     string socialTableName,
                                     string[] fieldNames,
                                     string nickname,
                                     bool exactMatch,
                                     int numToQuery)
            : base(parent) {
            _dataTable = new GameDataTable(account.SecurityToken, socialTableName);

            _nickname = nickname;
            _exactMatch = exactMatch;
            _numToQuery = numToQuery;

            if (_exactMatch) {
                _numToQuery = 1;
            }

            if (_exactMatch) {
                _filter = NAME_FIELD + "='" + EscapeFilterValue(_nickname) + "'";
            }
            else {
                // A partial match wraps the escaped nick in % wildcards; e.g. "ann" gives
                // player_name like '%ann%', which matches any name containing it.
                _filter = NAME_FIELD + " like '%" + EscapeFilterValue(_nickname) + "%'";
            }

            // Make sure that the required fields were provided.  Otherwise we cannot get the necessary data.                    
            HashSet<string> fieldSet = new HashSet<string>();
            // The set removes duplicates, so a caller who lists ownerid or player_name again still
            // has each field requested once.
            for (int i = 0; i < requiredFields.Length; i++) {
                fieldSet.Add(requiredFields[i]);
            }

            if (null != fieldNames) {
                for (int i = 0; i < fieldNames.Length; i++) {
                    fieldSet.Add(fieldNames[i]);
                }
                _fieldNames = new string[fieldSet.Count];                
            }
            else {
                _fieldNames = new string[fieldSet.Count];
            }

            // Both branches size the array from the merged set, so it holds the required fields
            // plus any extra ones.
            fieldSet.CopyTo(_fieldNames);
        }

        public Dictionary<string, object>[] data {
            get { return _data; }
        }

        public UserIdentity[] UsersFound {
            get { return _usersFound; }
        }

        protected override RequestStatus Update() {

            RequestState state = _dataTable.Search(_fieldNames, _filter, null, null, _numToQuery, 1);
            switch (state) {
                case RequestState.Complete:
                    if (_dataTable.Result != SakeRequestResult.NoError) {
                        failureCode = _dataTable.Result.ToString();
                        failureDetails = _dataTable.ResultMessage;
                        return RequestStatus.Failure;
                    }

                    // Process results
                    List<Record> records = _dataTable.Search_Records;
                    // An empty result still counts as Success; data and UsersFound are left as
                    // they were, which is null on a first run.
                    if (null == records || records.Count == 0) {
                        return RequestStatus.Success;
                    }

                    // We've found some users

                    _data = new Dictionary<string, object>[records.Count];
                    _usersFound = new UserIdentity[records.Count];

                    for (int i = 0; i < records.Count; i++) {
                        List<Field> fields = records[i].Fields;
                        // Grab these values that are always there because we asked for them (They are in requiredFields).
                        int userId = -1;
                        string nick = string.Empty;

                        for (int j = 0; j < fields.Count; j++) {
                            if (fields[j].Name == OWNER_ID_FIELD) {
                                userId = int.Parse(fields[j].ValueString);
                            }
                            else if (fields[j].Name == NAME_FIELD) {
                                nick = fields[j].ValueString;
                            }
                            else {
                                // Each record's dictionary is created only when needed, so data[i]
                                // stays null when the record holds only the two identity fields.
                                if (null == _data[i]) {
                                    _data[i] = new Dictionary<string, object>();
                                }
                                object obj = GameSpyUtil.GetFieldObject(fields[j]);
                                // When a field name repeats, the first value is kept.
                                if (!_data[i].ContainsKey(fields[j].Name)) {
                                    _data[i].Add(fields[j].Name, obj);
                                }
                            }
                        }

                        // We don't really know what about the account status information we are missing here...
                        UserIdentity.AccountStatus status = UserIdentity.AccountStatus.PERMANENT;
                        _usersFound[i] = new UserIdentity(userId, nick, status);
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
