using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The jobs of the game, played through the host as a user types them; the city is random, so each turn
// is decided from the enemy's heading and the tile's roads, in loops bounded by a frame count.
public class GameTests {
	readonly string data = Path.Combine(Path.GetTempPath(), "DroneRunnerTests", Guid.NewGuid().ToString());
	StringWriter output;
	string printed;

	ProtoPlayer Player { get { return Engine.Find<ProtoPlayer>(); } }
	ProtoEnemy Enemy { get { return Engine.Find<ProtoEnemy>(); } }

	static T Get<T>(object behaviour, string field) {
		return (T)behaviour.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(behaviour);
	}

	void Start(params string[] options) {
		Console.SetOut(output = new StringWriter());
		Host.Start(options.Concat(new[] { "--data", data }).ToArray());
		printed = output.ToString();
	}

	// What was printed since the mark.
	string Since(int mark) {
		return output.GetStringBuilder().ToString(mark, output.GetStringBuilder().Length - mark);
	}

	// What the commands printed.
	string Run(params string[] commands) {
		int mark = output.GetStringBuilder().Length;
		foreach (string command in commands)
			Host.Run(command);
		return printed = Since(mark);
	}

	bool Shown(string name) {
		return printed.Split('\n').Last(l => l.StartsWith("shown:")).Split(' ').Contains(name);
	}

	string Label(string name) {
		return printed.Split('\n').Last(l => l.StartsWith(name + ": ")).Substring(name.Length + 2);
	}

	int Score() { return int.Parse(Label("nguiLabelScore")); }
	Mode GameMode() { return Get<Mode>(Player, "mode"); }

	string RunUntil(Func<bool> done, int frames) {
		int mark = output.GetStringBuilder().Length;
		for (int f = 0; f < frames && !done(); f++)
			Run("wait 1");
		Assert.True(done());
		return Since(mark);
	}

	// The race under way; firstTile, if given, sets the roads of the tile the race starts on.
	void Race(int[] firstTile = null, params string[] options) {
		Start(options);
		Run("click OnPlayButton");
		if (firstTile != null)
			Get<CityTile>(Player, "curCityTile").SetEntrancePortal2ForLightmappedTiles(firstTile, null, 0, firstTile.Count(p => p == 1));
		Run("click StartGame");
	}

	bool EnemyTurnedAhead() {
		return Get<bool>(Player, "inIntersection") && Vector3.Dot(Get<Vector3>(Player, "heading"), Enemy.GetHeading()) < 0.5f;
	}

	// Turns the enemy's way (or the other) by arrow key (0), stick (1) or swipe (2).
	void Turn(int input, bool enemysWay = true) {
		Vector3 h = Get<Vector3>(Player, "heading"), e = Enemy.GetHeading();
		string sign = (h.z * e.x - h.x * e.z > 0f) == enemysWay ? "" : "-";
		if (input == 0)
			Run(sign == "" ? "RightArrow" : "LeftArrow");
		else if (input == 1)
			Run("axis Horizontal " + sign + "1", "axis Horizontal 0");
		else
			Run("drag " + sign + "50 0");
	}

	// Follows the enemy as a good player until the score is reached, turning by arrow, stick and swipe in turn.
	string Chase(int score) {
		int mark = output.GetStringBuilder().Length;
		for (int f = 0; f < 6000 && Score() < score && GameMode() == Mode.GameInPlay; f++) {
			if (EnemyTurnedAhead())
				Turn(Score() % 3);
			else
				Run("wait 1");
		}
		Assert.Equal(score, Score());
		return Since(mark);
	}

	// A turn where there is no road: the drone drifts into the side.
	string Crash() {
		Run("RightArrow");
		return RunUntil(() => GameMode() == Mode.GameOver, 80);
	}

	[Fact]
	public void TitleShowsTheDevicesBackgroundAndTheSavedBestScore() {
		Start();
		Assert.True(Shown("tabletBackground"));
		Assert.False(Shown("fireTVBackground") || Shown("transformBestScoreText"));
		PlayerPrefs.SetInt("bestScore", 7);
		Start("--device", "Amazon AFTB");
		Assert.True(Shown("fireTVBackground") && Shown("transformBestScoreText"));
		Assert.False(Shown("tabletBackground"));
		Assert.Equal("Best Score: 7", Label("nguiBestScore"));
	}

	[Fact]
	public void PlayLoadsTheRaceOnItsGetReadyScreen() {
		Start();
		TitleScreen title = Engine.Find<TitleScreen>();
		Assert.Contains("[sound] buttonSound", Run("click OnPlayButton"));
		Assert.True(title.transformLoadingText.gameObject.activeSelf);
		Assert.Equal("Prototype", Application.loadedLevelName);
		Assert.True(Shown("transformGetReadyText") && Shown("transformGoButton"));
		Start("--controller");
		Run("JoystickButton0");
		Assert.True(Shown("transformGetReadyText"));
	}

	[Fact]
	public void EscapeOnTheTitleQuits() {
		Start();
		Run("Escape");
		Assert.True(Engine.quit);
	}

