// Stand-in for Gamespy.Qr.QrResult (GameSpy SDK): the result of an account call (ErrorSendingRequest: no network).
namespace Gamespy.Qr
{
	public enum QrResult
	{
		Success,
		UniqueNicknameAlreadyInUse,
		UserFoundForEmailButNotSamePassword,
		UserNotFound,
		InvalidPassword,
		ErrorSendingRequest
	}
}
