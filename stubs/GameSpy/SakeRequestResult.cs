// Stand-in for the GameSpy SDK's Sake result enum (Gamespy.CloudStorage): the result of a table call (ErrorSendingRequest: no network).
namespace Gamespy.CloudStorage
{
	public enum SakeRequestResult
	{
		NoError,
		LoginTicketInvalid,
		TableNotFound,
		RecordNotFound,
		FieldNotFound,
		FieldTypeInvalid,
		RecordLimitReached,
		FilterInvalid,
		SortInvalid,
		ErrorSendingRequest
	}
}
