/*
 * Subtracts damage from a health pool. The first time health reaches zero or below, it spawns an
 * effect chosen by tag, counts the break in game stats and removes the object.
 */
using UnityEngine;

public class Destructable : MonoBehaviour {
    private bool Destroyed;
    public int Health = 10;

    public void Damage(int damage) {
        Health -= damage;

        // The flag stops later hits in the same frame, before Destroy takes effect, from repeating
        // the effect and the stat count.
        if (Health <= 0 && !Destroyed) {
            Destroyed = true;

            DamageEffectByTag(transform.tag);

            GameStats.instance.Increment ("brokenBottles", 1);

            Destroy(gameObject);
        }
    }

    public void DamageEffectByTag(string tag) {
        switch (tag) {
            case "Wood":
                Instantiate(Resources.Load("DamageWood"), transform.position, transform.rotation);
                break;

            case "Glass":
                Instantiate(Resources.Load("DamageGlass"), transform.position, transform.rotation);
                break;

            case "Metal":
                break;

            default:
                break;
        }
    }
}
