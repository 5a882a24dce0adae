using Gamespy.Authentication;

namespace Zenmetor.GameSpy
{
    public class GameSpy
    {
        private Account _account;
        private int _partnerCode;
        private int _namespaceId;

        public GameSpy(string gameName, int gameId, string secretKey, string accessKey, int partnerCode, int namespaceId) {
            _account = new Account();
            _partnerCode = partnerCode;
            _namespaceId = namespaceId;
        }

        public Account account {
            get { return _account; }
        }

        public int partnerCode {
            get { return _partnerCode; }
        }

        public int namespaceId {
            get { return _namespaceId; }
        }
    }
}