	[Fact]
	public void TitleMenuMovesOnlyWhileTheLeaderboardButtonShows() {
		Start("--controller");
		Run("UpArrow");
		Assert.True(Shown("playButtonHighlight"));
		Assert.False(Shown("leaderboardButtonHighlight"));
		Engine.Find<TitleScreen>().transformHighScoresButton.gameObject.SetActive(true); // as serviceReadyHandler does
		Run("DownArrow");
		Assert.True(Shown("leaderboardButtonHighlight"));
		Assert.False(Shown("playButtonHighlight"));
		Assert.Contains("[sound] buttonSound", Run("JoystickButton0"));
		Assert.Equal("TitleScreen", Application.loadedLevelName);
		Run("axis Vertical 1");
		Assert.True(Shown("playButtonHighlight"));
		Assert.Contains("[sound] buttonSound", Run("click OnRateButton"));
	}

	[Fact]
	public void GoStartsTheRace() {
		Start("--controller");
		Run("JoystickButton0");
		Assert.True(Shown("goButtonHighlight"));
		string said = Run("JoystickButton0");
		foreach (string line in new[] { "[sound] goButtonSound", "[music] gameMusic", "[ad] banner hidden" })
			Assert.Contains(line, said);
		Assert.True(Shown("transformScore") && Shown("blueFlame") && Shown("startFloorTile"));
		Assert.False(Shown("transformGoButton") || Shown("transformGetReadyText"));
		Assert.Equal(0, Score());
		Run("wait 60");
		Assert.False(Shown("startFloorTile"));
		Assert.True(Enemy.transform.position.z > -1f);
	}

	[Fact]
	public void TilesAppearAheadAndGoBackToThePoolBehind() {
		Race();
		Chase(3);
		CityTile current = Get<CityTile>(Player, "curCityTile");
		Assert.True(current.AllExitTilesExist());
		Func<Transform, Transform[]> exits = t => Enumerable.Range(0, 4).Select(t.GetComponent<CityTile>().GetExitTile).Where(e => e).ToArray();
		Transform[] near = exits(current.transform).SelectMany(exits).Concat(exits(current.transform)).ToArray();
		// every tile out of the pool is within two roads of the current one: those further behind went back
		Assert.All(Engine.objects.Where(o => o.activeSelf && o.GetComponent<CityTile>()), o => Assert.Contains(o.transform, near));
	}

	[Fact]
	public void TheEnemyTakesARandomRoadAtEachIntersection() {
		Race();
		Transform first = Get<Transform>(Player, "currentTile");
		CityTile city = first.GetComponent<CityTile>();
		RunUntil(() => Vector3.Dot(Enemy.transform.position - first.position, Enemy.GetHeading()) > 0f, 120);
		Transform[] visited = Enumerable.Range(0, 4).Select(city.GetExitTile).Where(t => t && t.GetComponent<CityTile>().HasEnemyBeenToTile()).ToArray();
		Assert.Single(visited);
		Assert.Equal(first.position + 5f * Enemy.GetHeading(), visited[0].position);

		city.SetEntrancePortal2ForLightmappedTiles(new[] { -1, 1, 1, 1 }, null, 0, 3);
		TileControl tileControl = Engine.Find<TileControl>();
		Assert.Equal(3, Enumerable.Range(0, 60).Select(_ => tileControl.GetRandomExitTile(first)).Distinct().Count());
	}

	[Fact]
	public void TurningTheEnemysWayScoresByKeyStickAndSwipeAndEveryThirdTurnSpeedsUp() {
		Race();
		Assert.Contains("[sound] scoreSound", Chase(2));
		Assert.Equal(3f, Get<float>(Player, "speed"));
		Chase(3);
		Assert.Equal(3.1333f, Get<float>(Player, "speed"), 4);
	}

	[Fact]
	public void SwipeHintShowsInAnIntersectionOnceTheEnemyTurnedOffNorth() {
		Race();
		RunUntil(() => Shown("transformSwipeText"), 3000);
		Assert.True(EnemyTurnedAhead());
		Assert.NotEqual(Vector3.forward, Enemy.GetHeading());
		Turn(0);
		Assert.False(Shown("transformSwipeText"));
	}

	[Fact]
	public void ATurnWithNoRoadDriftsIntoTheSideAndADeadEndExplodes() {
		Race();
		string said = Crash();
		Assert.Equal(0.375f, Player.transform.position.x);
		Assert.Contains("[sound] explodeSound", said);
		Assert.True(Shown("explosionPrefab(Clone)") && Shown("transformGameOverText"));
		Assert.False(Player.playerDroneModel.renderer.enabled);

		Race(new[] { -1, 1, 0, 0 }); // the road turns left only
		Assert.Contains("[sound] explodeSound", RunUntil(() => GameMode() == Mode.GameOver, 200));
		Assert.True(Player.transform.position.z >= 0f);
	}

