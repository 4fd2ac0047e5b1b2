/*
 * Checks enemy, ally and musician behaviour on nights with no random ingredients, placing enemies
 * and ingredients by x and stepping with Game.Run. The tests cover killing, attacking, the spawn
 * caps, running into a standing player, fetching the nearest ingredient, jumping obstacles and a
 * musician that follows its instrument until stopped.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class EnemyTests
{
    static Enemy Spawn(int kind, float x) => Object.Instantiate(GameMaster.instance.Enemies[kind], new Vector3(x, 0.6f, 0), Quaternion.identity).GetComponent<Enemy>();

    static Transform QuietNight(float playerX)
    {
        Game.Night(enemies: false);
        // A cap of 0 plus destroying the ingredients already there leaves only the ones each test
        // places itself.
        GameMaster.instance.maxIngredientsOnMap = 0;
        foreach (GameObject ingredient in GameObject.FindGameObjectsWithTag("Ingredient")) Object.Destroy(ingredient);
        Transform player = Game.Player.transform;
        player.position = new Vector3(playerX, 0.6f, 0);
        return player;
    }

    [Fact]
    public void J12_a_killed_enemy_stops_drops_its_pocket_and_goes_once()
    {
        QuietNight(-40);
        Enemy enemy = Spawn(0, 30);
        // Placed on the enemy, so it reaches the enemy's Pocket child within 0.2 s.
        Transform flour = Object.Instantiate(GameMaster.instance.Ingredients[0], new Vector3(30, 0.6f, 0), Quaternion.identity);
        Game.Run(0.2f);
        Assert.Same(enemy.transform.Find("Pocket"), flour.parent);
        enemy.DamageEnemy(100);
        // A second kill must add nothing, which the Single DieLiquid check below proves.
        enemy.DamageEnemy(100);
        Assert.True(enemy.enemyStats.Killed);
        Assert.True(enemy.GetComponent<EnemyAI>().stopMoving);
        Assert.Null(flour.parent);
        Assert.Single(GameObject.FindGameObjectsWithTag("Untagged"), o => o.name == "DieLiquid(Clone)");
        Game.Run(1.1f);
        Assert.True(enemy == null);

        // Enemy kind 1 explodes when killed.
        Enemy little = Spawn(1, 31);
        little.DamageEnemy(100);
        Assert.NotNull(GameObject.Find("Explosion(Clone)"));
    }

    [Fact]
    public void An_attacking_enemy_laughs_and_throws_what_its_weapon_slot_holds()
    {
        // The player two units from the enemy puts it in attack range at once.
        Transform player = QuietNight(28);
        Enemy enemy = Spawn(0, 30);
        Rigidbody2D bottle = enemy.transform.Find("WeaponSlot").GetComponentInChildren<Rigidbody2D>();
        Game.Run(0.5f);
        Assert.True(enemy.GetComponent<EnemyAI>().attack);
        Assert.StartsWith("laugh", enemy.GetComponent<AudioSource>().played.Single().name);
        Assert.False(bottle.isKinematic);
        // The bottle leaves the weapon slot as a free body thrown with x speed above 5.
        Assert.True(bottle.velocity.x > 5);
    }

    [Fact]
    public void Spawning_keeps_to_the_caps_and_the_named_ingredient_spawns()
    {
        Game.Night(enemies: false);
        GameMaster gm = GameMaster.instance;
        gm.maxEnemiesOnMap = 2;
        // Five requests under a cap of 2 leave two enemies, and the mixed spawn call below adds
        // none.
        for (int i = 0; i < 5; i++) gm.SpawnEnemy();
        Assert.Equal(2, GameObject.FindGameObjectsWithTag("Enemy").Length);
        gm.SpawnEnemyOrIngredient();
        Assert.Equal(2, GameObject.FindGameObjectsWithTag("Enemy").Length);

        int Flour() => GameObject.FindGameObjectsWithTag("Ingredient").Count(i => i.name == "Flour(Clone)");
        int flour = Flour();
        // A cap of the current count + 1 lets only one of the two spawn calls add an ingredient;
        // the flour check shows that one is flour.
        gm.maxIngredientsOnMap = GameObject.FindGameObjectsWithTag("Ingredient").Length + 1;
        gm.SpawnIngredientOnRandomPoint();
        gm.SpawnIngredient();
        Assert.Equal(gm.maxIngredientsOnMap, GameObject.FindGameObjectsWithTag("Ingredient").Length);
        Assert.Equal(flour + 1, Flour());

        Transform point = Game.Find("EnemySpawnPoint").transform;
        for (int i = 0; i < 4; i++) gm.SpawnLittleEnemy(point);
        GameObject little = GameObject.Find("LittleEnemy(Clone)");
        // Little enemies start shrunk below 0.1 and grow to full scale within 0.5 s.
        Assert.True(little.transform.localScale.x < 0.1f);
        Game.Run(0.5f);
        Assert.Equal(Vector3.one, little.transform.localScale);
    }

    [Fact]
    public void An_enemy_that_runs_at_a_standing_player_stops_against_it_and_hits_it()
    {
        Transform player = QuietNight(-10);
        Enemy enemy = Spawn(0, -20);
        Game.Run(2);
        // The enemy runs from -20 at the player at -10 and stops about 0.6 short of its centre, so
        // the bodies push against each other rather than pass.
        Assert.InRange(player.position.x - enemy.transform.position.x, 0.55f, 0.65f);
        Assert.True(player.GetComponent<Player>().playerStats.Health < 100);
    }

    [Fact]
    public void J13_an_enemy_fetches_the_nearest_free_ingredient_and_takes_it_to_its_bakery()
    {
        QuietNight(-40);
        Enemy enemy = Spawn(0, 10);
        Object.Destroy(Game.Find("Musician"));
        // Eggs at x = 16 are 6 units from the enemy and the other ingredient at -10 is 20 away, so
        // the eggs are the nearest.
        Object.Instantiate(GameMaster.instance.Ingredients[1], new Vector3(16, 0.3f, 0), Quaternion.identity);
        Object.Instantiate(GameMaster.instance.Ingredients[2], new Vector3(-10, 0.3f, 0), Quaternion.identity);
        Game.Run(3);
        // Once carrying, it heads toward the player at -40 without attacking.
        Assert.Same(Game.Player.transform, enemy.GetComponent<EnemyAI>().target);
        Assert.False(enemy.GetComponent<EnemyAI>().attack);
        Assert.Equal(1, enemy.GetComponent<Pocket>().itemsCount);
        Assert.Equal("Eggs(Clone)", enemy.GetComponent<Pocket>().pocket.GetChild(0).name);
        Game.Run(5);
        Assert.Equal(1, GameStats.instance.Get("collectedIngredients"));
    }

    [Fact]
    public void An_enemy_still_takes_a_free_ingredient_after_a_minute_of_night()
    {
        QuietNight(-40);
        Enemy enemy = Spawn(0, 10);
        Game.Run(60);
        // Placed six units to the enemy's right, to check that a minute of night does not stop
        // fetching.
        Object.Instantiate(GameMaster.instance.Ingredients[1], enemy.transform.position + new Vector3(6, -0.3f, 0), Quaternion.identity);
        Game.Run(5);
        Assert.Equal(1, enemy.GetComponent<Pocket>().itemsCount);
    }

    [Fact]
    public void A_clock_in_an_enemys_way_does_not_stop_it()
    {
        QuietNight(-40);
        Enemy enemy = Spawn(0, 10);
        // The clock stands between the enemy at 10 and the eggs at 14.
        Object.Instantiate(GameMaster.instance.Clocks[0], new Vector3(12, 0.8f, 0), Quaternion.identity);
        Object.Instantiate(GameMaster.instance.Ingredients[1], new Vector3(14, 0.3f, 0), Quaternion.identity);
        Game.Run(2);
        Assert.Equal(1, enemy.GetComponent<Pocket>().itemsCount);
    }

    [Fact]
    public void An_ally_hunts_enemies()
    {
        QuietNight(-40);
        GameMaster.instance.BakeAlly();
        EnemyAI ally = GameObject.FindGameObjectWithTag("Ally").GetComponent<EnemyAI>();
        Enemy enemy = Spawn(0, -19);
        Game.Run(0.1f);
        Assert.Same(enemy.transform, ally.target);
        Assert.True(ally.attack);
    }

    [Fact]
    public void An_enemy_jumps_at_an_obstacle()
    {
        QuietNight(-40);
        Enemy enemy = Spawn(0, -12);
        // The obstacle sits between the enemy at -12 and the eggs at -19.
        Game.Find("Obstacle").transform.position = new Vector3(-15, 0.4f, 0);
        Object.Instantiate(GameMaster.instance.Ingredients[1], new Vector3(-19, 0.3f, 0), Quaternion.identity);
        float top = 0;
        // 120 frames of 1/60 s, two seconds in all, keeping the highest y reached, which only a
        // jump lifts above 1.5.
        for (int i = 0; i < 120; i++) { Game.Run(1 / 60f); top = Mathf.Max(top, enemy.transform.position.y); }
        Assert.True(top > 1.5f);
    }

    [Fact]
    public void J14_the_musician_follows_the_instrument_jumps_obstacles_and_stops_for_good()
    {
        QuietNight(-40);
        MusicianAI musician = Game.Get<MusicianAI>("Musician");
        Game.Find("Obstacle").transform.position = new Vector3(18, 0.4f, 0);
        float top = 0;
        for (int i = 0; i < 180; i++) { Game.Run(1 / 60f); top = Mathf.Max(top, musician.transform.position.y); }
        Assert.Same(GameObject.FindGameObjectWithTag("Instrument").transform, musician.target);
        Assert.True(top > 1.5f);
        // Passing x = 17 means it got past the obstacle moved to 18.
        Assert.True(musician.transform.position.x > 17);
        // Setting stopMoving must clear both target and path within a second.
        musician.stopMoving = true;
        Game.Run(1);
        Assert.Null(musician.target);
        Assert.Null(musician.path);
    }
}
