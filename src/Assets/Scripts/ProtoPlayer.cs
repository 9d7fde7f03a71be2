/*
 * Runs the player drone in a tile-based runner, following an enemy drone through a street grid.
 * Start reads the saved best score and resets the UI. StartGame switches mode from GetReadyScreen
 * to GameInPlay. Each GameInPlay frame, Update moves the drone along heading, pulls it toward the
 * street's center line, detects intersections and dead ends, and sends swipe, stick or arrow-key
 * turns into RotateAndSetNewCurrentTile. currentTile, curCityTile and heading change together, and
 * curCityTile is only assigned through SetHeadingBasedOnCurrentTile, so SetCurrentTile must run
 * before play starts.
 */
using UnityEngine;
using System.IO;

public class ProtoPlayer : MonoBehaviour
{
    private bool showAds = true;
    private bool timeToLoadChartBoostInterstitial = true;

    private string screenshotFilename = "someScreenshot.png";
    

    public Transform fireTVRemoteDirections;
    public Transform fireTVControllerDirections;
    /// <summary>
    /// Guards TurnDirectionsOn and TurnDirectionsOff so that repeated calls do nothing until the
    /// other one has run.
    /// </summary>
    private bool directionsAreShowing;

    private bool hasController;

    private MenuButtonGameOver currentMenuButtonGameOver;
    public Transform tryAgainButtonHighlight;
    public Transform leaderboardButtonHighlight;
    public Transform goButtonHighlight;
    /// <summary>
    /// Stick value from the previous frame. It lets a held stick count as one turn only at the
    /// moment it crosses the 0.5 threshold.
    /// </summary>
    private float lastHorizStickValue;
    private float lastVertStickValue;

    private bool runningOnFireTV;

    /// <summary>
    /// Update branches on this value: GetReadyScreen waits for a start, GameInPlay moves the drone,
    /// and GameOver only drives the end menu.
    /// </summary>
    private Mode mode = Mode.GetReadyScreen;

    /// <summary>
    /// Forward speed during the first two seconds of play, when it ramps up from 0 to
    /// DEFAULT_SPEED. It is also passed to the enemy so both accelerate together.
    /// </summary>
    private float startSpeed;

    /// <summary>
    /// Counts seconds since play began, because Update returns before adding to it in the other
    /// modes. Below 2 it selects the start-up ramp.
    /// </summary>
    private float startTimer;

    public Transform playerSimpleShadow;
    public Transform blueFlame;

    private bool suckyDevice;

    public Transform playerShadowCaster;
    public Transform enemyShadowCaster;

    public Transform startFloorTile;
    
    private int chartboostShowCount;

    public float intersectionRadius = 0.6f;

    private bool inIntersection;
    /// <summary>
    /// CityTile component of currentTile, refreshed only by SetHeadingBasedOnCurrentTile. Portal
    /// IDs read from it are 0 for the -z side, 1 for -x, 2 for +z and 3 for +x.
    /// </summary>
    private CityTile curCityTile;

    public Transform playerDroneModel;
    public Transform explosionPrefab;
    
    private float timePlayed;

    public float timeBetweenAdsInSecs;
    public int bestScoreAdFloor;
    public int chartboostShowLimit;
    public int scoreAdFloor;

    /// <summary>
    /// Counts successful turns and resets every third one, when speed goes up.
    /// </summary>
    private int speedIncreaseCounter;

    public AudioClip buttonSound;
    public AudioClip goButtonSound;
    public AudioClip scoreSound;
    public AudioClip explodeSound;
    public AudioClip lostEnemyFailSound;

    /// <summary>
    /// Set when the drone moves onto a tile the enemy has not visited. Update ends the game 0.5
    /// seconds later.
    /// </summary>
    private bool lostEnemy;
    private float failTimer;
    public Transform failFlagButton;

    #region ShowMotionTextUI
    private bool hasSwipeTextBeenShown;
    public UILabel nguiLabelScore;
    public UILabel nguiGameOverScore;
    public UILabel nguiBestScore;
    #endregion

    private int score;

    private int bestScore;

    private ProtoEnemy protoEnemy;
    public Transform transformEnemy;

    public Transform transformCurrentScoreText;
    public Transform transformBestScoreText;
    public Transform transformGetReadyText;
    public Transform transformGoButton;
    public Transform transformScore;
    public Transform transformSwipeText;
    public Transform transformGameOverText;
    public Transform transformTryAgainButton;
    public Transform transformHighScoresGameOver;
    public Transform transformEnemyLostText;
    public Transform transformShareButton;
    public Transform transformDroneRunner;
    public Transform transformMoreGames;

