/*
 * Base for cloud-storage requests that are advanced by polling. A caller runs Execute once and
 * then reads status again and again; each read of a Pending request calls the subclass's Update to
 * move it one step. Subclasses report progress only through the RequestStatus that Update returns,
 * and they set failureCode and failureDetails before returning Failure. Reset and Cancel return a
 * request to NotStarted so that Execute can run it again.
 */
using UnityEngine;
using Gamespy.Common;

namespace Zenmetor.GameSpy
{
    public abstract class Request
    {
        public const string RECORD_ID_FIELD = "recordid";
        public const string OWNER_ID_FIELD = "ownerid";
        public const string NAME_FIELD = "player_name";
        public const string CREATED_AT = "created_at";

        public enum RequestStatus { NotStarted, Pending, Success, Failure };
        /// <summary>
        /// Real-time clock reading taken in Execute; the timeout checked in status is measured from
        /// it.
        /// </summary>
        float _timer;
        float TIMEOUT = 30.0f;

        private GameSpy _parent;
        private RequestStatus _status;

        private string _failureCode;
        private string _failureDetails;

        protected Request(GameSpy parent) {
            _parent = parent;
            _status = RequestStatus.NotStarted;
        }

        protected Gamespy.Authentication.Account account {
            get { return _parent.account; }
        }

        protected int partnerCode {
            get { return _parent.partnerCode; }
        }

        protected int namespaceId {
            get { return _parent.namespaceId; }
        }

        /// <summary>
        /// Reading this property has side effects: it steps a Pending request through Update, and
        /// the request may turn into a Timeout failure.
        /// </summary>
        public RequestStatus status {
            get {
                if (_status == RequestStatus.Pending) {                    
                    _status = Update();
                    
                    // The timeout applies only while Update still reports Pending; e.g. Execute at
                    // 10.0 s and a read at 40.5 s give 30.5 > 30, so the request fails with code
                    // Timeout.
                    if (_status == RequestStatus.Pending &&
                       (Time.realtimeSinceStartup - _timer) > TIMEOUT) {

                        _status = RequestStatus.Failure;
                        
                        _failureCode = "Timeout";                        
                        _failureDetails = string.Empty;
                    }                   
                }

                return _status;                
            }
        }

        public string failureCode {
            get { return _failureCode; }
            
            protected set { _failureCode = value; }
        }

        public string failureDetails {
            get { return _failureDetails; }

            protected set { _failureDetails = value; }
        }

        public void Execute() {
            if (_status == RequestStatus.NotStarted) {
                // Update Start time
                _timer = Time.realtimeSinceStartup;
                // Update runs once straight away, so a request with nothing to do can reach
                // Success inside Execute.
                _status = Update();
            }
        }

        protected abstract RequestStatus Update();

        public virtual void Cancel() {
            failureCode = null; 
            failureDetails = null;
            // Unlike Reset, this rewinds the request from any state, including Pending.
            _status = RequestStatus.NotStarted;
        }

        public virtual void Reset() {
            // A Pending or NotStarted request is left unchanged here.
            if (_status == RequestStatus.Success ||
                _status == RequestStatus.Failure) {
                failureCode = null;
                failureDetails = null;
                _status = RequestStatus.NotStarted;

            }
        }

        /// <summary>
        /// Doubles single quotes so a value stays inside a quoted filter literal, e.g. O'Neil
        /// becomes O''Neil; null is returned as it is.
        /// </summary>
        protected static string EscapeFilterValue(string value) {
            if (null == value) {
                return value;
            }
            return value.Replace("'", "''");
        }
    }
}
