/*
 * Averages the frame rate over updateInterval seconds and shows it in a GUIText colored red,
 * yellow or green. It lowers the quality level once slow intervals add up to more than five
 * seconds.
 */
using UnityEngine;

public class HUDFPS : MonoBehaviour {
	
	public float updateInterval = 0.5f;

	public bool AutoDegrade = true;
	private float accum;

	private int frames;
	private float timeleft;
	
	private float timeBelowThreshold = 0.0f;

	void Start(){
		if( !guiText )
		{
			Debug.Log("HUDFPS needs a GUIText component!");
			enabled = false;
			return;
		}
		timeleft = updateInterval;  
	}

	void Update(){
		// A zero delta, as when the game is paused, would divide by zero below.
		if(Time.deltaTime == 0) {
			return;
		}
		timeleft -= Time.deltaTime;
		accum += Time.timeScale/Time.deltaTime;
		++frames;
		
		if(timeleft <= 0.0)
		{
			float fps = accum/frames;
			string format = System.String.Format("{0:F2} FPS",fps);
			
			if(fps < 10) {
				guiText.material.color = Color.red;
			}
			else if(fps < 30) {
				guiText.material.color = Color.yellow;
			} else {
				guiText.material.color = Color.green;
			}

			// Slow intervals are summed even when they are not consecutive. With 0.5 s intervals,
			// the eleventh one (5.5 s) triggers a drop. At the Fastest level the sum keeps
			// growing.
			if(fps < 30) {
				timeBelowThreshold += updateInterval;
			
				if(timeBelowThreshold > 5.0f) {
					if(AutoDegrade && QualitySettings.currentLevel != QualityLevel.Fastest) {
						Debug.LogWarning("Framerate too low, decreasing graphics quality!");
						QualitySettings.DecreaseLevel();
						
						timeBelowThreshold = 0;
					}
				}
			}

			guiText.text = format;
			
			timeleft = updateInterval;
			accum = 0.0f;
			frames = 0;
		}

	}
}
