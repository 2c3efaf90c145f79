/*
 * Drives a ColorCorrectionCurves component as a hit flash. onGotHit turns it on for 0.25 seconds,
 * Update turns it off once that time passes, and redScreenOverride keeps it on.
 */
using UnityEngine;

public class CameraEffect : MonoBehaviour
{
	/// <summary>
	/// Zero means no flash is pending.
	/// </summary>
	private float timeToStopHitEffect;
	public bool redScreenOverride = false;
	
	void Start()
	{
	}
	
	void Update()
	{
		ColorCorrectionCurves cc = GetComponent<ColorCorrectionCurves>();
		if( redScreenOverride ) {
			cc.enabled = true;
			return;
		}
		
		if( timeToStopHitEffect == 0 ) {
			cc.enabled = false;
		} else if( timeToStopHitEffect != 0 && timeToStopHitEffect < Time.time ) {
			timeToStopHitEffect = 0;
			cc.enabled = false;

		}
		
		
	}
	
	public void onGotHit()
	{
		ColorCorrectionCurves cc = GetComponent<ColorCorrectionCurves>();
		
		cc.enabled = true;
		timeToStopHitEffect = Time.time + 0.25f;
	}
}
