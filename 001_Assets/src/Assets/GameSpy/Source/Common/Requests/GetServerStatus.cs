/*
 * Reads a status record from a cloud table into a name-to-value dictionary. The constructor builds
 * the field list from fixed availability, message and excluded-version fields plus any names the
 * caller supplies. Update runs an unfiltered search for one record on page 1. Once the search
 * completes without error, Update copies that record's fields into data.
 */
using Gamespy.CloudStorage;
using Gamespy.Common;
using System.Collections.Generic;

namespace Zenmetor.GameSpy {
    public class GetServerStatus : Request {
        /// <summary>
        /// Column names that the constructor always adds to the search; their values appear in data
        /// under these same keys.
        /// </summary>
        public const string FIELD_IS_AVAILABLE        = "is_available";
        public const string FIELD_LOCALIZED_MESSAGE_ID= "localized_message_id";
        public const string FIELD_MESSAGE_PARAM_1     = "message_param_1";
        public const string FIELD_MESSAGE_PARAM_2     = "message_param_2";
        public const string FIELD_MESSAGE_PARAM_3     = "message_param_3";
        public const string FIELD_NON_LOCILIZED_MESSAGE = "non_localized_message";
        public const string FIELD_EXCLUDED_VERSIONS     = "excluded_versions";

        private GameDataTable _dataTable;        
        private string[] _fieldNames;        
        private Dictionary<string, object> _data;

        public GetServerStatus(GameSpy parent,                                                         
                               string saveTableName,
                               string[] additionalFieldNames) : base(parent) {
            _dataTable = new GameDataTable(account.SecurityToken, saveTableName);
            HashSet<string> fieldSet = new HashSet<string>();

            // The extra names go in first, but the set drops any repeat of a fixed field, so each
            // field is requested once.
            if (additionalFieldNames != null) {
                foreach (string field in additionalFieldNames) {
                    fieldSet.Add(field);
                }
            }

            fieldSet.Add(FIELD_IS_AVAILABLE);
            fieldSet.Add(FIELD_LOCALIZED_MESSAGE_ID);
            fieldSet.Add(FIELD_MESSAGE_PARAM_1);
            fieldSet.Add(FIELD_MESSAGE_PARAM_2);
            fieldSet.Add(FIELD_MESSAGE_PARAM_3);
            fieldSet.Add(FIELD_NON_LOCILIZED_MESSAGE);
            fieldSet.Add(FIELD_EXCLUDED_VERSIONS);

            _fieldNames = new string[fieldSet.Count];
            fieldSet.CopyTo(_fieldNames);            
        }

        public Dictionary<string, object> data {
            get { return _data; }
            protected set { _data = value; }
        }

        protected override RequestStatus Update()
        {
			
            // No filter or order is given and the page size is 1, so the result is the single
            // record the service returns first.
            RequestState state = _dataTable.Search(_fieldNames, null, null, null, 1, 1);
            switch (state)
            {
                case RequestState.Complete:
                    if (_dataTable.Result != SakeRequestResult.NoError)
                    {
                        failureCode = _dataTable.Result.ToString();
                        failureDetails = _dataTable.ResultMessage;
                        return Request.RequestStatus.Failure;
                    }

                    List<Record> records = _dataTable.Search_Records;
                    // data is rebuilt on every completed search; with no records it ends up empty
                    // rather than null, and the request still succeeds.
                    _data = new Dictionary<string, object>();
                    for (int i = 0; i < records.Count; i++)
                    {
                        Record record = records[i];
                        List<Field> fields = record.Fields;
                        for (int j = 0; j < fields.Count; j++)
                        {
                            // GameSpyUtil.GetFieldObject converts each value according to the
                            // field's type; a name already present keeps its first value.
                            object obj = GameSpyUtil.GetFieldObject(fields[j]);
                            if (!_data.ContainsKey(fields[j].Name))
                            {
                                _data.Add(fields[j].Name, obj);
                            }
                        }
                    }
                    return Request.RequestStatus.Success;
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
