using System.IO;
using UnityEngine;

public class FaceCam : MonoBehaviour {
	/*
  This script allows you to specify an image size and set takeShot,
  which will render the camera view into a png file.
  */
	// specify the number of pixels of resulting png
	public int resWidth = 1280;
	public int resHeight = 1024;


	public bool useFlashbulb = true;
	public bool takeShot;
	public bool autoTrackObject;
	public GameObject trackObject;
	public string baseFilename = "screenshot.png";

	// used on first frame, mostly stops annoying unity warnings
	private void Activate()
	{
		// Activate is never called within this class.
		this.camera.enabled = false;
		this.light.enabled = false;
	}

	// next camera frame, turn on the light
	void OnPreCull() 
	{
		// The light is on only while this camera renders, as OnPostRender turns it off again.
		if (useFlashbulb)
			this.light.enabled = true;
	}
	
	// and turn the light off again
	public void OnPostRender()
	{
		this.light.enabled = false;
	}

	// builds the screenshot path inside the Assets directory
	public string ScreenShotName() 
	{
		// Application.dataPath points to the Assets folder in the editor, so each shot overwrites
		// the same file there.
		return string.Format("{0}/{1}", Application.dataPath, baseFilename);
	}
	
	void Update()
	{
		// puts the tracked object on its own layer
		if (trackObject != null) {
			// Layer 8 is forced every frame while an object is tracked.
			trackObject.layer = 8;
	
			// rotates the camera to follow along with whatever object it's supposed to chase
			if (autoTrackObject) {
				transform.LookAt (trackObject.transform);
			}
		}
	}

	void LateUpdate() 
	{
		if (takeShot) {
		  // The shot is taken in LateUpdate after tracking in Update has turned the camera, and
		  // takeShot is cleared so only one image is written per request.
		  RenderTexture rt = new RenderTexture(resWidth, resHeight, 24);
		  this.camera.targetTexture = rt;
		  Texture2D myScreenShot = new Texture2D(resWidth, resHeight, TextureFormat.RGB24, false);
		  this.camera.Render();
		  RenderTexture.active = rt;
		  myScreenShot.ReadPixels(new Rect(0, 0, resWidth, resHeight), 0, 0);
		  this.camera.targetTexture = null;
		  // ReadPixels has already copied the pixels, so the active target and camera target are
		  // released before rt is destroyed.
		  RenderTexture.active = null; // added to avoid errors
		  Destroy(rt);
		  byte[] bytes = myScreenShot.EncodeToPNG();
		  Destroy(myScreenShot);
		  string filename = ScreenShotName();
		  FileStream fs = new FileStream(filename, FileMode.Create);
		  BinaryWriter bw = new BinaryWriter(fs);
		  bw.Write(bytes);
		  bw.Close();
		  fs.Close();
		  Debug.Log(string.Format("Took screenshot to: {0}", filename));
		  takeShot = false;
		}
	}
}
