/// <summary>
/// BaseModel type that only exposes a static relative endpoint path for push-notification device
/// posting.
/// </summary>
public class NotificationDeviceModel : BaseModel
{
	public static string URL = "ajax/pushnotification/device/post";
}
