/// <summary>
/// Holds a user's numeric GameSpy id, unique nickname and account status; the two-argument
/// constructor marks the account PERMANENT. Only the nickname can change after construction, and
/// the request classes read gamespyId and uniqueNick when building records.
/// </summary>
public class UserIdentity {
    public enum AccountStatus {
        PERMANENT,
        GUEST,
    }
    
    int _gamespyId;
    string _uniqueNick;
    AccountStatus _status;

    public UserIdentity(int gamespyId, string uniqueNick) {
        _gamespyId = gamespyId;
        _uniqueNick = uniqueNick;
        _status = AccountStatus.PERMANENT;
    }

    public UserIdentity(int gamespyId, string uniqueNick, AccountStatus status) {
        _gamespyId = gamespyId;
        _uniqueNick = uniqueNick;
        _status = status;
    }

    public int gamespyId {
        get { return _gamespyId; }
    }

    public string uniqueNick {
        get { return _uniqueNick; }
        set { _uniqueNick = value; }
    }
    
    public AccountStatus Status {
        get { return _status; }
    }
}