    /// <summary>
    /// Sideways target offset from the tile center. 0 means the middle of the street. A nonzero
    /// value comes only from HitWall, and the drone crashes as soon as it reaches that offset.
    /// </summary>
    private float centerOffset = 0f;

    /// <summary>
    /// True after a successful turn in the current intersection. It stops Update from also moving
    /// the drone straight ahead into the tile beyond when it leaves the intersection.
    /// </summary>
    private bool turnedCorner;
    /// <summary>
    /// Records that the last frame was inside the intersection window, so Update can tell the frame
    /// on which the drone leaves it.
    /// </summary>
    private bool wasInIntersection;

    /// <summary>
    /// Unit vector along one world axis, derived from the current tile's entrance portal. Update
    /// multiplies it by the speed each frame.
    /// </summary>
    private Vector3 heading;

    public TileControl tileControl;
    private const float DEFAULT_SPEED = 3f;
    private float speed;

    private Transform oldTile;
    private Transform currentTile;

    /// <summary>
    /// Lets one drag gesture trigger at most one turn. It is set when the drag starts and cleared
    /// by its first long-enough update.
    /// </summary>
    private bool newDrag;

    void OnApplicationPause(bool pauseStatus)
    {
        Debug.Log("OnApplicationPause: " + pauseStatus);
    }

	void OnEnable ()
	{
	}
	
	void OnDisable()
	{
	}

	// Use this for initialization
	void Start ()
	{
        // Default camera tilt. The device-model branch below overrides it with a wider-angle
        // setup.
        Camera.main.transform.rotation = Quaternion.Euler(38.5f, 0f, 0f);

        tryAgainButtonHighlight.gameObject.SetActive(false);

        leaderboardButtonHighlight.gameObject.SetActive(false);

        if (SystemInfo.deviceModel.Equals("Amazon AFTB")) //The "Amazon AFTB" is the voice remote attached to a 1st gen Amazon Fire TV.
        {
            runningOnFireTV = true;
            // On that device the field of view is narrowed to 53 and the camera is tilted slightly
            // less, to 36 degrees.
            Camera.main.fieldOfView = 53f;
            Camera.main.transform.rotation = Quaternion.Euler(36f, 0f, 0f);
        }

	    hasController = false;
	    // Any joystick name counts as a controller. The Go button highlight then shows that
	    // joystick button 0 starts the game.
	    string[] controllerNames = Input.GetJoystickNames();
        if (controllerNames.Length > 0)
	    {
	        hasController = true;
	        goButtonHighlight.gameObject.SetActive(true);
	    }
	    else
	    {
            goButtonHighlight.gameObject.SetActive(false);
	    }

	    startTimer = 0f;

	    lostEnemy = false;
	    failTimer = 0f;
        blueFlame.gameObject.SetActive(false);

	    transformEnemyLostText.gameObject.SetActive(false);
	    transformTryAgainButton.gameObject.SetActive(false);
        transformGameOverText.gameObject.SetActive(false);
	    transformHighScoresGameOver.gameObject.SetActive(false);
        transformShareButton.gameObject.SetActive(false);
        transformDroneRunner.gameObject.SetActive(false);
        transformMoreGames.gameObject.SetActive(false);
        transformCurrentScoreText.gameObject.SetActive(false);
        transformBestScoreText.gameObject.SetActive(false);
	    hasSwipeTextBeenShown = false;
	    transformSwipeText.gameObject.SetActive(false);

        fireTVRemoteDirections.gameObject.SetActive(false);
        fireTVControllerDirections.gameObject.SetActive(false);
        
        score = 0;
        // The best score persists across sessions under the key "bestScore", the same key GameOver
        // writes.
        if (PlayerPrefs.HasKey("bestScore"))
        {
            bestScore = PlayerPrefs.GetInt("bestScore");
        }
        else
        {
            bestScore = 0;
        }
	    nguiLabelScore.text = score.ToString();
        transformScore.gameObject.SetActive(false);
        
	    inIntersection = false;

	    turnedCorner = false;
	    wasInIntersection = false;
	    newDrag = false;

		// Cached once here. Update, StartGame and GameOver all drive the enemy through this
		// reference.
		protoEnemy = transformEnemy.GetComponent<ProtoEnemy>();
	}

    /// <summary>
    /// Shows the turn hint: both direction panels when runningOnFireTV is set, otherwise the swipe
    /// text. It sets hasSwipeTextBeenShown so that Update shows the hint at most once per run.
    /// </summary>
    private void TurnDirectionsOn()
    {
        if (directionsAreShowing)
            return;

        hasSwipeTextBeenShown = true;

        if (runningOnFireTV)
        {
            if (!fireTVRemoteDirections.gameObject.activeSelf)
                fireTVRemoteDirections.gameObject.SetActive(true);
            if (!fireTVControllerDirections.gameObject.activeSelf)
                fireTVControllerDirections.gameObject.SetActive(true);
        }
        else
        {
            if(!transformSwipeText.gameObject.activeSelf)
                transformSwipeText.gameObject.SetActive(true);   
        }

        directionsAreShowing = true;
    }

