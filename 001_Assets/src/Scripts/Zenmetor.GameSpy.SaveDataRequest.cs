/*
 * Writes one save record to a cloud-storage table and reports its record id through RecordId. The
 * constructor turns the data dictionary into fields, pulling the record id out of it, and chooses
 * between updating that id and creating a new record. Update then runs a small state machine: a
 * successful create is followed by a GetMyRecords lookup to learn the new id, and a create refused
 * with RecordLimitReached is followed by the same lookup and then an update of the record found.
 * Each step returns Pending until its library call completes.
 */
using System;
using System.Collections.Generic;

using Gamespy.Common;
using Gamespy.CloudStorage;
using System.Xml;

namespace Zenmetor.GameSpy {
    public class WriteSaveDataRequest : Request {
        enum Step {
            UpdateData,
            CreateData,
            RetrieveRecordId,
        }

        GameDataTable _dataTable;
        Record _record;
        Step _step;

        int _recordid;
        /// <summary>
        /// Set only when a create hit the record limit, so the retrieved id is used for an update
        /// rather than ending the request.
        /// </summary>
        bool _updateAfterRetrieve;

        public WriteSaveDataRequest(GameSpy parent, string saveTableName, Dictionary<string,object> data):base(parent)
        {
            _recordid = 0;
            List<Field> fields = new List<Field>();
            foreach ( KeyValuePair<string, object> datum in data ) {
                FieldType fieldType = GameSpyUtil.GetFieldType( datum.Value );
                if ( fieldType == Gamespy.Common.FieldType.binaryDataValue ) {
                    fields.Add(new Gamespy.Common.Field(datum.Key, fieldType, (byte[])(datum.Value)));
                }
                else if ( fieldType == Gamespy.Common.FieldType.booleanValue ) {
                    bool value = Convert.ToBoolean( datum.Value );
                    if ( value ) {
                        fields.Add( new Field( datum.Key, fieldType, "true" ) );
                    } else {
                        fields.Add( new Field( datum.Key, fieldType, "false" ) );
                        
                    }
                }
                else if ( fieldType == Gamespy.Common.FieldType.dateAndTimeValue ) {
                    fields.Add( new Gamespy.Common.Field( datum.Key, fieldType,
                        System.Xml.XmlConvert.ToString( (DateTime)datum.Value, System.Xml.XmlDateTimeSerializationMode.Utc ) ) );
                }
                else if ( datum.Key == RECORD_ID_FIELD ) {
                    _recordid = (int)datum.Value;
                }
                else {
                    fields.Add( new Gamespy.Common.Field( datum.Key, fieldType, Convert.ToString( datum.Value ) ) );
                }
            }
            _record = new Gamespy.Common.Record(fields);
            _dataTable = new Gamespy.CloudStorage.GameDataTable( account.SecurityToken, saveTableName );
            // A positive id means an existing record, so it is updated directly; zero or a
            // negative id creates a new one.
            if (_recordid > 0) {
                _step = Step.UpdateData;
            } else {
                _step = Step.CreateData;
            }
        }

        public int RecordId
        {
            get { return _recordid; }
        }

        protected override RequestStatus Update()
        {

            if (_step == Step.CreateData) {
                Gamespy.Common.RequestState state = _dataTable.CreateRecord( _record );
                switch (state) {
                    case Gamespy.Common.RequestState.Complete:
                        if(_dataTable.Result != Gamespy.CloudStorage.SakeRequestResult.NoError) {
                            failureCode = _dataTable.Result.ToString();
                            failureDetails = _dataTable.ResultMessage;
                            // The failure fields are cleared so the request does not report this
                            // recoverable error. Example: create returns RecordLimitReached, the
                            // lookup finds record id "17", and UpdateRecord(17, ...) then writes
                            // the data.
                            if(failureCode == "RecordLimitReached") {
                                failureCode = null;
                                failureDetails = null;
                                _updateAfterRetrieve = true;
                                _step = Step.RetrieveRecordId;
                            } else {
                                return RequestStatus.Failure;
                            }
                        } else {
                            // After a normal create the lookup runs only to fill RecordId; with
                            // _updateAfterRetrieve false it ends the request with Success.
                            _step = Step.RetrieveRecordId;
                        }
                        break;
                }
            } else if (_step == Step.UpdateData) {
                Gamespy.Common.RequestState state = _dataTable.UpdateRecord(_recordid, _record);
                switch (state) {
                    case Gamespy.Common.RequestState.Complete:
                        if(_dataTable.Result != Gamespy.CloudStorage.SakeRequestResult.NoError) {
                            failureCode = _dataTable.Result.ToString();
                            failureDetails = _dataTable.ResultMessage;
                            return RequestStatus.Failure;
                        }
                        return RequestStatus.Success;
                }
            } else {
                //Record Limit reached, grab the recordid using GetMyRecords.
                Gamespy.Common.RequestState state = _dataTable.GetMyRecords( new string[] { RECORD_ID_FIELD } );
                switch (state)
                {
                    case Gamespy.Common.RequestState.Complete:
                        if(_dataTable.Result != Gamespy.CloudStorage.SakeRequestResult.NoError) {
                            failureCode = _dataTable.Result.ToString();
                            failureDetails = _dataTable.ResultMessage;
                            return RequestStatus.Failure;
                        }
                        System.Collections.Generic.List<Record> records =  _dataTable.GetMyRecords_Records;
                        // Every returned record and field is scanned, so the last record id column
                        // seen wins; with no records _recordid keeps its current value.
                        // Int32.Parse requires the stored text to be a whole number.
                        for (int ct = 0; ct < records.Count; ct++ ) {
                            Record r = records[ct];
                            System.Collections.Generic.List<Field> fields = r.Fields;
                            for (int f = 0; f < fields.Count; f++) {
                                if (fields[f].Name == RECORD_ID_FIELD) {
                                    _recordid = Int32.Parse(fields[f].ValueString);	
                                }				
                            }					
                        }		
                        // Breaking out returns Pending, so the update runs on the next call with
                        // the id just found.
                        if (_updateAfterRetrieve) {
                            _step = Step.UpdateData;
                            break;
                        }
                        return RequestStatus.Success;
                }
            }
            return RequestStatus.Pending;
        }
    }
}
