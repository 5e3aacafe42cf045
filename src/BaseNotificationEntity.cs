namespace GameSmith
{
	/// <summary>
	/// One notice for NotificationController; a null name is refused there.
	/// </summary>
	public class BaseNotificationEntity
	{
		public string achievementName;
	}
}