    /// <summary>
    /// Hides the turn hint. With keepFireTVDirectionsOn true, the two direction panels stay visible
    /// on the game-over screen, but directionsAreShowing is still cleared.
    /// </summary>
    private void TurnDirectionsOff(bool keepFireTVDirectionsOn)
    {
        if (!directionsAreShowing)
            return;

        if (runningOnFireTV)
        {
            if(!keepFireTVDirectionsOn)
            {
                if (fireTVRemoteDirections.gameObject.activeSelf)
                    fireTVRemoteDirections.gameObject.SetActive(false);
                if (fireTVControllerDirections.gameObject.activeSelf)
                    fireTVControllerDirections.gameObject.SetActive(false);
            }
        }
        else
        {
            if(transformSwipeText.gameObject.activeSelf)
                transformSwipeText.gameObject.SetActive(false);   
        }

        directionsAreShowing = false;
    }

    /// <summary>
    /// Stick movement past 0.5 in either direction toggles the selection once, on the frame it
    /// crosses. For example, 0.2 then 0.7 toggles, and 0.7 then 0.9 does not. Up and down arrows do
    /// the same, since there are only two buttons.
    /// </summary>
    private void UpdateControllerInputMenuMode()
    {
        float vAxis = Input.GetAxis("Vertical");

        if (vAxis > 0.5f && lastVertStickValue <= 0.5f)
        {
            UpdateMenuSelection();
        }
        else if (vAxis < -0.5f && lastVertStickValue >= -0.5f)
        {
            UpdateMenuSelection();
        }

        lastVertStickValue = vAxis;

        if(Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.DownArrow))
            UpdateMenuSelection();
    }

    /// <summary>
    /// Moves between the two game-over buttons. Leaving TryAgain is allowed only while the
    /// high-scores panel is active, so otherwise the highlight stays on TryAgain.
    /// </summary>
    private void UpdateMenuSelection()
    {
        switch (currentMenuButtonGameOver)
        {
            case MenuButtonGameOver.TryAgain:
                if(transformHighScoresGameOver.gameObject.activeSelf)
                {
                    currentMenuButtonGameOver = MenuButtonGameOver.Leaderboard;
                    tryAgainButtonHighlight.gameObject.SetActive(false);
                    leaderboardButtonHighlight.gameObject.SetActive(true);
                }
                break;
            case MenuButtonGameOver.Leaderboard:
                currentMenuButtonGameOver = MenuButtonGameOver.TryAgain;
                tryAgainButtonHighlight.gameObject.SetActive(true);
                leaderboardButtonHighlight.gameObject.SetActive(false);
                break;
            default:
                break;
        }
    }

    public void ShareScore()
    {
        audio.PlayOneShot(buttonSound);
    }

    public void ShareScoreOld()
    {
        Application.CaptureScreenshot(screenshotFilename);
        string fullPath = Path.Combine(Application.persistentDataPath, screenshotFilename);
        if (!File.Exists(fullPath))
        {
            Debug.LogError("there is no screenshot avaialable at path: " + fullPath);
        }
        else
        {
            Debug.Log("Screen shot ready!");
        }
    }

	/// <summary>
	/// Keeps the enemy ahead: within 0.6 units (squared 0.36) it runs 1 unit/s faster than the
	/// player, otherwise at the same speed.
	/// </summary>
	private void FixGettingTooCloseToEnemy()
	{
		Vector3 deltaPos = transform.position - transformEnemy.position;
        float deltaPosSqr = deltaPos.sqrMagnitude;

        if (deltaPosSqr < 0.36f)//0.2*0.2 = 0.04; 0.4*0.4=0.16; 0.6*0.6 = 0.36
        {
            protoEnemy.SetSpeed(speed+1f);
        }
        else
        {
            protoEnemy.SetSpeed(speed);
        }
	}

    /// <summary>
    /// Called when play begins, by joystick button 0 in Update and probably by the Go button. Enemy
    /// speed starts at 0 and is then driven by Update's two-second ramp.
    /// </summary>
    public void StartGame()
    {
        AdMobAndroid.hideBanner(true);

        audio.PlayOneShot(goButtonSound);
        MusicDDOL.Instance.StartGame();

        if (!suckyDevice)
            blueFlame.gameObject.SetActive(true);

        mode = Mode.GameInPlay;

        hasSwipeTextBeenShown = false;

        transformGetReadyText.gameObject.SetActive(false);
        transformGoButton.gameObject.SetActive(false);
        transformScore.gameObject.SetActive(true);

        speed = DEFAULT_SPEED;
        protoEnemy.SetSpeed(0f);
        protoEnemy.Move(true);

        // The start tile is removed one second after launch, once the drone has moved off it.
        Destroy(startFloorTile.gameObject, 1f);
    }

    public void ShowLeaderboard()
    {
        audio.PlayOneShot(buttonSound);
    }

    /// <summary>
    /// Turns the entrance portal into a travel direction. Entering through the -z side (0) means
    /// heading +z. If the ID is not 0 to 3, heading stays unchanged.
    /// </summary>
    private void SetHeadingBasedOnCurrentTile()
    {

        curCityTile = currentTile.GetComponent<CityTile>();


        switch (curCityTile.GetEntrancePortalID())
        {
            case 0:
                heading = new Vector3(0, 0, 1);
                break;
            case 1:
                heading = new Vector3(1, 0, 0);
                break;
            case 2:
                heading = new Vector3(0, 0, -1);
                break;
            case 3:
                heading = new Vector3(-1, 0, 0);
                break;
            default:
                break;
        }
    }


    /// <summary>
    /// Every turn request comes through here. A turn succeeds only inside the intersection window
    /// and toward an open portal. Any other request is treated as a crash into the side wall.
    /// </summary>
    private void RotateAndSetNewCurrentTile(int directionID) //right is 1, left is -1
    {
        //If you swipe too early, just make sure to hide directions
        TurnDirectionsOff(false);

        if (inIntersection)
        {
            // Maps a right or left turn to an exit side. For example, heading +z (entrance 0), a
            // right turn goes east to the +x side (3), and a left turn goes west to the -x side
            // (1).
            int desiredExitID = 0;
            switch (curCityTile.GetEntrancePortalID())
            {
                case 0:
                    if (directionID == 1)
                    {
                        desiredExitID = 3;
                    }
                    else
                    {
                        desiredExitID = 1;
                    }
                    break;
                case 1:
                    if (directionID == 1)
                    {
                        desiredExitID = 0;
                    }
                    else
                    {
                        desiredExitID = 2;
                    }
                    break;
                case 2:
                    if (directionID == 1)
                    {
                        desiredExitID = 1;
                    }
                    else
                    {
                        desiredExitID = 3;
                    }
                    break;
                case 3:
                    if (directionID == 1)
                    {
                        desiredExitID = 2;
                    }
                    else
                    {
                        desiredExitID = 0;
                    }
                    break;
                default:
                    break;
            }

            // Portal info 1 means the side is open. The drone moves to the tile beyond it and
            // scores a point.
            if (curCityTile.GetPortalInfo(desiredExitID) == 1)
            {
                SetNewCurrentTile(curCityTile.GetExitTile(desiredExitID));
                score++;
                speedIncreaseCounter++;
                // Every third successful turn adds 0.1333 units/s. From a start of 3, three turns
                // give 3.1333 and thirty turns give about 4.33.
                if (speedIncreaseCounter > 2)
                {
                    speedIncreaseCounter = 0;
                    speed = speed + 0.1333f;
                    Debug.Log("@@@@@Speed is now: " + speed);
                }
                audio.PlayOneShot(scoreSound);
                

                nguiLabelScore.text = score.ToString();

                turnedCorner = true;
            }
            else
            {
                HitWall(directionID);
            }

            // Clearing this means that leaving the window later will not also trigger Update's
            // straight-ahead tile advance.
            wasInIntersection = false;
        }
        else
        {
            // Turning between intersections also counts as hitting the wall.
            HitWall(directionID);
        }
    }

    /// <summary>
    /// Sets a sideways offset of 0.375 toward the side the player turned. MoveTowardCenterOfStreet
    /// then slides the drone there and crashes it on arrival. The sign flips for entrances 1 and 2
    /// so that "right" matches the world axis. For example, heading -z, a right turn gives -0.375
    /// in x, which is west.
    /// </summary>
    private void HitWall(int directionID)
    {
        int entrancePortID = curCityTile.GetEntrancePortalID();
        Debug.Log("entranceID=" + entrancePortID);
        if (entrancePortID == 1 || entrancePortID == 2)
        {
            directionID = -directionID;
        }
        Debug.Log("directionID=" + directionID);
        centerOffset = directionID*0.375f;
        Debug.Log("centerOffset=" + centerOffset);
    }


    //MUST always go through this method for turns only
    private void SetNewCurrentTile(Transform tile)
    {
        // curCityTile still belongs to the tile being left. Its exit through the entrance portal
        // is the tile the drone came from.
        int currentPort = curCityTile.GetEntrancePortalID();

        Transform oldExitTile = curCityTile.GetExitTile(currentPort);
        if (oldExitTile) //Recycle the oldExitTile
        {
            // Recycles every neighbour of the tile behind, except the one being left. Then it
            // recycles the tile behind itself, so the grid only keeps tiles around the drone.
            for (int i=0; i<4; i++)
            {
                Transform extraTile = oldExitTile.GetComponent<CityTile>().GetExitTile(i);
                if (extraTile && extraTile != currentTile)
                {
                    extraTile.GetComponent<CityTile>().TurnOffGraphicsChildTile();
                    
                    extraTile.Recycle();
                }
            }


            oldExitTile.GetComponent<CityTile>().TurnOffGraphicsChildTile();
            oldExitTile.Recycle();

            
            // Unlinks the recycled tile so it is not reached again through this tile.
            curCityTile.SetExitTile(currentPort, null);
        }

        oldTile = currentTile;
        currentTile = tile;

        // This also switches curCityTile to the new tile, so the enemy check below reads the new
        // tile.
        SetHeadingBasedOnCurrentTile();

        // Entering a tile the enemy never reached starts the 0.5 second fail countdown in Update.
        if (!curCityTile.HasEnemyBeenToTile())
        {
            lostEnemy = true;
        }
    }

    /// <summary>
    /// Returns the drone's position with only the sideways coordinate changed: x when moving along
    /// z (entrances 0 and 2), z when moving along x. It moves toward the tile center plus
    /// centerOffset at 1.5 units/s.
    /// </summary>
    private Vector3 MoveTowardCenterOfStreet()
    {
        float centeringSpeed = 1.5f;
        
        Vector3 tempVec = transform.position;
        int entrancePortID = curCityTile.GetEntrancePortalID();

        switch (entrancePortID)
        {
            case 0:
            case 2:
                float curX = transform.position.x;
                float newX = currentTile.position.x + centerOffset;
                // The exact match happens only after MoveTowards has reached the target on an
                // earlier frame. With a nonzero offset, that means the drone has touched the wall.
                // From the center, an offset of 0.375 takes 0.25 seconds to reach.
                if (curX == newX && centerOffset != 0f)
                {
                    PlayCrashSound();
                    GameOver();
                    return tempVec;
                }
                else
                {
                    float distance = centeringSpeed*Time.deltaTime;
                    curX = Mathf.MoveTowards(curX, newX, distance);
                }

                tempVec.x = curX;
                break;
           case 1:
           case 3:
                float curZ = transform.position.z;
                float newZ = currentTile.position.z + centerOffset;
                if (curZ == newZ && centerOffset != 0f)
                {
                    PlayCrashSound();
                    GameOver();
                    return tempVec;
                }
                else
                {
                    float distance = centeringSpeed*Time.deltaTime;
                    curZ = Mathf.MoveTowards(curZ, newZ, distance);
                }

                tempVec.z = curZ;
                break;
            default:
               break;
        }

        return tempVec;
    }


    /// <summary>
    /// Swipe input, ignored outside GameInPlay. Only the first update of a drag that has moved more
    /// than 10 pixels is turned into a turn.
    /// </summary>
    private void OnDrag(DragGesture gesture)
    {
        if (mode != Mode.GameInPlay)
            return;

		switch (gesture.Phase)
        {
            case ContinuousGesturePhase.Started:
                newDrag = true;
                oldTile = null;
                break;
            case ContinuousGesturePhase.Updated:
                Vector2 deltaPos = gesture.Position - gesture.StartPosition;
                // The threshold is compared in squared form: 10 pixels becomes 100.
                if (deltaPos.SqrMagnitude() > 10f*10f)
                {
                    if (newDrag)
                    {
                        newDrag = false;
                        // The angle is in degrees, with 0 meaning a swipe to the right. Within
                        // ±60° it is a right turn, beyond ±120° a left turn. A steep vertical
                        // swipe turns nothing, but it still uses up this drag. For example, a
                        // delta of (20, 10) gives about 26.6°, which is a right turn.
                        float dragAngle = (180f/Mathf.PI)*Mathf.Atan2(deltaPos.y,deltaPos.x);

                        if(dragAngle < 60 && dragAngle > -60)
                        {
                            RotateAndSetNewCurrentTile(1);
                        }
                        else if(dragAngle < -120 || dragAngle > 120)
                        {
                            RotateAndSetNewCurrentTile(-1);
                        }
                    }
                }

                break;
        }
    }

    /// <summary>
    /// Reports whether the drone is within the turning window of currentTile. The window runs from
    /// 0.8 units before the tile center to 0.5 units past it along the direction of travel,
    /// mirrored for entrances 2 and 3. For example, for entrance 0 and a tile at z=10, z must be
    /// between 9.2 and 10.5, exclusive.
    /// </summary>
    private bool CheckIfInIntersection()
    {
        float minZ = -0.8f;
        float maxZ = 0.5f;

        int entrancePortID = curCityTile.GetEntrancePortalID();

        switch (entrancePortID)
        {
            case 0:
                float dz = transform.position.z - currentTile.position.z;
                if (dz > minZ && dz < maxZ)
                    return true;
                break;
            case 2:
                float dzz = transform.position.z - currentTile.position.z;
                if (dzz < -minZ && dzz > -maxZ)
                    return true;

                break;
            case 1:
                float dx = transform.position.x - currentTile.position.x;
                if (dx > minZ && dx < maxZ)
                    return true;
                break;
            case 3:
                float dxx = transform.position.x - currentTile.position.x;
                if (dxx < -minZ && dxx > -maxZ)
                    return true;
                break;
            default:
                break;
        }

        return false;
    }

    private bool CheckIfInIntersectionV2()
    {
        float minZ = -0.5f;
        float maxZ = 0.5f;

        int entrancePortID = curCityTile.GetEntrancePortalID();

        switch (entrancePortID)
        {
            case 0:
                float dz = transform.position.z - currentTile.position.z;
                if (dz > minZ && dz < maxZ)
                    return true;
                break;
            case 2:
                float dzz = transform.position.z - currentTile.position.z;
                if (dzz < -minZ && dzz > -maxZ)
                    return true;

                break;
            case 1:
                float dx = transform.position.x - currentTile.position.x;
                if (dx > minZ && dx < maxZ)
                    return true;
                break;
            case 3:
                float dxx = transform.position.x - currentTile.position.x;
                if (dxx < -minZ && dxx > -maxZ)
                    return true;
                break;
            default:
                break;
        }

        return false;
    }

    /// <summary>
    /// Reloading the "Prototype" scene restarts the whole run with fresh state.
    /// </summary>
    public void OnTryAgainButton()
    {
        audio.PlayOneShot(buttonSound);
        Application.LoadLevel("Prototype");
    }

    /// <summary>
    /// Ends a run. It stops the music, flame, enemy and forward motion, switches mode so Update
    /// only handles the menu, saves the best score and shows the game-over UI and banner.
    /// </summary>
    private void GameOver()
    {
        MusicDDOL.Instance.GameOver();

        blueFlame.gameObject.SetActive(false);
        transformScore.gameObject.SetActive(false);
        // The direction panels stay visible on the game-over screen when runningOnFireTV is set.
        TurnDirectionsOff(true);
        currentMenuButtonGameOver = MenuButtonGameOver.TryAgain;
        
        string[] controllerNames = Input.GetJoystickNames();
        if (controllerNames.Length > 0)
        {
            tryAgainButtonHighlight.gameObject.SetActive(true);
            leaderboardButtonHighlight.gameObject.SetActive(false);
        }

        // With speed at 0, a later FixGettingTooCloseToEnemy could only set the enemy to 0 or 1.
        // Update no longer reaches it, though, because mode changes below.
        speed = 0f;
        protoEnemy.Move(false);
        mode = Mode.GameOver;

        // The best score is written only when strictly beaten, so a tie leaves the saved value
        // unchanged.
        if (score > bestScore)
        {
            bestScore = score;
            PlayerPrefs.SetInt("bestScore", score);
        }

        nguiBestScore.text = "Best Score: " + bestScore.ToString();
        nguiGameOverScore.text = "Score: " + score.ToString();

        transformGameOverText.gameObject.SetActive(true);
        transformTryAgainButton.gameObject.SetActive(true);

        transformDroneRunner.gameObject.SetActive(true);

        transformCurrentScoreText.gameObject.SetActive(true);
        transformBestScoreText.gameObject.SetActive(true);

        AdMobAndroid.hideBanner(false);
    }

    /// <summary>
    /// Besides the sound, it spawns the explosion just above the ground and hides the drone model
    /// and its shadow.
    /// </summary>
    private void PlayCrashSound()
    {
        Vector3 tmpPos = transform.position;
        tmpPos.y = 0.05f;
        Instantiate(explosionPrefab, tmpPos, Quaternion.identity);
        audio.PlayOneShot(explodeSound);
        playerDroneModel.renderer.enabled = false;
        playerSimpleShadow.gameObject.SetActive(false);
    }

    private void TurnLogicAI()
    {
        for (int i = 0; i < 4; i++)
        {
            Debug.Log("Portal " + i + " info: " + curCityTile.GetPortalInfo(i));
        }

        //Right now we are setting the new tile if we find a way that enemy has been


        for (int i = 0; i < 4; i++)
        {
            if (curCityTile.GetPortalInfo(i) == 1)
            {
                Debug.Log("Possible Exit *****"); 
                Debug.Log("PortalID " + i);
                Transform portalTile = curCityTile.GetExitTile(i);
                if (portalTile.GetComponent<CityTile>().HasEnemyBeenToTile())
                {
                    switch (curCityTile.GetEntrancePortalID())
                    {
                        case 0:
                            switch (i)
                            {
                                case 0:
                                    break;
                                case 1:
                                    RotateAndSetNewCurrentTile(-1);
                                    break;
                                case 2:
                                    break;
                                case 3:
                                    RotateAndSetNewCurrentTile(1);
                                    break;
                            }
                            break;
                        case 1:
                            switch (i)
                            {
                                case 0:
                                    RotateAndSetNewCurrentTile(1);
                                    break;
                                case 1:
                                    break;
                                case 2:
                                    RotateAndSetNewCurrentTile(-1);
                                    break;
                                case 3:
                                    break;
                            }
                            break;
                        case 2:
                            switch (i)
                            {
                                case 0:
                                    break;
                                case 1:
                                    RotateAndSetNewCurrentTile(1);
                                    break;
                                case 2:
                                    break;
                                case 3:
                                    RotateAndSetNewCurrentTile(-1);
                                    break;
                            }
                            break;
                        case 3:
                            switch (i)
                            {
                                case 0:
                                    RotateAndSetNewCurrentTile(-1);
                                    break;
                                case 1:
                                    break;
                                case 2:
                                    RotateAndSetNewCurrentTile(1);
                                    break;
                                case 3:
                                    break;
                            }
                            break;
                    }
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Stick turns during play, edge-triggered as in menu mode, so holding the stick turns only
    /// once.
    /// </summary>
    private void UpdateControllerInputGameMode()
    {
        float hAxis = Input.GetAxis("Horizontal");
        if (hAxis > 0.5f && lastHorizStickValue <= 0.5f)
        {
            RotateAndSetNewCurrentTile(1);
        }
        else if (hAxis < -0.5f && lastHorizStickValue >= -0.5f)
        {
            RotateAndSetNewCurrentTile(-1);
        }

        lastHorizStickValue = hAxis;
    }

    // Update is called once per frame
    void Update ()
    {
        // Escape during the ready screen returns to "TitleScreen". During play it reloads
        // "Prototype". On the game-over screen it does nothing.
        if(Input.GetKey(KeyCode.Escape))
        {
            switch (mode)
            {
                    case Mode.GetReadyScreen:
                        AdMobAndroid.hideBanner(true);
                        Application.LoadLevel("TitleScreen");
                        break;
                    case Mode.GameInPlay:
                        Application.LoadLevel("Prototype");
                        break;
                    default:
                        break;
            }
        }

        // Until the game starts, no movement or collision logic runs.
        if (mode == Mode.GetReadyScreen)
        {
            if (Input.GetKeyDown(KeyCode.JoystickButton0))
            {
				StartGame();
            }

            return;
        }
        else if (mode == Mode.GameOver)
        {
            // Joystick button 0 activates whichever game-over button is highlighted.
            if (Input.GetKeyDown(KeyCode.JoystickButton0))
            {
                switch (currentMenuButtonGameOver)
                {
                    case MenuButtonGameOver.TryAgain:
                        OnTryAgainButton();
                        break;
                    case MenuButtonGameOver.Leaderboard:
                        ShowLeaderboard();
                        break;
                    default:
                        break;
                }
            }

            UpdateControllerInputMenuMode();
            return;
        }

        UpdateControllerInputGameMode();

        //Poll for input if not on turn already and if not at maximum turns

        if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            RotateAndSetNewCurrentTile(1);
        }
        else if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            RotateAndSetNewCurrentTile(-1);
        }
        
        // These timers are only reached in GameInPlay, since both other modes return above.
        startTimer += Time.deltaTime;

        timePlayed += Time.deltaTime;

        // The game ends half a second after the drone enters a tile the enemy has not visited.
        if (lostEnemy)
        {
            failTimer += Time.deltaTime;
            if (failTimer > 0.5f)
            {
                audio.PlayOneShot(lostEnemyFailSound);
                transformEnemyLostText.gameObject.SetActive(true);
                lostEnemy = false;
                GameOver();
            }
        }


        // Dead-end check: if the side straight ahead is closed, the drone crashes when its front
        // edge reaches the tile's far edge.
        int curEntrancePortID = curCityTile.GetEntrancePortalID();

        switch (curEntrancePortID)
        {
            case 0:
                //if we are too far north, you failed
                if (curCityTile.GetPortalInfo(2) == 0)
                {
                    // For example, with the tile at z=10 and a drone z-scale of 0.4, the crash
                    // happens at z >= 10.3.
                    if (transform.position.z + (0.5f) * transform.localScale.z >= currentTile.position.z + 0.5f)
                    {
                        PlayCrashSound();
                        GameOver();
                    }
                }
                break;
            case 1:
                if (curCityTile.GetPortalInfo(3) == 0)
                {
                    if (transform.position.x + (0.5f) * transform.localScale.x >= currentTile.position.x + 0.5f)
                    {
                        PlayCrashSound();
                        GameOver();
                    }
                }
                break;
            case 2:
                if (curCityTile.GetPortalInfo(0) == 0)
                {
                    if (transform.position.z - (0.5f) * transform.localScale.z <= currentTile.position.z - 0.5f)
                    {
                        PlayCrashSound();
                        GameOver();
                    }
                }
                break;
            case 3:
                if (curCityTile.GetPortalInfo(1) == 0)
                {
                    if (transform.position.x - (0.5f)*transform.localScale.x <= currentTile.position.x - 0.5f)
                    {
                        PlayCrashSound();
                        GameOver();
                    }
                }
                break;
            default:
                break;
        }


        //This tests if all exit tiles exist, if not, it creates them.
        if (!curCityTile.AllExitTilesExist())
        {
            tileControl.CheckCreateExits(currentTile);
        }
        
        
		if(startTimer < 2f) //Avoid NAN
		{
		    // At startTimer 1 the ramp gives 1.5 units/s, and at 2 it reaches the full 3.
		    startSpeed = Mathf.Lerp(0f, DEFAULT_SPEED, startTimer*0.5f);
		    transform.position = transform.position + Time.deltaTime*startSpeed*heading;            
		}
        else
		{
            transform.position = transform.position + Time.deltaTime*speed*heading;
		}

        // Sideways centering runs after forward motion. A pending centerOffset can end the game on
        // this call.
        transform.position = MoveTowardCenterOfStreet();

        inIntersection = CheckIfInIntersection();
        if (inIntersection)
        {
            // The hint is shown at most once per run, at the first intersection where the enemy's
            // heading deviates more than about 15° from +z (cos 15° ≈ 0.966).
            if(!hasSwipeTextBeenShown && Vector3.Dot(protoEnemy.GetHeading(), Vector3.forward) < 0.966) //0.259 / 0.966
            {
                //If we've turned a corner along the north-south or east-west directions
                TurnDirectionsOn();
            }

            wasInIntersection = true;

        }
        else
        {
            //This is so we know when we've exited the intersection. We need to look one back (e.g. going straight north to south)

            if (wasInIntersection)
            {
                // Picks the side opposite the entrance, which is straight ahead along heading.
                int backPortID = 0;
                switch (curCityTile.GetEntrancePortalID())
                {
                    case 0:
                        backPortID = 2;
                        break;
                    case 1:
                        backPortID = 3;
                        break;
                    case 2:
                        backPortID = 0;
                        break;
                    case 3:
                        backPortID = 1;
                        break;

                    default:
                        break;
                }

                // On leaving an intersection without turning, the drone moves on to the tile
                // straight ahead if that side is open.
                if (!turnedCorner && curCityTile.GetPortalInfo(backPortID) == 1)
                {
                    SetNewCurrentTile(curCityTile.GetExitTile(backPortID));
                }
            }

            wasInIntersection = false;
            turnedCorner = false;
        }

        

        float delta = 10.0f;


        float step = delta*Time.deltaTime;

        // Turns the model toward heading at 10 radians per second. With maxMagnitudeDelta at 0,
        // the vector's length does not change. At 60 fps a 90° turn takes about 9 to 10 frames.
        Vector3 newDirection = Vector3.RotateTowards(transform.forward, heading, step, 0.0f);

        transform.rotation = Quaternion.LookRotation(newDirection);


		// During the ramp the enemy copies the player's speed. After that, the distance rule keeps
		// it ahead.
		if(startTimer < 2f)
		{
		    protoEnemy.SetSpeed(startSpeed);    
		}
		else
		{
		    FixGettingTooCloseToEnemy();            
		}
    }

	/// <summary>
	/// Sets the starting tile and its heading without recycling anything. curCityTile only becomes
	/// valid through this call.
	/// </summary>
	public void SetCurrentTile(Transform tile)
	{
        currentTile = tile;

		SetHeadingBasedOnCurrentTile();
		Debug.Log("Just set initial Current Tile");
	}
}
