using UnityEngine;
using System.Collections;
using System.IO;

public class ScreenshotManager : MonoBehaviour {

	public static ScreenshotManager me;

    public bool active = true;

	// Use this for initialization
	void Start () {
		// Only the first active instance survives scene loads; duplicates or inactive ones destroy
		// themselves.
		if( me == null && active) {
			me = this;
			DontDestroyOnLoad( gameObject );
		}
		else {
			Destroy( gameObject );
			return;
		}
	}
	
	// Update is called once per frame
	void Update () {
		if( Input.GetKeyDown( KeyCode.Z ) || Input.GetMouseButtonDown(1) ) {
			StartCoroutine(SaveScreenshot() );
		}
	}
	
	IEnumerator SaveScreenshot() {
		//wait until the frame has finished rendering
		yield return new WaitForEndOfFrame();
		// Folder is per resolution, e.g. 1920x1080 gives Res1920x1080.
		string path = @"C:\Screenshots\\" + "Res"+ Screen.width + "x" + Screen.height;

		// Counter persists in PlayerPrefs and starts at 1, so numbering continues across sessions;
		// e.g. a stored 5 saves S5.png, then stores 6.
		int pId = PlayerPrefs.GetInt("pId", 1);
		
		string filename = "S" +pId+".png" ;

		//create a directory
		Directory.CreateDirectory(path);
		//write the file
		Application.CaptureScreenshot(path + "\\" + filename);
		
		Debug.Log("Screenshot captured by name " + filename);
		pId++;
		PlayerPrefs.SetInt("pId", pId);
	}

}
