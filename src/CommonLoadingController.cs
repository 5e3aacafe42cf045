/*
 * Shows a loading overlay that plays an appear clip, holds while a scene loads, then plays a
 * disappear clip and hides itself. StartLoadingAnimation sets the state and plays the appear clip.
 * When that clip ends, its handler either starts the scene load or, in fake mode, calls the
 * caller's callback. Update then decides when to start the disappear clip, and that clip's handler
 * deactivates the object. Initialize must run first, because it links the animation component and
 * publishes the singleton.
 */
using UnityEngine;


public class CommonLoadingController : MonoBehaviour 
{
    [SerializeField]
    private float mFullTimeTakesToLoad;
    /// <summary>
    /// Hold time left after both clips. A full time of 3 s with two 0.5 s clips gives 2 s, so the
    /// whole overlay lasts about 3 s when loading keeps up.
    /// </summary>
    private float holdUp;

    private float mTimeElapsed;

    private AnimationEntity mAnimation;

    /// <summary>
    /// True from the end of the appear clip until the disappear clip starts; Update only acts while
    /// it is set.
    /// </summary>
    private bool mBeingHold;

    private eGAME_SCENE mSceneToLoad;

	private bool isFakeLoading;



    public delegate void OnLoadingFinishedCallbackDelegate();
    public OnLoadingFinishedCallbackDelegate OnLoadingFinishedCallback;
    
    //register singleton.
    private static CommonLoadingController _instance = null;
    public static CommonLoadingController instance
    {
        get
        {
            return _instance;
        }
    }

    public void Initialize()
    {
        this.LinkUI();
        _instance = this;
    }
    
    private void LinkUI()
    {
        this.mAnimation = transform
            .Find("Camera")
            .Find("Center Anchor")
            .Find("Loading Panel")
            .GetComponent<AnimationEntity>();

        this.mAnimation.SetAnimationEntity();
    }






    //-----LIFE CYCLE---------//

    void Start()
    {
        // Kept across scene loads so the overlay can cover the transition, and hidden until
        // StartLoadingAnimation activates it.
        DontDestroyOnLoad(transform.gameObject);
        gameObject.SetActive(false);
    }


	void Update () 
    {
		// Fake mode has no load to wait for, so the first frame after the appear clip ends starts
		// the disappear clip.
		if(this.isFakeLoading)
		{
            if(mBeingHold)
            {
                this.StartDisappearAnimation();
                mTimeElapsed = 0;
                mBeingHold = false;
            }
			return;
		}		



        if(mBeingHold) //redirect mode
        {
            mTimeElapsed += Time.deltaTime;

            // Needs both the hold time and a finished load. If holdUp is negative, only the
            // progress check matters.
            if(mTimeElapsed > this.holdUp && SceneLoadController.instance.GetProgress() == 1.0f)
            {
                this.StartDisappearAnimation();
                mTimeElapsed = 0;
                mBeingHold = false;
            }
        }
	}
    //-----LIFE CYCLE---------//


    public void StartLoadingAnimation( eGAME_SCENE scene , bool isFakeLoading = false , OnLoadingFinishedCallbackDelegate OnLoadingFinishedCallback = null)
    {
        this.OnLoadingFinishedCallback = OnLoadingFinishedCallback;
        this.isFakeLoading = isFakeLoading;
        holdUp = mFullTimeTakesToLoad - mAnimation.GetAnimationLength("loadingDisappear") - mAnimation.GetAnimationLength("loadingAppear");
        mBeingHold = false;
        mTimeElapsed = 0;
        this.mSceneToLoad = scene;


        this.gameObject.SetActive(true);
        this.mAnimation.Play("loadingAppear", OnFinishAppearAnimation , true);
    }


    public void OnFinishAppearAnimation(AnimationEntity ani)
    {
        this.mBeingHold = true;

		if(this.isFakeLoading) 
		{
            if(this.OnLoadingFinishedCallback != null)
                this.OnLoadingFinishedCallback();
			return;
		}

        SceneLoadController.instance.Load(mSceneToLoad);
    }


    public void StartDisappearAnimation()
    {
        this.mAnimation.Play("loadingDisappear", OnFinishDisappearAnimation, true);
    }


    public void OnFinishDisappearAnimation(AnimationEntity ani)
    {
        this.gameObject.SetActive(false);
    }
}
