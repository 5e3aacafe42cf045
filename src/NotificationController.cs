/*
 * Shows achievement notifications one at a time, queuing any that arrive while another is current.
 * Register makes a notice current or enqueues it, then tries to play the appear animation. The
 * animation's finish callback calls GetNextNotification, which shows the next queued notice or,
 * when none remain, hides the panel and clears the current one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GameSmith;

public class NotificationController : BaseWidgetEntity
{
	public delegate void PopupCallback(string response, PopupParam popupParam);
	private static NotificationController _instance = null;
	public BaseNotificationEntity currentNotification;
	public Queue<BaseNotificationEntity> noticeQueue = new Queue<BaseNotificationEntity>();

	public static NotificationController instance
	{
		get{
			// Awake normally sets the field first; the lookup by object name runs only if the
			// property is read before that.
			if (_instance == null)
			{
				_instance = GameObject.Find("Achievement Feedback UI").GetComponent<NotificationController>();
			}
			return _instance;
		}
	}

	protected UILabel labelAchievementName;
	public AnimationEntity animation;
	public float duration;
	public float elapsedTime;
	public int count;
	
	/* ==================================================================================================================================*/
	#region | System Preset |=================================================================================================================
	/* ==================================================================================================================================*/
	
	protected virtual void Awake()
	{
		_instance = this; 
		elapsedTime = 0;
	    animation = GetComponent<AnimationEntity>("UI Achievement Feedback Panel");
	    animation.SetAnimationEntity();
	    duration = 0;
	    labelAchievementName = GetComponent<UILabel>("labelAchievementName");
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Returns false without queuing when the notice has no achievementName. If a notice is already
	/// current, the label is reset to that current one and the new notice waits in the queue.
	/// </summary>
	public bool Register(BaseNotificationEntity notice)
	{
		//알림 내용이 없을 경우
		if (notice.achievementName == null)
			return false;
		
		//알림이 없을 경우
		if (currentNotification == null)
		{
			currentNotification = notice;
		}
		else
		{
			noticeQueue.Enqueue(notice);
		}
		
		SetNotificationToShow(currentNotification);
		ShowAnimation();
		return true;
	}
	//큐에 담겨있는 다음 알림 가져오기(있을 경우 큐에서 꺼내오기)
	public void GetNextNotification()
	{
		// Reached from the animation finish callback, so each finished animation advances the
		// queue by one.
		if (noticeQueue.Count > 0)
		{
			currentNotification = noticeQueue.Dequeue();
			SetNotificationToShow(currentNotification);
			ShowAnimation();
		}
		else
		{
			SetNotificationToShow(currentNotification);
			currentNotification = null;
			gameObject.SetActive(false);
		}
	}
	
	private void SetNotificationToShow(BaseNotificationEntity notification)
	{
		labelAchievementName.text = notification.achievementName;
	}

	//대기하고 있는 알림들에 쓰이는 에니메이션 보여주기
	public virtual void ShowAnimation(string animationName = "achievementFeedbackAppear")
	{
		// 에니메이션이 재생 중일 때는 리턴
		if (animation.IsPlaying())
		{
			// A notice registered during a running animation is not shown here; that animation's
			// callback reaches it later through the queue.
			return;
		}
		gameObject.SetActive(true);
	    if (animation == null)
	    {
	        return;
	    }
		
		AnimationEntity.OnAnimationFinishDelegate animationDelegate = delegate(AnimationEntity animationEntity) 
		{
			GetNextNotification();
		};
		
		animation.SetAnimationEntity();
		animation.Play(animationName, animationDelegate, true);
	}

	void Update()
	{
		count = noticeQueue.Count;
	}
	
	public void Clear()
	{
		// Only the waiting notices are dropped; the current one and its animation go on.
		noticeQueue.Clear();
	}
	#endregion
}
