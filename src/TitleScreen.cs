/*
 * Runs a two-option title menu. Start picks a background by device model, hides the optional
 * buttons and shows the saved best score. Each frame, Update uses the arrow keys or vertical stick
 * to switch the selection and a joystick button to activate it. Leaderboard can be selected only
 * after serviceReadyHandler makes the high-scores button active. Play hides the buttons, shows
 * loading text and loads the next scene.
 */
using UnityEngine;
using System;

public enum MenuButtonTitle{
	Play = 0,
	Leaderboard = 1
}

public enum MenuButtonGameOver{
	TryAgain = 0,
	Leaderboard = 1
}
public class TitleScreen : MonoBehaviour {

	public Transform tabletBackground;
	public Transform fireTVBackground;
	private bool hasController = false;
	/// <summary>
	/// Stick value from the previous frame, kept so that holding the stick past the threshold
	/// switches the selection only once per push.
	/// </summary>
	private float lastVertStickValue = 0f;
	public Transform playButtonHighlight;
	public Transform leaderboardButtonHighlight;
	/// <summary>
	/// Starts as Play, the enum's zero value, so pressing the joystick button before any switch
	/// activates Play.
	/// </summary>
	private MenuButtonTitle currentButton;
	public AudioClip buttonSound;
	public UILabel nguiBestScore;

	private int bestScore;
	public Transform transformLoadingText;
	public Transform transformPlayButton;
	public Transform transformHighScoresButton;
	public Transform transformRateButton;
	public Transform transformMoreAppsButton;
	public Transform transformBestScoreText;

	// Use this for initialization
	void Start () {
		playButtonHighlight.gameObject.SetActive(false);
		leaderboardButtonHighlight.gameObject.SetActive (false);
		transformBestScoreText.gameObject.SetActive (false);

		// Stays hidden until serviceReadyHandler runs; while it is hidden, UpdateMenuSelection
		// cannot move the selection to Leaderboard.
		transformHighScoresButton.gameObject.SetActive (false);

		if (SystemInfo.deviceModel.Equals("Amazon AFTB")) {
			playButtonHighlight.gameObject.SetActive(true);
			fireTVBackground.gameObject.SetActive(true);
			tabletBackground.gameObject.SetActive(false);
		} else {
			fireTVBackground.gameObject.SetActive(false);
			tabletBackground.gameObject.SetActive(true);
		}

		hasController = false;
				
		// Any connected joystick name counts as a controller and turns on the Play highlight.
		string[] joystickNames = Input.GetJoystickNames();
		if (joystickNames.Length>0) {
			hasController = true;
			playButtonHighlight.gameObject.SetActive(true);
		}

		transformLoadingText.gameObject.SetActive (false);
		transformPlayButton.gameObject.SetActive (true);
		
		transformRateButton.gameObject.SetActive (false);
		transformMoreAppsButton.gameObject.SetActive (false);
		
		// When no score has been saved, the best-score text stays hidden and bestScore is zero.
		if (PlayerPrefs.HasKey("bestScore")) {
			bestScore = PlayerPrefs.GetInt("bestScore");
			nguiBestScore.text = "Best Score: "+bestScore.ToString();
			nguiBestScore.UpdateNGUIText();
			transformBestScoreText.gameObject.SetActive (true);

		} else {
			bestScore = 0;
		}
	}

	private void serviceNotReadyHandler(string error)
	{
		Debug.Log ("Service is NOT ready");
	}
	
	private void serviceReadyHandler()
	{
		Debug.Log ("Service is ready");

		transformHighScoresButton.gameObject.SetActive (true);
	}

	private void UpdateControllerInputMenuMode() {
		float vertStickMove = Input.GetAxis ("Vertical");
		// Fires only on the frame the stick crosses ±0.5, e.g. going from 0.2 to 0.8 switches
		// once, and staying at 0.8 the next frame does not because the last value is already above
		// 0.5.
		if ((vertStickMove>0.5f && lastVertStickValue<=0.5f) || (vertStickMove<-0.5f && lastVertStickValue>=-0.5f)) {
			UpdateMenuSelection();
		}
		lastVertStickValue = vertStickMove;
	}

	void UpdateMenuSelection() {

		//reverse which menu option we have
		switch (currentButton) {
		case MenuButtonTitle.Play:
			if(transformHighScoresButton.gameObject.activeSelf){
				currentButton = MenuButtonTitle.Leaderboard;
				playButtonHighlight.gameObject.SetActive(false);
				leaderboardButtonHighlight.gameObject.SetActive(true);
			}
			break;
		case MenuButtonTitle.Leaderboard:
			currentButton = MenuButtonTitle.Play;
			playButtonHighlight.gameObject.SetActive(true);
			leaderboardButtonHighlight.gameObject.SetActive(false);
			break;

		}
	}

	// Update is called once per frame
	void Update () {
		// GetKey is true on every frame the key is held, not just the first.
		if (Input.GetKey(KeyCode.Escape)) {
			Application.Quit();
		}

		if (Input.GetKeyDown (KeyCode.JoystickButton0)) {
			switch (currentButton) {
			case MenuButtonTitle.Play:
				OnPlayButton();
				break;
			case MenuButtonTitle.Leaderboard:
				OnGameCenterButton();
				break;
			}
		}

		if (Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown (KeyCode.DownArrow)) {
			UpdateMenuSelection();
		}

		UpdateControllerInputMenuMode ();
	}

	public void OnRateButton() {
		audio.PlayOneShot(buttonSound);
	}

	public void OnPlayButton() {
		audio.PlayOneShot(buttonSound);

		// Hiding every button before loading leaves only the loading text visible while the scene
		// loads.
		transformPlayButton.gameObject.SetActive (false);
		transformHighScoresButton.gameObject.SetActive (false);
		transformRateButton.gameObject.SetActive (false);
		transformLoadingText.gameObject.SetActive (true);
		transformMoreAppsButton.gameObject.SetActive (false);

		 Application.LoadLevel ("Prototype");
	}

	public void OnGameCenterButton() {
		audio.PlayOneShot(buttonSound);
	}
}
