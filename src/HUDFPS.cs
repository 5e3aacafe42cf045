/*
 * Draws an FPS readout in the top-left corner. It averages timeScale/deltaTime over every OnGUI
 * call within each updateInterval and refreshes the shown value only when the interval runs out.
 */
using UnityEngine;

public class HUDFPS : MonoBehaviour
{
	float fps;
	float accum;
	int frames;
	float timeleft;
	public float updateInterval = 0.5f;
	
	// Use this for initialization
	void Start ()
	{
		timeleft = updateInterval;
	}
	
	// Update is called once per frame
	void OnGUI ()
	{
		timeleft -= Time.deltaTime;
		accum += Time.timeScale / Time.deltaTime;
		++frames;
		
		if (timeleft <= 0.0)
		{
			fps = accum / (frames);
			timeleft = updateInterval;
			accum = 0f;
			frames = 0;
		}
		
		string str = string.Format("{0:F2} FPS", fps);
		GUI.Label(new Rect(10, 10, 100, 20), str);
	}
}
