using UnityEngine;

/// <summary>
/// Base of a scene's main controller. While disabled (a popup is open) its Update does not run.
/// </summary>
public class BaseController : MonoBehaviour
{
	private static BaseController _instance = null;
	public static BaseController instance
	{
		get { return _instance; }
	}

	/// <summary>
	/// Camera that draws the effects over the board, set on the scene object; none is fine.
	/// </summary>
	[SerializeField]
	private Camera effectCamera;

	protected virtual void Awake()
	{
		_instance = this;
	}

	protected virtual void Update()
	{
	}

	public virtual void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	public void SetControllerEnable(bool enable)
	{
		enabled = enable;
		if (enable)
		{
			OnControllerEnable();
		}
		else
		{
			OnControllerDisable();
		}
	}

	protected virtual void OnControllerEnable()
	{
	}

	protected virtual void OnControllerDisable()
	{
	}

	public void SetEffectCameraStatus(bool status)
	{
		if (effectCamera != null)
		{
			effectCamera.gameObject.SetActive(status);
		}
	}
}