	[Fact]
	public void TakingARoadTheEnemyDidNotTakeLosesIt() {
		Race(new[] { -1, 1, 0, 1 }); // left or right
		RunUntil(EnemyTurnedAhead, 200);
		Turn(0, false);
		Assert.Contains("[sound] lostEnemyFailSound", RunUntil(() => GameMode() == Mode.GameOver, 40));
		Assert.True(Shown("transformEnemyLostText") && Shown("transformGameOverText"));
	}

	[Fact]
	public void GameOverKeepsTheBestScoreOnlyWhenBeatenAndTryAgainRestarts() {
		Race();
		Chase(1);
		Crash();
		Assert.Equal("Score: 1", Label("nguiGameOverScore"));
		Assert.Equal("Best Score: 1", Label("nguiBestScore"));
		Assert.True(Shown("transformTryAgainButton") && Shown("transformCurrentScoreText") && Shown("transformBestScoreText"));
		Assert.Contains("[sound] buttonSound", Run("click ShareScore"));
		Assert.Contains("[sound] buttonSound", Run("click ShowLeaderboard"));
		Assert.Contains("Screen shot ready!", Run("click ShareScoreOld"));
		Assert.True(File.Exists(Path.Combine(data, "someScreenshot.png")));

		Run("JoystickButton0");
		Assert.True(Shown("transformGoButton"));
		Run("click StartGame");
		Crash();
		Assert.Equal("Score: 0", Label("nguiGameOverScore"));
		Assert.Equal("Best Score: 1", Label("nguiBestScore"));
		Run("click OnTryAgainButton");
		Assert.True(Shown("transformGoButton"));

		Start();
		Assert.Equal("Best Score: 1", Label("nguiBestScore"));
	}

	[Fact]
	public void EscapeInTheRaceLeavesTheGetReadyScreenAndRestartsARaceUnderWay() {
		Start();
		Run("click OnPlayButton");
		Assert.Contains("[ad] banner hidden", Run("Escape"));
		Assert.Equal("TitleScreen", Application.loadedLevelName);

		Race();
		ProtoPlayer racing = Player;
		Run("wait 5", "Escape");
		Assert.True(racing == null && Shown("transformGoButton"));
		Run("click StartGame");
		Crash();
		Run("Escape");
		Assert.True(Shown("transformGameOverText"));
	}

	[Fact]
	public void FireTVHasItsCameraAndShowsTheDirectionsInsteadOfTheSwipeText() {
		Race(null, "--device", "Amazon AFTB");
		Assert.Equal(53f, Camera.main.fieldOfView);
		Assert.Equal(Quaternion.Euler(36f, 0f, 0f) * Vector3.forward, Camera.main.transform.forward);
		RunUntil(() => Shown("fireTVRemoteDirections"), 3000);
		Assert.True(Shown("fireTVControllerDirections"));
		Assert.False(Shown("transformSwipeText"));
	}

	[Fact]
	public void OneMusicObjectPlaysTitleThenGameThenTitleMusic() {
		Start();
		Assert.Contains("[music] titleMusic", printed);
		Assert.DoesNotContain("[music]", Run("click OnPlayButton"));
		Assert.Contains("[music] gameMusic", Run("click StartGame"));
		Assert.Contains("[music] titleMusic", Crash());
		Assert.Single(Engine.objects, o => o.GetComponent<MusicDDOL>() != null);
	}

	[Fact]
	public void ACityTileTakesRandomExitsShowsItsShapeAndForgetsItsOldStateWhenReused() {
		Start();
		Run("click OnPlayButton");
		Transform prefab = Engine.Find<TileControl>().tilePrefab;
		Transform entrance = prefab.Spawn(new Vector3(0f, 0f, 50f));
		for (int n = 0; n < 40; n++) {
			Transform tile = prefab.Spawn(new Vector3(0f, 0f, 55f));
			CityTile city = tile.GetComponent<CityTile>();
			city.SetEntrancePortal(n % 4, entrance);
			int[] portals = Enumerable.Range(0, 4).Select(city.GetPortalInfo).ToArray();
			int[] exits = Enumerable.Range(0, 4).Where(i => portals[i] == 1).ToArray();
			Assert.Equal(-1, portals[n % 4]);
			Assert.Equal(n % 4, city.GetEntrancePortalID());
			Assert.NotEmpty(exits);
			Assert.Equal(exits, Enumerable.Range(0, city.GetNumExits()).Select(city.GetExitID));
			Assert.Same(entrance, city.GetExitTile(n % 4));
			Assert.False(city.AllExitTilesExist() || city.HasEnemyBeenToTile());
			Transform shape = tile.Find("StraightTile" + string.Concat(portals.Select(p => p == 0 ? 0 : 1)));
			Assert.True(shape.gameObject.activeSelf);

			foreach (int i in exits)
				city.SetExitTile(i, entrance);
			city.EnemyHasBeenToTile();
			Assert.True(city.AllExitTilesExist());
			city.TurnOffGraphicsChildTile();
			Assert.False(shape.gameObject.activeSelf);
			tile.Recycle();
		}
	}
}
