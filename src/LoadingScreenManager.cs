/*
 * Shows a random hint and a stepped progress bar while the level named by the saved
 * LevelToBeLoaded number loads in the background. Start begins the load with activation held back.
 * Update eases a displayed value toward the load progress and picks a bar sprite from it.
 */
using UnityEngine;
using System.Collections;
using System;

public class LoadingScreenManager : MonoBehaviour
{
	public TextMesh loading;
	public SpriteRenderer progressBar;
	public Sprite[] progressBars;


	private float progress = 0.0f;
	private float val = 0.0f;
	private int numberOfDots = 0;

	private AsyncOperation asyncOp;
	private float moveButtonsOffset = 5f;

	void  Awake ()
	{
		Time.timeScale = 1f;
		loading.text=Strings.Hints[UnityEngine.Random.Range(0, Strings.Hints.Length)];
		if (!Mathf.Approximately (((float)Screen.width / Screen.height), 1.7777778f)) {
			// Shifts both objects horizontally by the aspect difference from 16:9. On a 4:3
			// screen, 0.444 × 5 moves them about 2.22 units toward x = 0.
			float lenToMove=1.7777778f-(float)Screen.width / Screen.height;
			this.progressBar.gameObject.transform.position +=new Vector3(-Mathf.Sign (this.progressBar.gameObject.transform.position.x)*lenToMove*moveButtonsOffset,0f,0f);
			this.loading.gameObject.transform.position +=new Vector3(-Mathf.Sign (this.loading.gameObject.transform.position.x)*lenToMove*moveButtonsOffset,0f,0f);
		}
	}

	IEnumerator Start ()
	{
		Utility.HideAdmobBanner();
		Application.backgroundLoadingPriority = ThreadPriority.Low;
		asyncOp = Application.LoadLevelAsync ("level" + PlayerPrefs.GetInt ("LevelToBeLoaded").ToString());
		


		// With activation held, Unity's reported progress stops at 0.9 until activation is
		// allowed.
		asyncOp.allowSceneActivation = false;
		progress = Mathf.Max (progress, asyncOp.progress);
		yield return asyncOp;

		progress = Mathf.Max (progress, asyncOp.progress);

	}

	void Update ()
	{
		if (asyncOp != null) {
			progress = Mathf.Max (progress, asyncOp.progress);
			// Moves val toward progress by at most 0.5 per second, without overshooting.
			val += Mathf.Min (progress - val, Mathf.Sign (progress - val) * 0.5f * Time.deltaTime);
			// For example, val 0.5 selects sprite index 7.
			progressBar.sprite = progressBars [Mathf.FloorToInt (val * 14f)];
			if ((val ) == 0.9f) {
				asyncOp.allowSceneActivation = true;
				asyncOp = null;
			}
		}
	}
}
