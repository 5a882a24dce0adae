/*
 * Turns caller dictionaries into Gamespy cloud-storage records and writes them through requests
 * that are advanced by repeated Update calls. SubmitScoresRequest converts every ScoreRecord into
 * a record in its constructor, then uploads them one at a time, moving to the next only after the
 * current UpdateRecord completes without error. WriteAlienSaveDataRequest starts a
 * ReadAlienSaveDataRequest for the given UserIdentity, then updates the record id it finds or
 * creates a new record. Both copy the table's result into failureCode and failureDetails on error
 * and return Pending while a call is still in progress.
 */
using System;
using System.Collections.Generic;
namespace Zenmetor.GameSpy {
	public class SubmitScoresRequest : Request {
		Gamespy.CloudStorage.GameDataTable _dataTable;
		Gamespy.Common.Record[] _records;
		int[] _recordIds;
		/// <summary>
		/// Index into _recordIds and _records of the score being uploaded; it equals the array
		/// length once every score is written.
		/// </summary>
		int _currentScoreToUpload;

		public SubmitScoresRequest( GameSpy parent, string scoreTableName, ScoreRecord[] scores ):base(parent) {
			_records = new Gamespy.Common.Record[scores.Length];
			_recordIds = new int[scores.Length];
			_dataTable = new Gamespy.CloudStorage.GameDataTable( account.SecurityToken, scoreTableName );
			for ( int i = 0; i < scores.Length; i++ ) {
				_recordIds[i] = scores[i].recordId;
				Dictionary<string, object> scoreValues = scores[i].scores;
				System.Collections.Generic.List<Gamespy.Common.Field> recordFields =
					new System.Collections.Generic.List<Gamespy.Common.Field>();
				foreach ( System.Collections.Generic.KeyValuePair<string, object> datum in scoreValues ) {
					// The record id and owner id columns are never written as ordinary fields; the
					// record id is passed separately to UpdateRecord through _recordIds.
					if ( datum.Key == RECORD_ID_FIELD || datum.Key == OWNER_ID_FIELD ) { continue; }
					Gamespy.Common.FieldType fieldType = GameSpyUtil.GetFieldType( datum.Value );
					// Booleans are sent as the lowercase strings "true" or "false" rather than
					// through Convert.ToString.
					if ( fieldType == Gamespy.Common.FieldType.booleanValue ) {
						bool value = Convert.ToBoolean( datum.Value );
						if ( value ) {
							recordFields.Add( new Gamespy.Common.Field( datum.Key, fieldType, "true" ) );
						} else {
							recordFields.Add( new Gamespy.Common.Field( datum.Key, fieldType, "false" ) );
						}
					} else if ( fieldType == Gamespy.Common.FieldType.dateAndTimeValue ) {
						recordFields.Add( new Gamespy.Common.Field( datum.Key, fieldType,
							System.Xml.XmlConvert.ToString( (DateTime)datum.Value, System.Xml.XmlDateTimeSerializationMode.Utc ) ) );
					} else {
						recordFields.Add( new Gamespy.Common.Field( datum.Key, fieldType, Convert.ToString( datum.Value ) ) );
					}
				}
				_records[i] = new Gamespy.Common.Record( recordFields );
			}
			_currentScoreToUpload = 0;
		}

		protected override RequestStatus Update() {
			// With an empty scores array this test fails on the first call, so the request
			// succeeds without contacting the table.
			if ( _currentScoreToUpload < _recordIds.Length ) {
				Gamespy.Common.RequestState state = _dataTable.UpdateRecord( _recordIds[_currentScoreToUpload],
					_records[_currentScoreToUpload] );
				// Only Complete is handled; any other state leaves the index unchanged and returns
				// Pending, so the same record is passed to UpdateRecord on the next call.
				switch ( state ) {
					case Gamespy.Common.RequestState.Complete:
						if ( _dataTable.Result != Gamespy.CloudStorage.SakeRequestResult.NoError ) {
							failureCode = _dataTable.Result.ToString();
							failureDetails = _dataTable.ResultMessage;
							return RequestStatus.Failure;
						} else {
							// Breaking out here returns Pending, so the next score starts on the
							// following call; after the last score the index equals the length and
							// the else branch returns Success.
							_currentScoreToUpload++;
							break;
						}
				}
			} else {
				return RequestStatus.Success;
			}
			return RequestStatus.Pending;
		}
	}

