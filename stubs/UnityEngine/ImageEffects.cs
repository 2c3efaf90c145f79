// Stand-in for the two image effects of Unity's standard assets that the scripts use; a camera
// renders nothing here, so they only keep their settings.
using UnityEngine;

public class GrayscaleEffect : MonoBehaviour {
	public float rampOffset;
}

public class ColorCorrectionCurves : MonoBehaviour {
}
