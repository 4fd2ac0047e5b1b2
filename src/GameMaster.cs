/*
 * Runs one round of the game: a story intro, a countdown to morning, spawning, scoring and the
 * restart screen. Start caches the UI and spawn points and points the camera at startGamePoint,
 * which Update slides down until the round begins. GameStart creates the player and launches the
 * looping coroutines for spawning and for the timer. Other scripts reach the shared instance to
 * report baked donuts and enemies, kills and time bonuses. When the countdown goes below zero,
 * OnStopGameTimer saves the stats and ShowRestart ends the round and freezes time.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class GameMaster : MonoBehaviour {
	public Transform playerPrefab;
	public Transform spawnPoint;
	public Transform startGamePoint;
	public float startGamePointBeginY = 16f;
	public float startGamePointEndY = 5f;
	public int gameCountdown = 240;
	public int playerSpawnDelay = 5;
	public int maxEnemiesOnMap = 5;
	public int maxIngredientsOnMap = 5;
	public AudioClip countdownSound;
	public AudioClip storyMusic;
	public Transform [] Ingredients;
	public Transform [] Enemies;
	public Transform [] Allies;

	public Transform [] Clocks;

	private AudioSource cameraAudio;
	
	private AudioSource showTimeAudio;

	private GameObject[] EnemiesSpawnPoints;
	private GameObject[] IngredientSpawnPoints;
	private GameObject[] AlliesSpawnPoints;
	private GameObject[] ClocksSpawnPoints;

	/// <summary>
	/// gameStart switches Update from intro handling to pause handling, and gameEnd stops pending
	/// respawns once the round is over.
	/// </summary>
	private bool gameStart = false;
	private bool gameEnd = false;

	private GameObject guiPlay;
	private GameObject guiStory;
	private GameObject guiRestart;

	private GameObject gameStartObject;

	private GameObject showTime;
	private Text showTimer;

	private Text hudDonuts;
	private Text hudPaczkis;

	private Text scorePaczkis;
	private Text scoreDonuts;

	/// <summary>
	/// The on-map counts are spawned minus killed; these counters feed the caps in SpawnEnemy and
	/// SpawnIngredient.
	/// </summary>
	[HideInInspector]
	private int spawnedIngredients = 0;
	public int killedIngredients = 0;
	
	public int spawnedEnemies = 0;
	private int killedEnemies = 0;

	private int spawnedDonuts = 0;
	private int killedDonuts = 0;

	private int countdown;

	public int bakedDonuts = 0;
	public int bakedEnemies = 0;

	private Menu mainMenu;
	private GameObject bakeryInfo;

	public static GameMaster instance = null;
	
	/// <summary>
	/// Keeps the first GameMaster as the shared instance and destroys the GameObject of any later
	/// duplicate.
	/// </summary>
	void Awake () {
		Application.targetFrameRate = 60;
		if (instance == null) {
			instance = this;
		} else if (instance != this) {
			Destroy(gameObject);
		}
	}
	
	void Start () {
		guiPlay = GameObject.Find("GuiCanvas/Play");
		guiStory = GameObject.Find("GuiCanvas/Story");
		guiRestart = GameObject.Find("GuiCanvas/Restart");

		guiPlay.SetActive(false);
		guiStory.SetActive(true);
		guiRestart.SetActive(false);

		EnemiesSpawnPoints = GameObject.FindGameObjectsWithTag("EnemySpawnPoint");
		IngredientSpawnPoints = GameObject.FindGameObjectsWithTag("IngredientSpawnPoint");
		AlliesSpawnPoints = GameObject.FindGameObjectsWithTag("AlliesSpawnPoint");
		ClocksSpawnPoints = GameObject.FindGameObjectsWithTag("ClocksSpawnPoint");

		// With the defaults the point starts at y 16 and Update moves it down 0.16 units per
		// second toward 5, so the intro camera pan lasts about 11 / 0.16 ≈ 69 seconds.
		startGamePoint.position = new Vector2(startGamePoint.position.x, startGamePointBeginY);

		cameraAudio = Camera.main.transform.FindChild("AudioSource").GetComponent<AudioSource>();
		cameraAudio.clip = storyMusic;
		cameraAudio.Play();

		Camera.main.GetComponent<Camera2DFollow>().target = startGamePoint;

		mainMenu = GetComponent<Menu>();
	}

	/// <summary>
	/// Once the game has started, Cancel toggles the pause menu; before that, it skips the intro.
	/// </summary>
	void Update () {
		if (startGamePoint.position.y > startGamePointEndY) {
			startGamePoint.position = new Vector2(startGamePoint.position.x, startGamePoint.position.y - (0.16f * Time.deltaTime));
		}

		// This check runs before the intro checks. A Cancel press that starts the game therefore
		// cannot also open the menu in the same frame, because gameStart is only true afterwards.
		if (gameStart == true && Input.GetButtonDown("Cancel")) {
			ResumeGame();
		}
		if (gameStart == false ) {
			if ( startGamePoint.position.y < startGamePointEndY) {
				Debug.Log("End Game Story");
				GameStart();
			}
		}

		if (gameStart == false && Input.GetButtonDown("Cancel") ) {
			GameStart();
		}
	}

	public void OpenUrl() {
		Application.ExternalEval("window.open('http://www.game-page.example','_blank')");
	}

	/// <summary>
	/// Freezes time when Toggle returns true and restores normal speed otherwise.
	/// </summary>
	public void ResumeGame() {
		if ( mainMenu.Toggle() ) {
			Time.timeScale = 0f;
		}
		else {
			Time.timeScale = 1f;
		}
	}

	public void ExitGame() {
		Debug.Log("quit game");
		Application.Quit(); 
	}

	/// <summary>
	/// Time scale is reset first because ShowRestart and the pause menu leave it at 0, and that
	/// value would carry over into the reloaded scene.
	/// </summary>
	public void Restart() {
		Time.timeScale = 1f;
		Application.LoadLevel(0);
	}

	public void UnPause() {
		Time.timeScale = 1f;
		guiPlay.SetActive(true);
		guiStory.SetActive(false);
		guiRestart.SetActive(false);
	}

	public void ResetPlayerPrefs() {
		PlayerPrefs.DeleteAll();
		Restart();
	}

	/// <summary>
	/// Reuses any object already tagged Player and only instantiates the prefab when there is none.
	/// </summary>
	private Transform CreatePlayer() {
		Transform _player = null;

		GameObject _playerObject = GameObject.FindGameObjectWithTag("Player");
		if ( _playerObject ) {
			_player = _playerObject.transform;
		}

		if ( _player == null ) {
			_player = Instantiate(playerPrefab, spawnPoint.position, spawnPoint.rotation) as Transform;
		}

		return _player;
	}

	/// <summary>
	/// Called once, because gameStart becomes true at the end. It switches the camera to the
	/// player, caches the HUD objects, and starts the spawn loop, the intro message and the timer
	/// from gameCountdown.
	/// </summary>
	private void GameStart() {
		Camera.main.GetComponent<Camera2DFollow>().target = CreatePlayer();
		StartCoroutine(MusicPlayer.instance.playRandom());

		guiStory.SetActive(false);
		guiPlay.SetActive(true);
		guiRestart.SetActive(false);

		// BakeryInfo is found while it is still active and then hidden, because GameObject.Find
		// does not return inactive objects; ShowBakeryInfo relies on this cached reference.
		bakeryInfo = GameObject.Find("Hud/BakeryInfo");
		bakeryInfo.SetActive(false);

		showTime = GameObject.Find("Hud/ShowTime");
		showTimer = showTime.GetComponent<Text> ();
		hudDonuts = GameObject.Find("Hud/Donuts").GetComponent<Text>();
		hudPaczkis = GameObject.Find("Hud/Paczkis").GetComponent<Text>();
		showTimeAudio = showTime.GetComponent<AudioSource>();

		StartCoroutine(SpawnEnemyAndIngredient());
		StartCoroutine(ShowMessage("Search Ingredients and take to nearest bakery to gain advantage over Ponchkis side"));
		countdown = gameCountdown;
		StartCoroutine(GameTimer());

		gameStart = true;
	}

	/// <summary>
	/// Ends the round: it kills any living player, shows the final counts and picks a verdict
	/// panel. It then pops the GameStatus text in and freezes time.
	/// </summary>
	private IEnumerator ShowRestart(string mess, bool newScore) {
		GameObject player = GameObject.FindGameObjectWithTag("Player");
		if ( player ) {
			player.GetComponent<Player>().DamagePlayer(999999);
		}
		guiPlay.SetActive(false);
		guiStory.SetActive(false);
		guiRestart.SetActive(true);

		GameObject.Find("GuiCanvas/Restart/Stats/Paczkis").GetComponent<Text>().text = bakedEnemies.ToString();
		GameObject.Find("GuiCanvas/Restart/Stats/Donuts").GetComponent<Text>().text = bakedDonuts.ToString();

		GameObject highScoreObject = GameObject.Find("GuiCanvas/Restart/Stats/NewHighScore");
		highScoreObject.SetActive(false);

		if (newScore) {
			highScoreObject.SetActive(true);
		}

		Transform restartMessage = GameObject.Find("GuiCanvas/Restart/Message").transform;
		GameObject super = restartMessage.FindChild("Super").gameObject;
		GameObject good = restartMessage.FindChild("Good").gameObject;
		GameObject bad = restartMessage.FindChild("Bad").gameObject;

		super.SetActive(false);
		good.SetActive(false);
		bad.SetActive(false);

		// Branches are tested in order. For example, 0 donuts and 0 enemies is caught by the
		// equality branch and gets the Good panel, not the zero-donut Bad one.
		if ( bakedDonuts > bakedEnemies && newScore ) {
			super.SetActive(true);
			string[] messages = {"Donuts race is born again! I feel You are the one!", "That`s what I`m talking about! I feel You are the one!" };
			super.transform.FindChild("Text").GetComponent<Text>().text = messages[(Random.Range(0, messages.Length))];
		}
		else if ( bakedDonuts > bakedEnemies && ! newScore ) {
			good.SetActive(true);
			good.transform.FindChild("Text").GetComponent<Text>().text = "Good! Last night we gained advantage, but come on we had a better scores!";
		}
		else if ( bakedDonuts == bakedEnemies ) {
			good.SetActive(true);
			string[] messages = {"There is still a long way to go, but we are on the right track."};
			good.transform.FindChild("Text").GetComponent<Text>().text = messages[(Random.Range(0, messages.Length))];
		}
		else if ( bakedDonuts > 0 && bakedDonuts < bakedEnemies ) {
			bad.SetActive(true);
			string[] messages = {"Every night the same end... We need progress!", "Lost fights are not helping us. We need a victory!"};
			bad.transform.FindChild("Text").GetComponent<Text>().text = messages[(Random.Range(0, messages.Length))];
		}
		else if ( bakedDonuts == 0 ) {
			bad.SetActive(true);
			string[] messages = {"Damn, you don`t know what you`re doing! Just focus and everything will be ok", "Please don`t show up here anymore. You bring shame to our sugar brothers!" };
			bad.transform.FindChild("Text").GetComponent<Text>().text = messages[(Random.Range(0, messages.Length))];
		}

		Transform gameStatus = GameObject.Find("GameStatus").transform;

		gameStatus.GetComponent<Text>().text = mess;
		// WaitForSeconds and the scale animations run before timeScale is set to 0, so the 0 → 1 →
		// 0.5 → 1 pop finishes before the game freezes.
		gameStatus.localScale = new Vector3(0f, 0f, 0f);
		yield return new WaitForSeconds(1);
		yield return StartCoroutine(Animations.instance.LerpScale(new Vector3(1f, 1f, 1f), 0.2f, gameStatus));
		yield return StartCoroutine(Animations.instance.LerpScale(new Vector3(0.5f, 0.5f, 0.5f), 0.2f, gameStatus));
		yield return StartCoroutine(Animations.instance.LerpScale(new Vector3(1f, 1f, 1f), 0.2f, gameStatus));

		Time.timeScale = 0f;
	}

	/// <summary>
	/// Runs for one second, then starts a fresh copy of itself. For example, countdown 125 shows
	/// "2:05 till morning". The copy that shows 0:00 still recurses, so the round ends when the
	/// count reaches -1.
	/// </summary>
	private IEnumerator GameTimer() {
		showTimer.text = string.Format("{0:0}:{1:00} till morning", Mathf.Floor(countdown / 60), countdown % 60);
		yield return new WaitForSeconds(1);
		countdown--;

		// The stat gets 5 each time the count lands on a multiple of 5, which is roughly one per
		// second overall.
		if (countdown % 5 == 0) {
			GameStats.instance.Increment("playedSeconds", 5);
		}

		// spawn clocks
		if (countdown % 30 == 0 ) {
			SpawnClock();
		}

		// clock message
		if (countdown % 60 == 0 ) {
			StartCoroutine(ShowMessage("Find a Clock to get time bonus"));
		}

		// Starting from 240, this fires at 210, 140, 70 and 0, and only when donuts are not ahead.
		if (countdown % 70 == 0 ) {
			if ( bakedDonuts <= bakedEnemies ) {
				StartCoroutine(ShowMessage("You are losing! Your bakery need more Ingredients."));
			}
		}

		if (countdown == 30 ) {
			StartCoroutine(ShowMessage("30 seconds left till morning. Hurry up!"));
		}

		if (countdown >= 0 ) {
			StartCoroutine(GameTimer());
		}
		else {
			OnStopGameTimer();
		}
	}

	/// <summary>
	/// The high score is replaced only when strictly beaten, so a tie does not count as new. The
	/// stats are saved before the result screen starts.
	/// </summary>
	private void OnStopGameTimer() {
		bool newHighScore = false;

		gameEnd = true;

		if ( GameStats.instance.Get("playerHighScore") < bakedDonuts ) {
			newHighScore = true;
			GameStats.instance.Set("playerHighScore", bakedDonuts);
		}
		GameStats.instance.SaveStats();


		if ( bakedDonuts > bakedEnemies) {
			StartCoroutine(ShowRestart("Donuts win!", newHighScore));
		}
		else if ( bakedDonuts == bakedEnemies ) {
			StartCoroutine(ShowRestart("Donuts draws!", newHighScore));
		}
		else {
			StartCoroutine(ShowRestart("Donuts lost!", newHighScore));
		}
	}

	/// <summary>
	/// Shows only the BakeryInfo icons whose GameObject name equals ingredientType, then hides the
	/// panel after 5 seconds. It does nothing before GameStart has cached the panel.
	/// </summary>
	public IEnumerator ShowBakeryInfo(string ingredientType) {
		if ( ! bakeryInfo ) {
			yield break;
		}

		bakeryInfo.SetActive (true);
		GameObject[] ingrIcons = GameObject.FindGameObjectsWithTag("BakeryInfo");
		foreach (GameObject icon in ingrIcons) {
			if ( ingredientType == icon.name) {
				icon.GetComponent<Image>().enabled = true;
			}
			else {
				icon.GetComponent<Image>().enabled = false;
			}
		}
		yield return new WaitForSeconds(5);
		bakeryInfo.SetActive (false);
	}

	/// <summary>
	/// Shows the text, then sets its alpha to zero after 7 seconds to hide it.
	/// </summary>
	public IEnumerator ShowMessage(string mess) {
		GameObject showMessage = GameObject.Find ("Hud/ShowMessage");
		if ( !showMessage ) {
			yield break;
		}

		Text SMcomponent = showMessage.GetComponent<Text>();
		SMcomponent.text = mess;
		SMcomponent.color = new Color(255f, 255f, 255f, 255f);
		yield return new WaitForSeconds(7);
		SMcomponent.color = new Color(255f, 255f, 255f, 0f);
	}

	/// <summary>
	/// The thresholds use equality and the counter only grows within a round, so each upgrade level
	/// (0 to 3) is requested once, at 3, 5, 11 and 18 donuts.
	/// </summary>
	public void BakedDonut() {
		bakedDonuts += 1;
		GameStats.instance.Increment("bakedDonuts", 1);

		if ( hudDonuts ) {
			hudDonuts.text = bakedDonuts.ToString();
		}

		if ( bakedDonuts == 3 ) {
			UpgradeManager.instance.UpgradeToLevel(0, "Revolver", "The Baker left you a Revolver near Statue, in the spirit of good cooperation");
		}
		
		if ( bakedDonuts == 5 ) {
			UpgradeManager.instance.UpgradeToLevel(1, "Cart", "The Baker send you a transport cart, for faster deliveries");
		}
		
		if ( bakedDonuts == 11 ) {
			UpgradeManager.instance.UpgradeToLevel(2, "Tommy Gun", "The Baker is wise and drops you Tommy Gun");
		}

		if ( bakedDonuts == 18 ) {
			UpgradeManager.instance.UpgradeToLevel(3, "Ally", "An Ally Donut is here to help you");
		}
	}

	public void BakedEnemy() {
		bakedEnemies += 1;
		GameStats.instance.Increment("bakedEnemies", 1);

		if ( hudPaczkis ) {
			hudPaczkis.text = bakedEnemies.ToString();
		}
	}

	/// <summary>
	/// Each pass tries one enemy and one ingredient, each subject to its own cap. It then waits 3
	/// to 5 seconds, since integer Random.Range excludes the upper bound, and restarts itself for
	/// the rest of the scene.
	/// </summary>
	private IEnumerator SpawnEnemyAndIngredient () {
		SpawnEnemy();
		SpawnIngredient();
		yield return new WaitForSeconds(Random.Range(3, 6));
		StartCoroutine(SpawnEnemyAndIngredient());
	}

	public void SpawnIngredientOnRandomPoint(string ingredientName="Flour") {
		SpawnIngredient(null, ingredientName);
	}

	/// <summary>
	/// Random.Range(0,2) gives 0 or 1, so an enemy is chosen half the time when under the cap.
	/// Otherwise an ingredient is tried, which may itself be blocked by its cap.
	/// </summary>
	public void SpawnEnemyOrIngredient(Transform spawnpoint=null) {
		int enemyCount = spawnedEnemies - killedEnemies;
		if ( Random.Range(0,2) == 1 && enemyCount < maxEnemiesOnMap ) {
			SpawnEnemy(spawnpoint);
		}
		else {
			SpawnIngredient(spawnpoint);
		}
	}

	/// <summary>
	/// Without a spawnpoint, a random tagged enemy spawn point is used; only Enemies[0] is spawned
	/// here.
	/// </summary>
	public void SpawnEnemy(Transform spawnpoint=null) {
		int enemyCount = spawnedEnemies - killedEnemies;
		if ( enemyCount >= maxEnemiesOnMap ) {
			return;
		}

		if ( ! spawnpoint ) {
			spawnpoint = EnemiesSpawnPoints[Random.Range(0, EnemiesSpawnPoints.Length)].transform;
		}
		Instantiate(Enemies[0], spawnpoint.position, Quaternion.identity);
		spawnedEnemies++;
	}

	/// <summary>
	/// Spawns Enemies[1] half the time with a scale-up animation from zero. It is not counted in
	/// spawnedEnemies, so the enemy cap does not apply.
	/// </summary>
	public void SpawnLittleEnemy(Transform spawnpoint) {
		if ( Random.Range(0,2) == 1) {
			Transform obj = Instantiate(Enemies[1], spawnpoint.position, Quaternion.identity) as Transform;
			obj.localScale = Vector3.zero;
			StartCoroutine(Animations.instance.LerpScale(new Vector3(1f,1f,1f), 0.4f, obj));
		}
	}

	/// <summary>
	/// This class only raises spawnedIngredients; killedIngredients is public and is not changed
	/// here.
	/// </summary>
	public void SpawnIngredient(Transform spawnpoint=null, string ingredientName=null) {
		int ingrCount = spawnedIngredients - killedIngredients;
		if ( ingrCount >= maxIngredientsOnMap ) {
			return;
		}

		if ( ! spawnpoint ) {
			spawnpoint = IngredientSpawnPoints[Random.Range(0, IngredientSpawnPoints.Length)].transform;
		}

		// Every prefab whose name contains ingredientName is spawned. The cap is checked once
		// before the loop, so several matches can each add to the count, and no match spawns
		// nothing.
		if ( ingredientName != null) {
			foreach (Transform ingr in Ingredients) {
				if ( ingr.name.Contains(ingredientName) ) {
					Instantiate(ingr, spawnpoint.position, Quaternion.identity);
					spawnedIngredients++;
				}
			}
		}
		else {
			Instantiate(Ingredients[Random.Range(0, Ingredients.Length)], spawnpoint.position, Quaternion.identity);
			spawnedIngredients++;
		}
	}

	private void SpawnClock() {
		Transform spawnpoint = ClocksSpawnPoints[Random.Range(0, ClocksSpawnPoints.Length)].transform;
		Instantiate(Clocks[Random.Range(0, Clocks.Length)], spawnpoint.position, Quaternion.identity);
	}

	public void TimeBonus() {
		countdown += 30;
	}

	public void BakeAlly() {
		Instantiate(Allies[0], AlliesSpawnPoints[Random.Range(0, AlliesSpawnPoints.Length)].transform.position, Quaternion.identity);
	}

	/// <summary>
	/// A respawn value of 0 means the default playerSpawnDelay. gameEnd is checked after the wait,
	/// so no player appears once the round has ended.
	/// </summary>
	public IEnumerator RespawnPlayer(int respawn=0) {
		if ( respawn == 0) {
			respawn = playerSpawnDelay;
		}
		yield return new WaitForSeconds(respawn);

		if ( gameEnd == true ) {
			yield break;
		}
		spawnedDonuts++;
		Instantiate(playerPrefab, spawnPoint.position, spawnPoint.rotation);
	}

	/// <summary>
	/// The player shrinks and fades over 0.3 seconds and is destroyed after 1 second, while a
	/// respawn is scheduled.
	/// </summary>
	public void KillPlayer(Player player) {
		killedDonuts++;
		StartCoroutine( Animations.instance.LerpScale(Vector3.zero, 0.3f, player.transform));
		StartCoroutine( Animations.instance.FadeSpriteToBlack(1f, 0.3f, player.transform.FindChild("PlayerSprite")));
		Instantiate(Resources.Load("DieLiquid"), player.transform.position, player.transform.rotation);
		Destroy(player.gameObject, 1);
		StartCoroutine(RespawnPlayer());
	}
	/// <summary>
	/// Raises killedEnemies, freeing a slot under maxEnemiesOnMap. The effect spawned depends on
	/// smallCharacter: small enemies get Explosion, others DieLiquid.
	/// </summary>
	public void KillEnemy(Enemy enemy) {
		killedEnemies++;
		StartCoroutine(Animations.instance.LerpScale(Vector3.zero, 1f, enemy.transform));
		StartCoroutine( Animations.instance.FadeSpriteToBlack(1f, 1f, enemy.transform.FindChild("PlayerSprite")));
		Destroy(enemy.gameObject, 1);

		if ( enemy.smallCharacter ) {
			Instantiate(Resources.Load("Explosion"), enemy.transform.position, enemy.transform.rotation);
		}
		else {
			Instantiate(Resources.Load("DieLiquid"), enemy.transform.position, enemy.transform.rotation);
		}
	}

}
