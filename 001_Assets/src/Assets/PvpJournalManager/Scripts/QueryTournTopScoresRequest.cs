/*
 * Fetches one page of a PVP score table ranked by a rating field, keeping only records whose
 * last_tourn_fight value is earlier than a given finish date. The constructor builds the filter,
 * the field list and a descending sort once. The caller then polls Update until it reports Success
 * or Failure. After Success, ScoresData holds one ScoreData per returned record, in the server's
 * order.
 */
using System;
using System.Globalization;
using System.Linq;
using Gamespy.CloudStorage;
using Gamespy.Common;

namespace Zenmetor.GameSpy
{
    /// <summary>
    /// PVP tournament top scores query
    /// </summary>
    public sealed class QueryTournTopScoresRequest : Request
    {
        /// <summary>
        /// Fixed number of records asked for on every search; the page number given to the
        /// constructor picks which block of this size the server returns.
        /// </summary>
        private const int RECORDS_PER_PAGE = 25;
        
        private readonly GameDataTable _dataTable;
        private readonly string _pvpRatingFieldName;
        private readonly string _filter;
        private readonly string[] _fieldNames;
        private readonly string _sort;
        private readonly int _page;

        private ScoreData[] _scoresData;
        
        public QueryTournTopScoresRequest(GameSpy parent, 
            string scoreTableName,
            string pvpRatingFieldName,
            string tournFinishDateString,
            int page) : base(parent)
        {
            _dataTable = new GameDataTable(account.SecurityToken,scoreTableName);
            //score data condition - ignore score generated when user participate in a tournament (special flag)
            _pvpRatingFieldName = pvpRatingFieldName;
            // DateTime.Parse throws FormatException if the string cannot be read under invariant
            // culture. The parsed date is then written back out with invariant formatting and
            // quoted, so last_tourn_fight is compared against that text.
            _filter = string.Format(CultureInfo.InvariantCulture, "{0}<'{1}'", "last_tourn_fight", DateTime.Parse(tournFinishDateString, CultureInfo.InvariantCulture));
            _fieldNames = new[] {RECORD_ID_FIELD, _pvpRatingFieldName};
            _sort = _pvpRatingFieldName + " desc";
            _page = page;
        }

        public ScoreData[] ScoresData
        {
            get
            {
                // Read this only after Update has returned Success, because the backing array
                // stays null until then. ToArray hands out a new array, so callers cannot change
                // the stored results.
                return _scoresData.ToArray();
            }
        }

        public int Page
        {
            get
            {
                return _page;
            }
        }

        protected override RequestStatus Update()
        {
            // The same arguments are sent on each poll: only RECORD_ID_FIELD and the rating field
            // are requested, highest rating first.
            var state = _dataTable.Search(_fieldNames, _filter, _sort, null, RECORDS_PER_PAGE, _page);
            if (state != RequestState.Complete) 
            {
                //state is not 'Complete' -> waiting...
                return RequestStatus.Pending;
            }

            var result = _dataTable.Result;
            if (result != SakeRequestResult.NoError)
            {
                return RequestStatus.Failure;
            }

            _scoresData = _dataTable.Search_Records.Select(record => CreateScoreData(record)).ToArray();

            return RequestStatus.Success;
        }

        private ScoreData CreateScoreData(Record record)
        {
            var id = 0;
            var rating = 0;
            foreach (var field in record.Fields)
            {
                if (field.Name == _pvpRatingFieldName)
                {
                    // TryParse yields 0 when the text is not an integer, so a missing or
                    // unreadable field gives 0 for the rating or id instead of throwing.
                    int.TryParse(field.ValueString, out rating);
                }
                else if (field.Name == RECORD_ID_FIELD)
                {
                    int.TryParse(field.ValueString, out id);
                }
            }
            return new ScoreData(id, rating);
        }

        /// <summary>
        /// Record of values in interest
        /// </summary>
        public sealed class ScoreData
        {
            public ScoreData(int id, int rating)
            {
                Id = id;
                Rating = rating;
            }

            public int Id { get; private set; }
            public int Rating { get; private set; }
        }
    }
}
