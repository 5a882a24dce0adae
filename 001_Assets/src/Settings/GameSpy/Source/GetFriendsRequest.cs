/*
 * Pages through a friends table for one user, turning each row into a UserIdentity for the other
 * side of the friendship. Update searches the current page and fills friends. RequestNextPage and
 * RequestPreviousPage move the page, clear the result and start the request again. An empty page
 * marks the last page, so later forward moves stop one past it.
 */
using System.Collections.Generic;
using Gamespy.CloudStorage;
using Gamespy.Common;

namespace Zenmetor.GameSpy
{
    public class GetFriendsRequest : Request
    {
        private GameDataTable _dataTable;
        private string[] _fieldNames;
        private string _filter;
        private int _limit;

        private int _currentPage;
        /// <summary>
        /// Upper page bound; it starts at 100 and is lowered once an empty page comes back.
        /// </summary>
        private int _lastPage;

        private UserIdentity[] _friends;

        public GetFriendsRequest(GameSpy parent,
                                 string friendsTableName,
                                 int limit,
                                 UserIdentity user)
            : base(parent) {
            _dataTable = new GameDataTable(account.SecurityToken, friendsTableName);

            _fieldNames = new string[] { OWNER_ID_FIELD, "friendname1", "friendname2", "friend_id" };
            // Matches rows where the user is either the owner or the friend; e.g. id 7 gives
            // ownerid=7 or friend_id=7.
            _filter = OWNER_ID_FIELD + "=" + user.gamespyId + " or " + "friend_id" + "=" + user.gamespyId;
            _limit = limit;
            _currentPage = 1;
            _lastPage = 100;
        }

        public UserIdentity[] friends {
            get { return _friends; }
        }

        protected override RequestStatus Update() {

            RequestState state = _dataTable.Search(_fieldNames, _filter, null, null, _limit, _currentPage);
            switch (state) {
                case RequestState.Complete:
                    if (_dataTable.Result != SakeRequestResult.NoError) {
                        failureCode = _dataTable.Result.ToString();
                        failureDetails = _dataTable.ResultMessage;
                        return RequestStatus.Failure;
                    }

                    List<Record> records = _dataTable.Search_Records;
                    _friends = new UserIdentity[records.Count];

                    // friends is an empty array at this point; e.g. if page 3 comes back empty,
                    // _lastPage becomes 2.
                    if (records.Count == 0) {
                        // no more pages
                        _lastPage = _currentPage - 1;
                        return RequestStatus.Success;
                    }

                    for (int i = 0; i < records.Count; i++) {
                        Record record = records[i];
                        List<Field> fields = record.Fields;
                        int ownerId = -1;
                        int friendId = -1;
                        string friendName = null;
                        string ownerName = null;

                        for (int j = 0; j < fields.Count; j++) {
                            if (fields[j].Name == OWNER_ID_FIELD) {
                                ownerId = int.Parse(fields[j].ValueString);
                            }
                            else if (fields[j].Name == "friendname1") {
                                friendName = fields[j].ValueString;
                            }
                            else if (fields[j].Name == "friend_id") {
                                friendId = int.Parse(fields[j].ValueString);
                            }
                            else if (fields[j].Name == "friendname2") {
                                ownerName = fields[j].ValueString;
                            }
                        }

                        // The owner is compared with the signed-in profile id, not the user passed
                        // in. When they match, the other side is friend_id with the friendname2
                        // value; otherwise it is the owner with friendname1.
                        if (ownerId == this.account.Authenticate_ProfileId) {
                            if (friendId != -1 && ownerName != null) {
                                _friends[i] = new UserIdentity(friendId, ownerName);
                            }
                        }
                        else if (ownerId != -1 && friendName != null) {
                            _friends[i] = new UserIdentity(ownerId, friendName);
                        }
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

        /// <summary>
        /// Sends a request to Gamespy for the next page of users returned from a search
        /// </summary>
        public void RequestNextPage() {
            // Reset clears only a finished request; if the search is still Pending, Execute does
            // nothing and the running search uses the new page number on its next poll.
            Reset();

            _currentPage++;
            // Forward moves are capped at one past the last page; e.g. with _lastPage 2 the page
            // stays at 3, which returns an empty result.
            if (_currentPage > _lastPage + 1)
                _currentPage = _lastPage + 1;

            _friends = null;
            Execute();
        }

        /// <summary>
        /// Sends a request to Gamespy for the previous page of users returned from a search.
        /// </summary>
        public void RequestPreviousPage() {
            Reset();

            _currentPage--;
            // At page 1 the page is kept and an ApplicationException is thrown after Reset has
            // already run, so Execute is not called.
            if (_currentPage < 1) {
                _currentPage = 1;
                throw new System.ApplicationException("previous page doesn't exist");
            }

            _friends = null;
            Execute();
        }
    }
}
