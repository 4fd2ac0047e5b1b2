/*
 * Tests the weapons: the revolver's hit, push and effects, walls and tag sounds, its six rounds
 * and reload, the tommy gun's fire rate and weapon swaps, the thrown spear, and unarmed hits and
 * enemy attacks. Armed and SpearInHand put a player in a night without spawns, aiming right.
 * EnemyAt drops the first enemy prefab at ground height. Shots counts the shoot sounds the weapon
 * has played and uses that as the number of shots fired.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class WeaponTests
{
    // A player at x 30 aiming right, holding the upgrade of that index if any.
    static Transform Armed(int upgrade)
    {
        Game.Night(enemies: false);
        Transform player = Game.Player.transform;
        player.position = new Vector3(30, 0.6f, 0);
        Game.Run(0.3f);
        // The mouse position stays fixed on screen, so the camera is set on the player. If the
        // camera kept following, the world point aimed at would drift.
        Camera.main.transform.position = new Vector3(30, 0.6f, -10);
        // Upgrades index 0 is the revolver and 2 is the tommy gun, while -1 leaves the player
        // unarmed.
        if (upgrade >= 0) Object.Instantiate(UpgradeManager.instance.Upgrades[upgrade], player.position, Quaternion.identity);
        Game.Aim(player.position + new Vector3(10, 0.3f, 0));
        Game.Run(0.1f);
        return player;
    }

    static Enemy EnemyAt(float x) => Object.Instantiate(GameMaster.instance.Enemies[0], new Vector3(x, 0.6f, 0), Quaternion.identity).GetComponent<Enemy>();

    static int Shots(Weapon weapon) => weapon.GetComponent<AudioSource>().played.Count(c => c.name == "shootSound");

    [Fact]
    public void J08_a_shot_pushes_and_damages_the_enemy_its_ray_meets_and_leaves_a_hole()
    {
        Transform player = Armed(0);
        Weapon revolver = player.Find("Arm").GetComponentInChildren<Weapon>();
        Assert.True(revolver.inArm);
        Enemy enemy = EnemyAt(33);
        Game.Run(0.02f);
        Game.Tap("Fire1");
        // One revolver shot takes 10 from the enemy's 100 health and pushes it away from the
        // player.
        Assert.Equal(90, enemy.enemyStats.Health);
        Assert.True(enemy.GetComponent<Rigidbody2D>().velocity.x > 0);
        Assert.NotNull(enemy.transform.Find("BulletHoles(Clone)"));
        Assert.NotNull(revolver.transform.Find("FirePoint/MuzzleFlash(Clone)"));
        Assert.True(revolver.transform.Find("FirePoint").GetComponent<ParticleSystem>().isPlaying);
        Assert.InRange(GameObject.Find("BulletTrail(Clone)").transform.position.x, player.position.x + 1, 35);
        Game.Run(0.2f);
        Assert.Null(revolver.transform.Find("FirePoint/MuzzleFlash(Clone)"));
        Assert.NotEmpty(Object.FindObjectsOfType<DynamicParticle>());
    }

    [Fact]
    public void A_shot_from_the_spawn_passes_the_front_door()
    {
        Transform player = Armed(0);
        player.position = new Vector3(0, 0.6f, 0);
        Enemy enemy = EnemyAt(8);
        Game.Run(0.1f);
        Game.Tap("Fire1");
        // Fired from x 0 at an enemy at x 8, the ray must pass the front door between them.
        Assert.Equal(90, enemy.enemyStats.Health);
    }

    [Fact]
    public void A_wall_stops_the_shot_and_other_hits_get_the_effect_with_their_tag_sound()
    {
        Transform player = Armed(0);
        var wall = new GameObject("TestWall") { layer = LayerMask.NameToLayer("Ground") };
        wall.transform.position = new Vector3(32, 1, 0);
        wall.AddComponent<BoxCollider2D>().size = new Vector2(0.5f, 2);
        Enemy enemy = EnemyAt(33);
        Game.Tap("Fire1");
        // The ground-layer wall at x 32, between player and enemy, takes the shot. Health stays at
        // 100 and the hit plays hitOther.
        Assert.Equal(100, enemy.enemyStats.Health);
        Assert.Equal("hitOther", GameObject.Find("BulletHit(Clone)").GetComponent<AudioSource>().clip.name);

        Object.Destroy(wall);
        Object.Destroy(enemy.gameObject);
        Transform crate = Game.Find("Crate").transform;
        crate.position = new Vector3(32, 0.5f, 0);
        Game.Run(2.1f);
        Game.Tap("Fire1");
        Assert.Equal("hitWood", GameObject.Find("BulletHit(Clone)").GetComponent<AudioSource>().clip.name);
        Game.Run(0.1f);
        Assert.True(crate == null);
        Assert.NotNull(GameObject.Find("DamageWood(Clone)"));
        // The crate, hit where the wall stood, breaks within 0.1 seconds and counts in the
        // brokenBottles stat.
        Assert.Equal(1, GameStats.instance.Get("brokenBottles"));
    }

    [Fact]
    public void A_revolver_shoots_once_a_press_six_times_then_reloads_for_4_seconds()
    {
        Transform player = Armed(0);
        Weapon revolver = player.GetComponentInChildren<Weapon>();
        Input.Press("Fire1");
        Game.Run(1);
        Input.Release("Fire1");
        // Holding Fire1 for a whole second fires only once, so the revolver needs a fresh press
        // for each shot.
        Assert.Equal(1, Shots(revolver));
        // The taps alternate between frames with and without a fixed step, so a press is caught
        // either way. Seven presses give six shots, so one press finds the cylinder empty.
        for (int i = 0; i < 6; i++) Game.Tap("Fire1", i % 2 == 0);
        Assert.Equal(6, Shots(revolver));
        Game.Run(3.9f);
        Game.Tap("Fire1");
        // At 3.9 seconds the revolver is still reloading. By 4.1 the reload sound has played and a
        // shot fires again.
        Assert.Equal(6, Shots(revolver));
        Game.Run(0.2f);
        Assert.Equal("reloadSound", revolver.GetComponent<AudioSource>().played.Last().name);
        Game.Tap("Fire1");
        Assert.Equal(7, Shots(revolver));
    }

    [Fact]
    public void A_tommy_gun_fires_every_tenth_of_a_second_and_a_new_weapon_drops_the_old()
    {
        Transform player = Armed(0);
        Weapon revolver = player.GetComponentInChildren<Weapon>();
        Object.Instantiate(UpgradeManager.instance.Upgrades[2], player.position, Quaternion.identity);
        Game.Run(0.1f);
        Weapon tommyGun = player.GetComponentInChildren<Weapon>();
        Assert.Equal("TommyGun(Clone)", tommyGun.name);
        Assert.Null(revolver.transform.parent);
        Assert.False(revolver.inArm);
        Input.Press("Fire1");
        Game.Run(1);
        Input.Release("Fire1");
        // One second of holding gives 9 to 11 shots, one every tenth of a second.
        Assert.InRange(Shots(tommyGun), 9, 11);
    }

    // The player walked onto the spear and aims right.
    static Spear SpearInHand()
    {
        Game.Night(enemies: false);
        Transform player = Game.Player.transform;
        player.position = new Vector3(7, 0.6f, 0);
        // The spear lies where the player is put at x 7, so the 0.3-second run picks it up with
        // the aim pointing straight right.
        Game.Aim(player.position + new Vector3(10, 0, 0));
        Game.Run(0.3f);
        return Game.Find("Spear").GetComponent<Spear>();
    }

    [Fact]
    public void J09_a_thrown_spear_turns_along_its_flight_sticks_and_goes()
    {
        Spear spear = SpearInHand();
        Assert.True(spear.inArm);
        // The press lands on a frame with no fixed step, and the throw must still happen.
        Game.Tap("Fire1", false);
        Assert.Null(spear.transform.parent);
        Game.Run(0.05f);
        Assert.InRange(spear.transform.rotation.angleZ, 5, 25);
        Game.Run(0.25f);
        Assert.InRange(spear.transform.rotation.angleZ, -60, -20);
        Game.Run(1);
        // Once stuck, the spear turns kinematic and stays put. It is gone 5.8 seconds after the
        // throw, and the empty hand then swings instead.
        Assert.True(spear.GetComponent<Rigidbody2D>().isKinematic);
        Vector3 stuck = spear.transform.position;
        Game.Run(1);
        Assert.Equal(stuck, spear.transform.position);
        Game.Run(3.5f);
        Assert.True(spear == null);
        Game.Tap("Fire1");
        Assert.Single(Game.Player.transform.Find("AttackArm").GetComponent<AudioSource>().played);
    }

    [Fact]
    public void A_spear_kills_the_enemy_it_hits()
    {
        Spear spear = SpearInHand();
        Enemy enemy = EnemyAt(8.3f);
        enemy.GetComponent<EnemyAI>().stopMoving = true;
        Game.Tap("Fire1");
        Game.Run(0.3f);
        Assert.True(enemy.enemyStats.Killed);
        Assert.Same(enemy.transform, spear.transform.parent);
    }

    [Fact]
    public void J10_an_unarmed_player_hits_with_Fire1_and_an_attacking_enemy_hits_back()
    {
        Transform player = Armed(-1);
        Enemy enemy = EnemyAt(30.7f);
        Game.Tap("Fire1");
        // An unarmed hit at close range takes 20 health and knocks the enemy back faster than 5
        // units a second.
        Assert.Equal(80, enemy.enemyStats.Health);
        Assert.NotNull(enemy.transform.Find("BulletHoles(Clone)"));
        Assert.True(enemy.GetComponent<Rigidbody2D>().velocity.x > 5);
        Object.Destroy(enemy.gameObject);
        EnemyAt(27);
        Game.Run(1.5f);
        // An enemy at x 27, three units left of the player, attacks within 1.5 seconds.
        Assert.True(player.GetComponent<Player>().playerStats.Health < 100);
    }
}
