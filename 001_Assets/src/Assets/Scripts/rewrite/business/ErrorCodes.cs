/// <summary>
/// Turns a client failure category and an optional server failure name into a four-digit error
/// string. The category gives the first two digits: 10 to 30, or 99 for any code without a case
/// (such as TEST). That number is multiplied by 100, and the server name adds 10 to 49, or 99 when
/// the name is non-empty but unknown. For example, LOGIN_FAILURE with "InvalidPassword" gives 12 *
/// 100 + 11 = "1211", and LOGIN_FAILURE with a null name gives "1200". Every result falls between
/// 1000 and 9999.
/// </summary>
public class ErrorCodes
{
	/// <summary>
	/// The numbers come from the explicit switch in GetNumericCode, not from enum order, so
	/// reordering members keeps their codes; a new member without a case maps to 99.
	/// </summary>
	public enum Code
	{
		CREATE_USER_NON_ENCRIPTED,
		CREATE_USER_FAILURE,
		LOGIN_FAILURE,
		CREATE_USER_CHECK_NAME_UNIQUENESS_FAILURE,
		LOGIN_READ_SAVE_DATA_FAILURE,
		BANNED_IN_DB,
		TOO_MUCH_HC,
		WRITE_INITIAL_SAVE_FAILURE,
		SERVER_TIME_REQUEST_FAILURE,
		GAME_INVOKED_TIMEOUT,
		WRITE_SAVE_FAILURE,
		GET_GENERAL_OPPONENTS_FAILURE,
		GET_PARTNERS_FAILURE,
		NO_SERVER_TIME_FOR_PARTUNERS_SEARCH,
		MESSAGE_DELETE_FAILURE,
		MESSAGE_MARK_AS_READ_FAILURE,
		DOWNLOAD_ENEMY_DATA_FAILURE,
		NO_PARTNERS_DURING_TUTORIAL,
		PAGE_SECURING_FRIENDSHIP_FAILURE,
		SERVER_STATUS_REQUEST_FAILURE,
		CREATE_DOC_FROM_SAVE_DATA_FAILURE,
		TEST
	}

