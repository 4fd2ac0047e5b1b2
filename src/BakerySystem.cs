/*
 * Runs a bakery that takes ingredients from the pockets of characters and carts, counts them by
 * type, and every 10 s bakes one batch if the stock covers the recipe. A baked batch turns on the
 * chimney smoke and reports to GameMaster according to the bakery's tag, DonutsBakery or
 * PaczkisBakery. A shortfall turns the smoke off and asks GameMaster to spawn the missing
 * ingredient. For the donut bakery it also shows which ingredient is lacking.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BakerySystem : MonoBehaviour {

    // Recipe
    Dictionary<string, float> recipe = new Dictionary<string, float> ();
    // Bakery warehouse
    Dictionary<string, float> warehouse = new Dictionary<string, float> ();

    /// <summary>
    /// Parent for delivered ingredients while they fade out.
    /// </summary>
    Transform bakeryWarehouse;

    ParticleSystem houseSmokeParticle;

    /// <summary>
    /// Holds a layer index from NameToLayer, later assigned to GameObject.layer rather than used as
    /// a bit mask.
    /// </summary>
    LayerMask noCollisionLayer;

    bool enoughToBake;

    string missingIngredient;

    float nextTimeToDrop;

    public static GameMaster gm;

    void Awake () {
        recipe.Add ("Flour", 0.3f);
        recipe.Add ("Eggs", 0.2f);
        recipe.Add ("Sugar", 0.3f);
        recipe.Add ("Milk", 0.2f);
        recipe.Add ("Yeast", 0.2f);

        warehouse.Add ("Flour", 0);
        warehouse.Add ("Eggs", 0);
        warehouse.Add ("Sugar", 0);
        warehouse.Add ("Milk", 0);
        warehouse.Add ("Yeast", 0);

        gm = GameObject.FindGameObjectWithTag ("GM").GetComponent<GameMaster> ();

        noCollisionLayer = LayerMask.NameToLayer ("NoCollision");
    }

    void Start () {
        bakeryWarehouse = transform.FindChild ("Warehouse");
        houseSmokeParticle = transform.FindChild ("HouseSmoke").gameObject.GetComponent<ParticleSystem> ();
        StartCoroutine (BakeOfAvailableIng ());
        // Called with no argument so the bakery starts with its smoke off.
        Baking ();
    }

    IEnumerator BakeOfAvailableIng () {
        yield return new WaitForSeconds (10);
        missingIngredient = null;
        // Always true here, since Awake adds five entries.
        if (warehouse.Count > 0) {
            Dictionary<string, float> warehouseCopy = new Dictionary<string, float> (warehouse);
            enoughToBake = false;

            // Stops at the first ingredient that is short, in dictionary order, so
            // missingIngredient names only that one.
            foreach (KeyValuePair<string, float> ingredient in recipe) {
                float diff = warehouseCopy[ingredient.Key] - recipe[ingredient.Key];
                if (diff >= 0f) {
                    enoughToBake = true;
                } else {
                    enoughToBake = false;
                    missingIngredient = ingredient.Key;
                    break;
                }
            }
            if (enoughToBake) {
                foreach (KeyValuePair<string, float> ingredient in recipe) {
                    // Deducts one batch from the stock; e.g. 1 Flour becomes 0.7, so one delivery
                    // of each ingredient covers three batches of Flour and Sugar and five of the
                    // others.
                    warehouse[ingredient.Key] = warehouseCopy[ingredient.Key] - recipe[ingredient.Key];
                }
                Baking (true);

                if (transform.tag == "DonutsBakery") {
                    StartCoroutine (GameMaster.instance.ShowMessage ("Yes yes yes! Lets make Donuts!"));
                }
            } else {
                if (transform.tag == "DonutsBakery") {
                    StartCoroutine (GameMaster.instance.ShowBakeryInfo (missingIngredient));
                }
                GameMaster.instance.SpawnIngredient (null, missingIngredient);
                Baking ();

            }
        }
        // Starting a fresh copy makes the check repeat every 10 s for as long as the bakery
        // exists.
        StartCoroutine (BakeOfAvailableIng ());
    }

    void Baking (bool make = false) {
        houseSmokeParticle.enableEmission = make;
        if (make) {
            if (transform.tag == "DonutsBakery") {
                GameMaster.instance.BakedDonut ();
            }
            if (transform.tag == "PaczkisBakery") {
                GameMaster.instance.BakedEnemy ();
            }
        }
    }

    void OnTriggerEnter2D (Collider2D coll) {
    }

    void OnTriggerStay2D (Collider2D coll) {
        // Deliveries are handled at most once every 0.3 s.
        if (Time.time > nextTimeToDrop) {
            if (coll.tag == "Player" || coll.tag == "Ally" || coll.tag == "Enemy" || coll.name.Contains ("Cart")) {
                Pocket pocket = coll.GetComponent<Pocket> ();
                if (pocket) {
                    var ings = pocket.DropItems (false);
                    foreach (Transform ing in ings) {
                        // Skips the entry named Pocket so that only ingredients are moved.
                        if (ing.name == "Pocket") {
                            continue;
                        }
                        ing.parent = bakeryWarehouse;
                        // Strips the clone suffix, e.g. Flour(Clone) gives Flour; a name that
                        // isn't one of the five warehouse keys throws on the next lookup.
                        string ingType = ing.name.Split (new string[] { "(Clone)" }, System.StringSplitOptions.None) [0];
                        Debug.Log ("ingType: " + ingType);

                        warehouse[ingType] = warehouse[ingType] + 1;

                        GameMaster.instance.killedIngredients ++;
                        GameStats.instance.Increment ("collectedIngredients", 1);
                        // Moves the item to the NoCollision layer before it fades over 0.5 s and
                        // is destroyed after 2 s.
                        ing.gameObject.layer = noCollisionLayer;
                        StartCoroutine (Animations.instance.FadeSpriteToBlack (0.1f, 0.5f, ing));
                        Destroy (ing.gameObject, 2f);
                    }
                }
                // Set whenever the tag check passes, even if the collider had no pocket.
                nextTimeToDrop = Time.time + 0.3f;
            }
        }
    }
}
