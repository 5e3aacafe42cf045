using UnityEngine;

/// <summary>
/// Base of every popup. PopupController opens it with Activate, which shows it in front of the
/// popups below and plays the appear clip; DeactivateWithCallback plays the disappear clip, and
/// when that ends the popup hides and hands response and popupParameter to the opener's callback.
/// </summary>
public class BasePopupEntity : BaseWidgetEntity
{
	public string popupName;
	public PopupParam popupParameter;
	public string response;

	private PopupController.PopupCallback mCallback;
	private AnimationEntity mAnimationEntity;

	protected virtual void Awake()
	{
		mAnimationEntity = gameObject.GetComponent<AnimationEntity>();
		if (mAnimationEntity == null)
		{
			mAnimationEntity = gameObject.AddComponent<AnimationEntity>();
		}
	}

	protected virtual void Update()
	{
	}

	public virtual void Activate(int layerIndex, PopupParam popupParam = null, PopupController.PopupCallback Callback = null, string animationName = "default")
	{
		gameObject.SetActive(true);

		// Each layer sits one unit nearer the camera than the one below it.
		Vector3 position = transform.localPosition;
		transform.localPosition = new Vector3(position.x, position.y, (layerIndex + 1) * Defines.POPUP_Z_DEPTH_UNIT);

		popupParameter = popupParam;
		mCallback = Callback;
		response = Defines.POPUP_RESPONSE_CLOSE;

		mAnimationEntity.Play(animationName, null, true);
	}

	public virtual void DeactivateWithCallback(string animationName = "default")
	{
		mAnimationEntity.Play(animationName, OnDisappearFinished, true);
	}

	private void OnDisappearFinished(AnimationEntity animationEntity)
	{
		gameObject.SetActive(false);
		PopupController.instance.OnPopupClosed(this);

		PopupController.PopupCallback callback = mCallback;
		mCallback = null;
		if (callback != null)
		{
			callback(response, popupParameter);
		}
	}

	/// <summary>
	/// The back key closes the popup like its exit button, unless a popup says otherwise.
	/// </summary>
	public virtual void CloseByAndroidBack()
	{
		PopupController.instance.Close(popupName);
	}
}
