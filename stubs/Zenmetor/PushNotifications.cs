// Stand-in for Zenmetor.PushNotifications.PushNotifications (the maker's push-notification plug-in): no push
// service on this device, so there is no device token.
namespace Zenmetor.PushNotifications
{
	public class PushNotifications
	{
		private static readonly PushNotifications instance = new PushNotifications();

		public static PushNotifications GetInstance()
		{
			return instance;
		}

		public string GetDeviceToken()
		{
			return null;
		}
	}
}
