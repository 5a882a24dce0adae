/*
 * Writes one new record to a named cloud table. The constructor turns a name-to-value dictionary
 * into typed fields once. Each Update then passes that same record to CreateRecord and maps the
 * outcome to Success, Failure or Pending.
 */
using Gamespy.CloudStorage;
using Gamespy.Common;
using System;
using System.Collections.Generic;

namespace Zenmetor.GameSpy
{
    public class CreateScoreRequest : Request
    {
        private Record _scoreRecord;
        private GameDataTable _scoreTable;

        public CreateScoreRequest(GameSpy parent,
                           string scoreTableName,
                           Dictionary<string, object> score_fields) : base(parent) {

            List<Field> fields = new List<Field>();
            foreach (KeyValuePair<string, object> score in score_fields) {
                // The field type comes from the runtime value, while the value itself is stored as
                // text; e.g. an int 1200 gets the type GetFieldType picks and the value "1200".
                FieldType fieldType = GameSpyUtil.GetFieldType(score.Value);
                fields.Add(new Field(score.Key, fieldType, System.Convert.ToString(score.Value)));
            }
            _scoreRecord = new Gamespy.Common.Record(fields);            
            _scoreTable = new GameDataTable(account.SecurityToken, scoreTableName);
        }

        protected override RequestStatus Update() {
            RequestState state = _scoreTable.CreateRecord(_scoreRecord);
            switch (state) {
                case RequestState.Complete:
                    // A call that completes can still carry a server-side error, which becomes the
                    // request's failure code and message.
                    if (_scoreTable.Result != Gamespy.CloudStorage.SakeRequestResult.NoError) {
                        failureCode = _scoreTable.Result.ToString();
                        failureDetails = _scoreTable.ResultMessage;
                        return RequestStatus.Failure;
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
