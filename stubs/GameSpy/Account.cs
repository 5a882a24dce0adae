// Stand-in for Gamespy.Authentication.Account (GameSpy SDK): creates and logs in accounts on the local stand-in server; without network each call fails with ErrorSendingRequest.
using System.IO;
using Gamespy.Common;
using Gamespy.Qr;

namespace Gamespy.Authentication
{
	public class Account
	{
		public QrResult Create_Result { get; private set; }
		public QrResult Authenticate_Result { get; private set; }
		public int Authenticate_ProfileId { get; private set; }
		public string SecurityToken { get; private set; }

		public RequestState Create(int partnerCode, int namespaceId, string email, string uniqueNick, string password)
		{
			try
			{
				Create_Result = StandInServer.Reachable ? StandInServer.Transact(d => StandInServer.CreateAccount(d, namespaceId, email, uniqueNick, password)) : QrResult.ErrorSendingRequest;
				return RequestState.Complete;
			}
			catch (IOException)
			{
				return RequestState.Error;
			}
		}

		public RequestState Authenticate(int partnerCode, int namespaceId, string uniqueNick, string password)
		{
			int profileId = 0;
			string ticket = null;
			try
			{
				Authenticate_Result = StandInServer.Reachable ? StandInServer.Transact(d => StandInServer.Authenticate(d, namespaceId, uniqueNick, password, out profileId, out ticket)) : QrResult.ErrorSendingRequest;
			}
			catch (IOException)
			{
				return RequestState.Error;
			}
			Authenticate_ProfileId = profileId;
			SecurityToken = ticket;
			return RequestState.Complete;
		}
	}
}
