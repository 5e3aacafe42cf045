/*
 * Keeps the color of a UISprite and/or UILabel on this object pinned to NowCor. Start stores the
 * starting color, taking the sprite's if there is one, and turns the loop on only if one of the
 * two exists. Update then rewrites any component whose color differs, so color changes must go
 * through NowCor.
 */
using UnityEngine;

public class AniCorManager : MonoBehaviour
{
	private bool AniCorOn;

	public Color NowCor;
	
	private UISprite MyImage;
	private UILabel Mylabel;
	// Use this for initialization
	void Start () 
	{
		if(gameObject.GetComponent<UISprite>() != null)
		{
			MyImage = gameObject.GetComponent<UISprite>();
			if(gameObject.GetComponent<UILabel>() != null)
			{
				Mylabel = gameObject.GetComponent<UILabel>();
			}
			AniCorOn = true;
		}
		else if(gameObject.GetComponent<UILabel>() != null)
		{
			Mylabel = gameObject.GetComponent<UILabel>();
			AniCorOn = true;
		}

		if(MyImage != null)
		{
			NowCor = MyImage.color;
		}
		else if(Mylabel != null)
		{
			NowCor = Mylabel.color;
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(AniCorOn == false)
		{
			return;
		}
		CorReset();
	}

	void CorReset()
	{
		if(MyImage != null && MyImage.color != NowCor)
		{
			MyImage.color = NowCor;
		}
		
		if(Mylabel != null && Mylabel.color != NowCor)
		{
			Mylabel.color = NowCor;
		}
	}
}
