/*
 * Defines the requests behind messaging, friendship replies, server time, account creation and
 * login. Each is advanced by repeated Update calls: Update starts or polls a single Gamespy
 * library call, returns Pending until that call reports Complete, and then returns Success, or
 * Failure with failureCode set from the library result. The messaging and friendship requests
 * build their records in the constructor from a Message's parts plus receiver and sender details,
 * so Update only has to submit them. RespondToFriendshipInvitationRequest moves through two
 * stages, creating a friendship record before an optional response message.
 */
using System;
using System.Collections.Generic;

using Gamespy.Common;
using Gamespy.CloudStorage;
using Gamespy.Qr;

using System.Security;
namespace Zenmetor.GameSpy {
    public class SendMessageRequest : Request {
        GameDataTable _dataTable;
        Record _record;

        public SendMessageRequest( GameSpy parent, string messageTableName, UserIdentity sender, Message message ) : base( parent ) {
            System.Collections.Generic.List<Gamespy.Common.Field> recordFields =
                new System.Collections.Generic.List<Gamespy.Common.Field>();
            // Every message part is written with Convert.ToString, with no per-type formatting of
            // booleans or times.
            foreach ( KeyValuePair<string, object> datum in message.messageParts ) {
                FieldType fieldType = GameSpyUtil.GetFieldType( datum.Value );
                recordFields.Add( new Field( datum.Key, fieldType, Convert.ToString( datum.Value ) ) );
            }
            // The receiver's id and nickname come from message.correspondent, and the sender's
            // nickname from the sender argument.
            recordFields.Add( new Field( "receiverid", FieldType.intValue,
                              Convert.ToString( message.correspondent.gamespyId ) ) );
            recordFields.Add( new Field( "receiver_name", FieldType.unicodeStringValue,
                              Convert.ToString( message.correspondent.uniqueNick ) ) );
            // New messages are stored with delivered and acknowledged both false.
            recordFields.Add( new Field( "delivered", FieldType.booleanValue, "false" ) );
            recordFields.Add( new Field( "acknowledged", FieldType.booleanValue, "false" ) );
            recordFields.Add( new Field( "sender_name", FieldType.unicodeStringValue,
                              Convert.ToString( sender.uniqueNick ) ) );
            _record = new Record( recordFields );
            _dataTable = new GameDataTable( account.SecurityToken, messageTableName );
        }

        protected override RequestStatus Update() {
            // Each call passes the same prebuilt record; only Complete ends the request, every
            // other state returns Pending.
            RequestState state = _dataTable.CreateRecord( _record );
            switch ( state ) {
                case RequestState.Complete:
                    if ( _dataTable.Result != SakeRequestResult.NoError ) {
                        failureCode = _dataTable.Result.ToString();
                        failureDetails = _dataTable.ResultMessage;
                        return RequestStatus.Failure;
                    }
                    return RequestStatus.Success;
            }
            return RequestStatus.Pending;
        }
    }

    public class RespondToFriendshipInvitationRequest : Request {
        enum ResponseStage {
            SECURING_FRIENDSHIP,
            SENDING_RESPONSE_MESSAGE
        }

        GameDataTable _messageDataTable;
        GameDataTable _friendshipDataTable;
        Record _messageRecord;
        Record _friendshipRecord;
        ResponseStage _stage;
        /// <summary>
        /// When false, an accepted invitation finishes after the friendship record is created, and
        /// a declined one sends nothing.
        /// </summary>
        bool _sendResponce;

        public RespondToFriendshipInvitationRequest( GameSpy parent, string friendshipTableName, UserIdentity sender,
                string messageTableName, Message message, bool sendResponce ) : base( parent ) {
            _sendResponce = sendResponce;
            // The "message" part must be present in messageParts; "accept" builds the friendship
            // row linking the sender's nickname to the correspondent's id and nickname.
            if ( message != null && Convert.ToString( message.messageParts["message"] ) == "accept" ) {
                List<Field> friendshipFields = new List<Field>();
                friendshipFields.Add( new Field( "friendname1", FieldType.unicodeStringValue, sender.uniqueNick ) );
                friendshipFields.Add( new Field( "friend_id", FieldType.intValue,
                                                 Convert.ToString( message.correspondent.gamespyId ) ) );
                friendshipFields.Add( new Field( "friendname2", FieldType.unicodeStringValue,
                                                 Convert.ToString( message.correspondent.uniqueNick ) ) );
                friendshipFields.Add( new Field( "is_active", FieldType.booleanValue, "true" ) );
                _friendshipRecord = new Record( friendshipFields );
                _friendshipDataTable = new GameDataTable( account.SecurityToken, friendshipTableName );
                _stage = ResponseStage.SECURING_FRIENDSHIP;
            } else if ( message != null && Convert.ToString( message.messageParts["message"] ) == "decline" ) {
                if ( _sendResponce ) {
                    _stage = ResponseStage.SENDING_RESPONSE_MESSAGE;
                } else {
                    _stage = ResponseStage.SENDING_RESPONSE_MESSAGE;
                    return;
                }
            }
            // The response record is built for accept and decline alike; when an accept is not
            // followed by a response it is simply never sent.
            if ( message != null ) {
                List<Field> messageFields = new List<Field>();
                foreach ( KeyValuePair<string, object> datum in message.messageParts ) {
                    FieldType fieldType = GameSpyUtil.GetFieldType( datum.Value );
                    messageFields.Add( new Field( datum.Key, fieldType, Convert.ToString( datum.Value ) ) );
                }
                // Unlike SendMessageRequest, the response carries delivered but no acknowledged
                // field.
                messageFields.Add( new Field( "receiverid", FieldType.intValue,
                                              Convert.ToString( message.correspondent.gamespyId ) ) );
                messageFields.Add( new Field( "receiver_name", FieldType.unicodeStringValue,
                                              Convert.ToString( message.correspondent.uniqueNick ) ) );
                messageFields.Add( new Field( "delivered", FieldType.booleanValue, "false" ) );
                messageFields.Add( new Field( "sender_name", FieldType.unicodeStringValue,
                                              Convert.ToString( sender.uniqueNick ) ) );
                _messageRecord = new Record( messageFields );
                _messageDataTable = new GameDataTable( account.SecurityToken, messageTableName );
            }
        }

