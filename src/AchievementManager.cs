/*
 * Keeps a fixed set of achievements whose unlocked flags persist in PlayerPrefs, shows a timed
 * popup when one is earned, and fills the achievements menu on demand. Awake registers the
 * achievements and finds the menu objects by path, so the scene must contain
 * GuiCanvas/Menu/Achievements with a Mask/General child. EarnAchievement unlocks the entry, then
 * shows and later hides a message through the Animations coroutines. ShowAchievements rebuilds the
 * menu rows from the dictionary, filling each one through SetAchievementInfo.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One achievement; its name doubles as the PlayerPrefs key, which holds 1 when unlocked and 0
/// otherwise.
/// </summary>
public class Achievement {
    public string name;
    public string description;
    public bool unlocked;
    public int spriteIndex;

    public Achievement (string name, string description, int spriteIndex) {
        this.name = name;
        this.description = description;
        this.unlocked = false;
        this.spriteIndex = spriteIndex;
        // Loads the saved state at once, so a new instance reflects earlier runs; a key that was
        // never saved reads as 0, which means locked.
        GetAchievement ();
    }

    /// <summary>
    /// Returns true only on the change from locked to unlocked, so callers react once; later calls
    /// return false and write nothing.
    /// </summary>
    public bool EarnAchievement () {
        if (this.unlocked == false) {
            SetAchievement (true);
            return true;
        }
        return false;
    }

    public void SetAchievement (bool value) {
        unlocked = value;
        // Saves right after setting, so the flag is on disk even if the game quits soon after.
        PlayerPrefs.SetInt (name, value ? 1 : 0);
        PlayerPrefs.Save ();
    }

    public void GetAchievement () {
        unlocked = (PlayerPrefs.GetInt (name) == 1 ? true : false);
    }
}

public class AchievementManager : MonoBehaviour {
    public static AchievementManager instance;

    public GameObject achievementPrefab;
    public Sprite[] sprites;
    public GameObject achievementMessage;
    public AudioClip achievementSound;
    public Sprite unlockedSprite;

    public Dictionary<string, Achievement> achievements = new Dictionary<string, Achievement> ();

    GameObject guiAchievementsParent;
    Transform generalGroup;
    AudioSource audioSource;

    /// <summary>
    /// Keeps the first instance as the shared one and destroys the object of any later duplicate.
    /// </summary>
    void Awake () {
        if (instance == null) {
            instance = this;
        } else if (instance != this) {
            Destroy (gameObject);
        }

        guiAchievementsParent = GameObject.Find ("GuiCanvas/Menu/Achievements");
        generalGroup = guiAchievementsParent.transform.FindChild ("Mask/General").transform;

        CreateAchievement ("Runner", "Run 5000 meters here and there", 0);
        CreateAchievement ("Jumper", "Jump 1000 times somewhere, on something", 0);
        CreateAchievement ("Glazier", "Break 100 bottles, whisky, wodka, doesn`t matter", 0);
        CreateAchievement ("Volunteer", "Collecting Ingredients for 20 hours", 0);
        CreateAchievement ("Baker", "Bake 100 Donuts", 0);
        CreateAchievement ("Carter", "Use cart to transport necessary Ingredients", 0);
        CreateAchievement ("Clockwiser", "Collect 100 clocks to save night time", 0);
        CreateAchievement ("Collecter", "Take 500 Ingredients to the Bakery", 0);
        CreateAchievement ("FairDonut", "Let enemy bake 100 Ponchkis!", 0);
    }

    void Start () {
        audioSource = GetComponent<AudioSource> ();
    }

    // Update is called once per frame
    void Update () {
        // Pressing R earns Runner directly, through the same path as any other unlock.
        if (Input.GetKeyDown (KeyCode.R)) {
            EarnAchievement ("Runner");
        }
    }

    public void EarnAchievement (string title) {
        // Indexing throws KeyNotFoundException for an unregistered title; the popup is built only
        // when this call did the unlocking.
        if (achievements[title].EarnAchievement () == true) {
            var achievement = Instantiate (achievementMessage);
            // Starts at zero scale so the LerpScale below grows it to full size over 0.3 s.
            achievement.transform.localScale = Vector3.zero;
            achievement.transform.SetParent (GameObject.Find ("SpecialMessageCanvas").transform, false);
            // The message prefab must have a title Text, a description Text and an Image as its
            // first three children, in that order.
            achievement.transform.GetChild (0).GetComponent<Text> ().text = title;
            achievement.transform.GetChild (1).GetComponent<Text> ().text = achievements[title].description;
            achievement.transform.GetChild (2).GetComponent<Image> ().sprite = unlockedSprite;
            if (audioSource) {
                audioSource.clip = achievementSound;
                audioSource.Play ();
            }

            StartCoroutine (Animations.instance.LerpScale (new Vector3 (1, 1, 1), 0.3f, achievement.transform));
            StartCoroutine (HideAchievement (achievement));
        }
    }

    /// <summary>
    /// Leaves the message up for 7 s, shrinks it over 0.3 s, and destroys it 1 s after the shrink
    /// starts, once the animation is done.
    /// </summary>
    public IEnumerator HideAchievement (GameObject achievement) {
        yield return new WaitForSeconds (7);
        StartCoroutine (Animations.instance.LerpScale (Vector3.zero, 0.3f, achievement.transform));
        Destroy (achievement, 1f);
    }

    public void CreateAchievement (string title, string description, int spriteIndex) {
        // The key is prefixed with this GameObject's name, e.g. an object called Manager stores
        // Runner under Manager_Runner, so renaming the object points every achievement at new
        // keys.
        Achievement achievement = new Achievement (name + "_" + title, description, spriteIndex);
        // Titles are dictionary keys, so each must be unique; Add throws on a repeated title.
        achievements.Add (title, achievement);
    }

    public void ShowAchievements () {
        // Clears the old rows first so that opening the menu again doesn't stack duplicates.
        HideAchievements ();

        instance.guiAchievementsParent.SetActive (true);

        if (generalGroup) {
            foreach (var item in achievements) {
                GameObject newAchievement = Instantiate (achievementPrefab);
                // SetAchievementInfo parents each new row to generalGroup and fills in its texts
                // and image.
                SetAchievementInfo (newAchievement, item.Key, achievements[item.Key].unlocked);
                Debug.Log (item.Key + " " + achievements[item.Key].unlocked);
            }
        }
    }

    public void HideAchievements () {
        // Children are gathered into a list before any is destroyed, so the loop doesn't walk a
        // hierarchy that is being changed.
        if (instance.generalGroup.childCount > 0) {
            var children = new List<GameObject> ();
            foreach (Transform child in instance.generalGroup) {
                children.Add (child.gameObject);
            }
            children.ForEach (child => Destroy (child));
        }

        instance.guiAchievementsParent.SetActive (false);
    }

    /// <summary>
    /// Locks every achievement and writes 0 to each key; rows already on screen keep their old look
    /// until ShowAchievements runs again.
    /// </summary>
    public void ResetAchievements () {
        foreach (var achievement in achievements.Values) {
            achievement.SetAchievement (false);
        }
    }

    public void SetAchievementInfo (GameObject achievement, string title, bool unlocked) {
        achievement.transform.SetParent (generalGroup, false);
        achievement.transform.localScale = new Vector3 (1, 1, 1);
        achievement.transform.GetChild (0).GetComponent<Text> ().text = title;
        achievement.transform.GetChild (1).GetComponent<Text> ().text = achievements[title].description;
        // All unlocked rows share unlockedSprite; a locked row uses the entry of sprites at its
        // spriteIndex, which must lie within the array.
        achievement.transform.GetChild (2).GetComponent<Image> ().sprite = unlocked ? unlockedSprite : sprites[achievements[title].spriteIndex];
    }
}
