/*
 * Keeps named integer game counters in one shared instance, seeded with zero defaults in Awake and
 * then overwritten from PlayerPrefs. Callers change counters through Increment or Set, and each of
 * these rechecks that counter's achievement threshold. SaveStats writes every counter back and
 * runs on pause and quit.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class GameStats : MonoBehaviour {
	
	/// <summary>
	/// Set by the first Awake; any later copy destroys its GameObject.
	/// </summary>
	public static GameStats instance;
	[HideInInspector] public Dictionary<string,int> gamestats = new Dictionary<string, int>();


	void Awake(){
		if (instance == null) {
			instance = this;
		} else if (instance != this) {
			Destroy (gameObject);
		}
		// These keys decide which counters LoadStats reads, and which names Increment and Get
		// accept without a KeyNotFoundException.
		gamestats.Add ("playerHighScore", 0);
		gamestats.Add ("distanceTravelled", 0);
		gamestats.Add ("jumpsCount", 0);
		gamestats.Add ("roofsWalked", 0);
		gamestats.Add ("brokenBottles", 0);
		gamestats.Add ("playedSeconds", 0);
		gamestats.Add ("bakedDonuts", 0);
		gamestats.Add ("bakedEnemies", 0);
		gamestats.Add ("collectedClocks", 0);
		gamestats.Add ("collectedIngredients", 0);
		LoadStats ();
	}

	/// <summary>
	/// Called after the total changes, so it compares the new value against a strict threshold.
	/// </summary>
	void CheckAchievement(string key){
		// Only the branch for the changed key runs, and it calls EarnAchievement on every change
		// past the threshold. For example, jumpsCount going from 1000 to 1001 earns Jumper.
		if (key == "distanceTravelled" && this.gamestats["distanceTravelled"] > 5000) {
			AchievementManager.instance.EarnAchievement ("Runner");
		}
		if (key == "jumpsCount" && this.gamestats["jumpsCount"] > 1000) {
			AchievementManager.instance.EarnAchievement ("Jumper");
		}
		if (key == "roofsWalked" && this.gamestats["roofsWalked"] > 100) {
			AchievementManager.instance.EarnAchievement ("Roofsweeper");
		}
		if (key == "brokenBottles" && this.gamestats["brokenBottles"] > 100) {
			AchievementManager.instance.EarnAchievement ("Glazier");
		}
		if (key == "playedSeconds" && this.gamestats["playedSeconds"] > 72000) {
			AchievementManager.instance.EarnAchievement ("Volunteer");
		}
		if (key == "bakedDonuts" && this.gamestats["bakedDonuts"] > 100) {
			AchievementManager.instance.EarnAchievement ("Baker");
		}
		if (key == "bakedEnemies" && this.gamestats["bakedEnemies"] > 100) {
			AchievementManager.instance.EarnAchievement ("FairDonut");
		}
		if (key == "collectedClocks" && this.gamestats["collectedClocks"] > 100) {
			AchievementManager.instance.EarnAchievement ("Clockwiser");
		}
		if (key == "collectedIngredients" && this.gamestats["collectedIngredients"] > 500) {
			AchievementManager.instance.EarnAchievement ("Collecter");
		}
	}

	void LoadStats(){
		// Values are gathered in a copy so gamestats isn't written while it is enumerated. A key
		// never saved reads back as GetInt's default of 0.
		Dictionary<string,int> KeyCopy = new Dictionary<string, int> (gamestats);
		foreach( KeyValuePair<String,int> keyValue  in gamestats ){
			KeyCopy[keyValue.Key] = PlayerPrefs.GetInt (keyValue.Key);
		}
		foreach (KeyValuePair<String, int> KeyValue in KeyCopy) {
			this.gamestats [KeyValue.Key] = KeyCopy [KeyValue.Key];
		}
	}

	public int Increment(string key, int by = 1){
		this.gamestats [key] += by;
		CheckAchievement (key);
		return this.gamestats [key];
	}

	public void Set( string key, int value ){
		// Unlike Increment, an unknown key is added here rather than throwing, and SaveStats then
		// persists it.
		this.gamestats [key] = value;
		CheckAchievement (key);
	}

	public int Get(string key){
		return this.gamestats[key];
	}

	public void SaveStats(){
		foreach (KeyValuePair<string,int> KeyValue in gamestats) {
			PlayerPrefs.SetInt (KeyValue.Key, KeyValue.Value);
		}
		// Writes the modified prefs to disk.
		PlayerPrefs.Save ();
	}

	void OnApplicationPause(){
		SaveStats ();
	}

	void OnApplicationQuit(){
		SaveStats ();
	}
}
