using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class Loading : MonoBehaviour {

	private AsyncOperation asyncOp = null;

	/// <summary>
	/// Progress bar object
	/// </summary>
	public Image loadingBar;

	/// <summary>
	/// General loading label object
	/// </summary>
	public Text loadingLabel;

	// Use this for initialization
	void Start () {
		// The game scene can leave the time scale at 0 (for example, when Restart is pressed from
		// Pause). This resets it so the next scene runs.
		Time.timeScale = 1;
		StartCoroutine (LoadGame ());
	}
	
	// Update is called once per frame
	void Update () {
		if (asyncOp != null) {
			loadingBar.fillAmount = Mathf.Clamp01 (asyncOp.progress);
		}
	}

	IEnumerator LoadGame () {
		loadingLabel.text = "Loading...";
		asyncOp = Application.LoadLevelAsync ("Game");
		// The scene activates as soon as loading finishes.
		asyncOp.allowSceneActivation = true;
		yield return asyncOp;
	}
}
