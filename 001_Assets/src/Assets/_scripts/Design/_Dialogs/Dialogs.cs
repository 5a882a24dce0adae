public partial class Dialogs
{
	/// <summary>
	/// These fields are static, so each callback is shared by every caller rather than held per
	/// instance.
	/// </summary>
	static System.Action _actionAgreeIntegration;

	static System.Action _actionNoIntegration;
}