        protected override RequestStatus Update() {
            RequestState state;
            switch ( _stage ) {
                case ResponseStage.SECURING_FRIENDSHIP:
                    state = _friendshipDataTable.CreateRecord( _friendshipRecord );
                    switch ( state ) {
                        case RequestState.Complete:
                            if ( _friendshipDataTable.Result != SakeRequestResult.NoError ) {
                                failureCode = _friendshipDataTable.Result.ToString();
                                failureDetails = _friendshipDataTable.ResultMessage;
                                return RequestStatus.Failure;
                            }
                            // The break only leaves the inner switch, so this call still returns
                            // Pending and the message is created on the next Update.
                            if ( _sendResponce ) {
                                _stage = ResponseStage.SENDING_RESPONSE_MESSAGE;
                                break;
                            } else {
                                return RequestStatus.Success;
                            }
                    }
                    break;
                case ResponseStage.SENDING_RESPONSE_MESSAGE:
                    // Null here means the constructor built no response record, so there is
                    // nothing left to send.
                    if ( _messageRecord == null || _messageDataTable == null ) {
                        return RequestStatus.Success;
                    }
                    state = _messageDataTable.CreateRecord( _messageRecord );
                    switch ( state ) {
                        case RequestState.Complete:
                            if ( _messageDataTable.Result != SakeRequestResult.NoError ) {
                                failureCode = _messageDataTable.Result.ToString();
                                failureDetails = _messageDataTable.ResultMessage;
                                return RequestStatus.Failure;
                            }
                            return RequestStatus.Success;
                    }
                    break;
            }
            return RequestStatus.Pending;
        }
    }

    public class ServerTimeRequest : Request {
        GameDataTable _dataTable;
        DateTime _serverTime;

        public ServerTimeRequest( GameSpy parent, string tableName ) : base( parent ) {
            _dataTable = new GameDataTable( account.SecurityToken, tableName );
        }

        /// <summary>
        /// Holds default(DateTime) until Update has completed successfully.
        /// </summary>
        public DateTime ServerTime {
            get { return _serverTime; }
        }

        protected override RequestStatus Update() {
            RequestState state = _dataTable.GetCurrentTime();
            switch ( state ) {
                case RequestState.Complete:
                    if ( _dataTable.Result != SakeRequestResult.NoError ) {
                        failureCode = _dataTable.Result.ToString();
                        failureDetails = _dataTable.ResultMessage;
                        return RequestStatus.Failure;
                    }
                    // The time is copied only after a result with no error.
                    _serverTime = _dataTable.GetCurrentTime_Time;
                    return RequestStatus.Success;
            }
            return RequestStatus.Pending;
        }
    }

    public class UserCreationRequest : Request {
        string _uniqueGameNick;
        string _password;
        string _email;

        public UserCreationRequest( GameSpy parent, string uniqueGameNick, string password, string email ) : base( parent ) {
            _uniqueGameNick = uniqueGameNick;
            _password = password;
            _email = email;
        }

        public override void Cancel() {
            base.Cancel();
        }

        /// <summary>
        /// partnerCode and namespaceId come from the base Request; only failureCode is set on
        /// failure, failureDetails stays untouched.
        /// </summary>
        protected override RequestStatus Update() {
            // Submit user creation to qr
            RequestState state = account.Create( partnerCode, namespaceId, _email, _uniqueGameNick, _password );
            switch ( state ) {
                case RequestState.Complete:
                    if ( account.Create_Result != QrResult.Success ) {
                        failureCode = account.Create_Result.ToString();
                        return RequestStatus.Failure;
                    }
                    return RequestStatus.Success;
            }
            return RequestStatus.Pending;
        }
    }

    public class UserLoginRequest : Request {
        string _uniqueGameNick;
        string _password;

        public UserLoginRequest( GameSpy parent, string uniqueGameNick, string password ) : base( parent ) {
            _uniqueGameNick = uniqueGameNick;
            _password = password;
        }

        public override void Cancel() {
            base.Cancel();
        }

        protected override RequestStatus Update() {
            // Submit authentication to qr
            RequestState state = account.Authenticate( partnerCode, namespaceId, _uniqueGameNick, _password );
            switch ( state ) {
                case RequestState.Complete:
                    // A completed call can still fail, so Authenticate_Result is checked before
                    // reporting Success.
                    if ( account.Authenticate_Result != QrResult.Success ) {
                        failureCode = account.Authenticate_Result.ToString();
                        return RequestStatus.Failure;
                    }
                    return RequestStatus.Success;
            }
            return RequestStatus.Pending;
        }
    }
}