	public static string GetNumericCode(ErrorCodes.Code code, string gsFailureCode)
	{
		// Starts at 0 so that exactly one category value is added before the shift into the
		// hundreds.
		int num = 0;
		switch (code)
		{
		case ErrorCodes.Code.CREATE_USER_NON_ENCRIPTED:
			num += 10;
			break;
		case ErrorCodes.Code.CREATE_USER_FAILURE:
			num += 11;
			break;
		case ErrorCodes.Code.LOGIN_FAILURE:
			num += 12;
			break;
		case ErrorCodes.Code.CREATE_USER_CHECK_NAME_UNIQUENESS_FAILURE:
			num += 13;
			break;
		case ErrorCodes.Code.LOGIN_READ_SAVE_DATA_FAILURE:
			num += 14;
			break;
		case ErrorCodes.Code.BANNED_IN_DB:
			num += 15;
			break;
		case ErrorCodes.Code.TOO_MUCH_HC:
			num += 16;
			break;
		case ErrorCodes.Code.WRITE_INITIAL_SAVE_FAILURE:
			num += 17;
			break;
		case ErrorCodes.Code.SERVER_TIME_REQUEST_FAILURE:
			num += 18;
			break;
		case ErrorCodes.Code.GAME_INVOKED_TIMEOUT:
			num += 19;
			break;
		case ErrorCodes.Code.WRITE_SAVE_FAILURE:
			num += 20;
			break;
		case ErrorCodes.Code.GET_GENERAL_OPPONENTS_FAILURE:
			num += 21;
			break;
		case ErrorCodes.Code.GET_PARTNERS_FAILURE:
			num += 22;
			break;
		case ErrorCodes.Code.NO_SERVER_TIME_FOR_PARTUNERS_SEARCH:
			num += 23;
			break;
		case ErrorCodes.Code.MESSAGE_DELETE_FAILURE:
			num += 24;
			break;
		case ErrorCodes.Code.MESSAGE_MARK_AS_READ_FAILURE:
			num += 25;
			break;
		case ErrorCodes.Code.DOWNLOAD_ENEMY_DATA_FAILURE:
			num += 26;
			break;
		case ErrorCodes.Code.NO_PARTNERS_DURING_TUTORIAL:
			num += 27;
			break;
		case ErrorCodes.Code.PAGE_SECURING_FRIENDSHIP_FAILURE:
			num += 28;
			break;
		case ErrorCodes.Code.SERVER_STATUS_REQUEST_FAILURE:
			num += 29;
			break;
		case ErrorCodes.Code.CREATE_DOC_FROM_SAVE_DATA_FAILURE:
			num += 30;
			break;
		// Reached by TEST and by any member added later without its own case.
		default:
			num += 99;
			break;
		}
		// Moves the category into the hundreds, leaving the last two digits free for the server
		// failure.
		num *= 100;
		// A null or empty name adds nothing, so the result ends in "00".
		if (!string.IsNullOrEmpty(gsFailureCode))
		{
			// Matching is exact and case-sensitive, so "timeout" does not match "Timeout" and
			// falls to 99.
			switch (gsFailureCode)
			{
			case "ServerInitFailed":
				num += 10;
				break;
			case "InvalidPassword":
				num += 11;
				break;
			case "NicknameInvalid":
				num += 12;
				break;
			case "NicknameAlreadyExistsForUser":
				num += 13;
				break;
			case "UniqueNicknameAlreadyInUse":
				num += 14;
				break;
			case "UserFoundForEmailButNotSamePassword":
				num += 15;
				break;
			case "DBError":
				num += 16;
				break;
			case "ServerError":
				num += 17;
				break;
			case "ErrorCreatingRequest":
				num += 18;
				break;
			case "HttpError":
				num += 19;
				break;
			case "ResponseParseError":
				num += 20;
				break;
			case "ErrorSendingRequest":
				num += 21;
				break;
			case "InvalidGameCredentials":
				num += 22;
				break;
			case "UserNotFound":
				num += 23;
				break;
			case "InvalidProfile":
				num += 24;
				break;
			case "UniqueNickExpired":
				num += 25;
				break;
			case "AlreadyLoggedIn":
				num += 26;
				break;
			case "SecretKeyInvalid":
				num += 27;
				break;
			case "ServiceDisabled":
				num += 28;
				break;
			case "DatabaseUnavailable":
				num += 29;
				break;
			case "LoginTicketInvalid":
				num += 30;
				break;
			case "LoginTicketExpired":
				num += 31;
				break;
			case "TableNotFound":
				num += 32;
				break;
			case "RecordNotFound":
				num += 33;
				break;
			case "FieldNotFound":
				num += 34;
				break;
			case "FieldTypeInvalid":
				num += 35;
				break;
			case "NoPermission":
				num += 36;
				break;
			case "RecordLimitReached":
				num += 37;
				break;
			case "NotRateable":
				num += 38;
				break;
			case "NotOwned":
				num += 39;
				break;
			case "FilterInvalid":
				num += 40;
				break;
			case "SortInvalid":
				num += 41;
				break;
			case "TargetFilterInvalid":
				num += 42;
				break;
			case "CertificateInvalid":
				num += 43;
				break;
			case "AlreadyReported":
				num += 44;
				break;
			case "RecordLocked":
				num += 45;
				break;
			case "ConstructorError":
				num += 46;
				break;
			case "NoFileDataError":
				num += 47;
				break;
			case "Error":
				num += 48;
				break;
			case "Timeout":
				num += 49;
				break;
			// Any unrecognised non-empty name shares the suffix 99 and cannot be told apart from
			// others in the result.
			default:
				num += 99;
				break;
			}
		}
		// The value is always positive with four digits, so the string has no sign or padding
		// issues.
		return num.ToString();
	}
}