	public class WriteAlienSaveDataRequest : Request {
		enum Step {
			LookForData,
			UpdateData,
			CreateData,
		}

		Gamespy.CloudStorage.GameDataTable _dataTable;
		Gamespy.Common.Record _record;
		Step _step;
		int _recordid;
		/// <summary>
		/// Started by the constructor; Update only reads its status and data and never restarts it.
		/// </summary>
		ReadAlienSaveDataRequest read_request;

		public WriteAlienSaveDataRequest( GameSpy parent, string saveTableName, Dictionary<string, object> data, UserIdentity alien ):base( parent)
		{
			System.Collections.Generic.List<Gamespy.Common.Field> fields = new System.Collections.Generic.List<Gamespy.Common.Field>();
			foreach ( System.Collections.Generic.KeyValuePair<string, object> datum in data ) {
				Gamespy.Common.FieldType fieldType = GameSpyUtil.GetFieldType( datum.Value );
				// Binary values are passed as the raw byte[], which the cast requires, while every
				// other type is sent as text.
				if ( fieldType == Gamespy.Common.FieldType.binaryDataValue ) {
					fields.Add( new Gamespy.Common.Field( datum.Key, fieldType, (byte[])( datum.Value ) ) );
				} else if ( fieldType == Gamespy.Common.FieldType.booleanValue ) {
					bool value = Convert.ToBoolean( datum.Value );
					if ( value ) {
						fields.Add( new Gamespy.Common.Field( datum.Key, fieldType, "true" ) );
					} else {
						fields.Add( new Gamespy.Common.Field( datum.Key, fieldType, "false" ) );

					}
				} else if ( fieldType == Gamespy.Common.FieldType.dateAndTimeValue ) {
					fields.Add( new Gamespy.Common.Field( datum.Key, fieldType,
						System.Xml.XmlConvert.ToString( (DateTime)datum.Value, System.Xml.XmlDateTimeSerializationMode.Utc ) ) );
				} else {
					fields.Add( new Gamespy.Common.Field( datum.Key, fieldType, Convert.ToString( datum.Value ) ) );
				}
			}
			_record = new Gamespy.Common.Record( fields );
			_dataTable = new Gamespy.CloudStorage.GameDataTable( account.SecurityToken, saveTableName );
			_step = Step.LookForData;

			// Only the record id column is requested, since that is all Update needs to choose
			// between updating and creating.
			string[] recordIdList = new string[]{RECORD_ID_FIELD};
			read_request = new ReadAlienSaveDataRequest( parent, "player_data", recordIdList, alien );
			// The lookup is already running when Update is first called; while its status is
			// neither Failure nor Success, Update returns Pending.
			read_request.Execute();
		}

		protected override Request.RequestStatus Update()
		{
			if ( _step == Step.LookForData ) {
				if ( read_request.status == RequestStatus.Failure ) {
					failureCode = read_request.failureCode;
					failureDetails = read_request.failureDetails;
					return RequestStatus.Failure;
				} else if ( read_request.status == RequestStatus.Success ) {
					// A successful read with no record id means no existing record, so a new one
					// is created. The cast requires the stored value to be a boxed int.
					if ( read_request.data.Count > 0 && read_request.data.ContainsKey( RECORD_ID_FIELD ) ) {
						_recordid = (int)read_request.data[RECORD_ID_FIELD];
						_step = Step.UpdateData;
					} else {
						_step = Step.CreateData;
					}
				}
			} else if ( _step == Step.CreateData ) {
				Gamespy.Common.RequestState state = _dataTable.CreateRecord( _record );
				switch ( state ) {
					case Gamespy.Common.RequestState.Complete:
						if ( _dataTable.Result != Gamespy.CloudStorage.SakeRequestResult.NoError ) {
							failureCode = _dataTable.Result.ToString();
							failureDetails = _dataTable.ResultMessage;
							return RequestStatus.Failure;
						}
						return RequestStatus.Success;
				}
			} else {
				Gamespy.Common.RequestState state = _dataTable.UpdateRecord( _recordid, _record );
				switch ( state ) {
					case Gamespy.Common.RequestState.Complete:
						if ( _dataTable.Result != Gamespy.CloudStorage.SakeRequestResult.NoError ) {
							failureCode = _dataTable.Result.ToString();
							failureDetails = _dataTable.ResultMessage;
							return RequestStatus.Failure;
						}
						return RequestStatus.Success;
				}
			}
			return RequestStatus.Pending;
		}
	}	
}
