/*
 * Single instance that spawns upgrade pickups and announces them. UpgradeToLevel instantiates the
 * prefab at index level of Upgrades at a random spawn point tagged UpgradesSpawnPoint. It then
 * builds a message under SpecialMessageCanvas, plays a sound, scales and wobbles the message in,
 * and removes it after about 7 s. Spawn points and the audio source are gathered in Start, so
 * calls must come after it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class UpgradeManager : MonoBehaviour {

	public static UpgradeManager instance;

	public Transform[]	Upgrades;
	public Sprite		upgradeSprite;
	public Transform 	upgradeMessage;

	public AudioClip	upgradeSound;

	private GameObject[]	UpgradesSpawnPoints;
	private AudioSource audioSource;

	void Awake ()
	{
		// The first instance keeps the static reference; any later one destroys its own
		// GameObject.
		if (UpgradeManager.instance == null) {
			UpgradeManager.instance = this;
		} else if (UpgradeManager.instance != this) {
			Destroy (this.gameObject);
		}
	}
	
	void Start () {
		audioSource = GetComponent<AudioSource>();
		UpgradesSpawnPoints = GameObject.FindGameObjectsWithTag("UpgradesSpawnPoint");
	}
	
	void Update () {
	
	}

	void SpawnUpgrade(int level)
	{
		// The int overload of Random.Range excludes its upper bound, so any index from 0 to
		// Length-1 can be chosen. At least one tagged spawn point must exist, and level must index
		// Upgrades.
		Transform spawnPoint = UpgradesSpawnPoints[Random.Range(0, UpgradesSpawnPoints.Length)].transform;
		Instantiate(Upgrades[level], spawnPoint.position, Quaternion.identity);
	}

	void ShowUpgradeMessage(string title, string desc)
	{
		// The copy starts at scale zero and is parented with worldPositionStays false, keeping its
		// local layout. Its children 0, 1 and 2 must hold the title Text, description Text and
		// Image.
		Transform _upgradeMessage = Instantiate (upgradeMessage);

		_upgradeMessage.localScale = Vector3.zero;
		_upgradeMessage.SetParent (GameObject.Find ("SpecialMessageCanvas").transform, false);

		_upgradeMessage.transform.GetChild (0).GetComponent<Text> ().text = title;
		_upgradeMessage.transform.GetChild (1).GetComponent<Text> ().text = desc;
		_upgradeMessage.transform.GetChild (2).GetComponent<Image> ().sprite = upgradeSprite;

		if (audioSource) {
			audioSource.clip = upgradeSound;
			audioSource.Play();
		}

		StartCoroutine (Animations.instance.LerpScale (new Vector3 (1f, 1f, 1f), 0.5f, _upgradeMessage));
		StartCoroutine (LerpRotateAndBack(_upgradeMessage));
		StartCoroutine (HideUpgradeMessage(_upgradeMessage));
	}

	/// <summary>
	/// Each rotation waits for the previous one: to 10°, to -10°, then settling at 2°, about 1.3 s
	/// in total.
	/// </summary>
	IEnumerator LerpRotateAndBack(Transform upgrade)
	{
		yield return StartCoroutine (Animations.instance.LerpRotate (Quaternion.Euler(0f, 0f, 10f), 0.4f, upgrade));
		yield return StartCoroutine (Animations.instance.LerpRotate (Quaternion.Euler(0f, 0f, -10f), 0.4f, upgrade));
		yield return StartCoroutine (Animations.instance.LerpRotate (Quaternion.Euler(0f, 0f, 2f), 0.5f, upgrade));
	}

	/// <summary>
	/// After 7 s the message shrinks over 0.3 s and is destroyed 1 s after the shrink starts.
	/// </summary>
	public IEnumerator HideUpgradeMessage(Transform upgrade)
	{
		yield return new WaitForSeconds (7f);
		StartCoroutine (Animations.instance.LerpScale (Vector3.zero, 0.3f, upgrade));
		Destroy (upgrade.gameObject, 1f);
	}

	public void UpgradeToLevel(int level, string title, string desc)
	{
		SpawnUpgrade (level);
		ShowUpgradeMessage (title, desc);
	}


}
