/// <summary>
/// Holds the tag strings for the main camera and the popup camera as compile-time constants.
/// </summary>
public class Tags
{
	public const string MainCamera = "MainCamera";

	public const string PopupCamera = "PopupCamera";
}
