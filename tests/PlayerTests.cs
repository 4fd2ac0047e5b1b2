/*
 * Tests the player in a night with no enemy spawns: walking, crouching, jumping, the ladder, the
 * cart, aiming, the camera and backgrounds, dying and respawning, and the clock, building, flat
 * and door triggers. PlayerAt puts the player at a point and runs half a second, so it has settled
 * and set off what lies there before the test acts. Movement comes from Input axes, which stay set
 * until set again.
 */
using UnityEngine;
using Xunit;

public class PlayerTests
{
    /// <summary>
    /// Starts a night with maxEnemiesOnMap at -1, so no enemy gets in the way, and moves the player
    /// to (x, y). The 0.5-second run lets it land and touch the triggers at that spot.
    /// </summary>
    static Transform PlayerAt(float x, float y)
    {
        Game.Night(enemies: false);
        Transform player = Game.Player.transform;
        player.position = new Vector3(x, y, 0);
        Game.Run(0.5f);
        return player;
    }

    [Fact]
    public void J03_player_walks_both_ways_facing_the_way_walked_and_jumps_only_from_the_ground()
    {
        Transform player = PlayerAt(0, 1);
        Transform sprite = player.Find("PlayerSprite");
        Assert.Equal(0.6f, player.position.y, 1);
        Input.SetAxis("Horizontal", 1);
        Game.Run(0.5f);
        // Half a second at full right covers 4.5 to 5.5 units, roughly 10 units a second.
        Assert.InRange(player.position.x, 4.5f, 5.5f);
        Assert.True(sprite.localScale.x > 0);
        Input.SetAxis("Horizontal", -1);
        Game.Run(0.2f);
        Assert.True(sprite.localScale.x < 0);
        Input.SetAxis("Horizontal", 0);

        Game.Tap("Jump");
        Game.Run(0.2f);
        Assert.True(player.position.y > 1.5f);
        // The second jump is pressed while the player is still in the air, so it must do nothing.
        // A jumps stat of 1 shows that only the first one counted.
        Game.Tap("Jump");
        Game.Run(2);
        Assert.Equal(0.6f, player.position.y, 1);
        Assert.Equal(1, GameStats.instance.Get("jumpsCount"));
    }

    [Fact]
    public void Crouching_walks_slower_and_stays_down_under_a_low_ceiling()
    {
        Transform player = PlayerAt(-42, 1);
        var ceiling = new GameObject("Low") { layer = LayerMask.NameToLayer("Ground") };
        ceiling.transform.position = new Vector3(-38, 1.5f, 0);
        ceiling.AddComponent<BoxCollider2D>().size = new Vector2(4, 0.5f);
        Input.Press("LeftControl");
        Input.SetAxis("Horizontal", 1);
        Game.Run(1);
        // Crouched, one second covers 3.4 to 3.8 units, about a third of walking speed.
        Assert.InRange(player.position.x, -42 + 3.4f, -42 + 3.8f);
        Input.Release("LeftControl");
        Game.Run(0.5f);
        // Control is released at about x -38.4, under the box that spans x -40 to -36. The player
        // stays crouched, so half a second adds only about 1.7 units.
        Assert.InRange(player.position.x, -42 + 5.1f, -42 + 5.7f);
        Game.Run(0.5f);
        // By now the player is past the box's right edge at -36.
        Assert.True(player.position.x > -36 + 2);
    }

    [Fact]
    public void The_ladder_is_climbed_up_and_down_and_jumped_off()
    {
        Transform player = PlayerAt(-46, 1);
        Input.SetAxis("Vertical", 1);
        Game.Run(0.3f);
        Assert.True(player.position.y > 2.5f);
        Input.SetAxis("Vertical", -1);
        Game.Run(0.1f);
        float y = player.position.y;
        Game.Run(0.1f);
        Assert.True(player.position.y < y);
        Input.SetAxis("Vertical", 0);
        Input.SetAxis("Horizontal", 1);
        Game.Tap("Jump");
        Game.Run(0.1f);
        // A jump off the ladder with right held gives an upward speed above 2 and carries the
        // player past x -40 within 1.5 seconds.
        Assert.True(player.GetComponent<Rigidbody2D>().velocity.y > 2);
        Game.Run(1.5f);
        Assert.True(player.position.x > -40);
    }

    [Fact]
    public void The_player_rides_a_cart_and_dies_below_minus_15()
    {
        Transform player = PlayerAt(20, 2);
        Object.Destroy(Game.Find("Musician"));
        var cart = Object.Instantiate(UpgradeManager.instance.Upgrades[1], new Vector3(20, 0.3f, 0), Quaternion.identity);
        Game.Run(0.5f);
        cart.GetComponent<Rigidbody2D>().velocity = new Vector2(4, 0);
        Game.Run(1.2f);
        // The cart is Upgrades index 1, and it is pushed at 4 units a second. It carries the
        // player about 2 units right in 1.2 seconds, riding at a height near 1.2.
        Assert.InRange(player.position.x, 21.6f, 22.4f);
        Assert.InRange(player.position.y, 1.1f, 1.3f);

        player.position = new Vector3(0, -16, 0);
        Game.Run(0.1f);
        Assert.True(player.GetComponent<Player>().playerStats.Killed);
    }

    [Fact]
    public void J04_the_arm_turns_toward_the_mouse_and_the_camera_follows_with_look_ahead()
    {
        Transform player = PlayerAt(0, 1);
        var arm = player.Find("Arm").GetComponent<ArmRotation>();
        // Aim maps the camera centre to screen (640, 360), so screen x 0 at that height is left of
        // the player. The arm therefore faces left and its x scale flips to -1.
        Input.mousePosition = new Vector3(0, 360, 0);
        Game.Run(0.1f);
        Assert.False(arm.armRight);
        Assert.Equal(-1, arm.transform.localScale.x);
        Game.Aim(arm.transform.position + new Vector3(0.5f, 3, 0));
        Game.Run(0.1f);
        Assert.True(arm.armRight);
        Assert.InRange(arm.transform.rotation.angleZ, 85, 90);

        Input.SetAxis("Horizontal", 1);
        Game.Run(2);
        Transform camera = Camera.main.transform;
        // After two seconds of walking right, the camera is past x 5 but at most 3 units ahead of
        // the player, and it keeps its depth of -10.
        Assert.InRange(camera.position.x, 5, player.position.x + 3);
        Assert.Equal(-10, camera.position.z, 1);

        // A camera started with no target finds the player and keeps its own depth.
        var follow = new GameObject("Follow").AddComponent<Camera2DFollow>();
        follow.transform.position = new Vector3(0, 1, -10);
        Game.Run(2);
        Assert.Same(player, follow.target);
        Assert.Equal(-10, follow.transform.position.z, 1);
    }

    [Fact]
    public void The_camera_finds_the_new_player_and_the_backgrounds_shift_with_it()
    {
        Transform player = PlayerAt(0, 1);
        Transform background = Camera.main.GetComponent<Parallaxing>().backgrounds[0];
        float x = background.position.x;
        // 100 damage kills the player. The 8 seconds cover the fade and the spawn delay, so by
        // then a new player exists and the camera has switched to it.
        player.GetComponent<Player>().DamagePlayer(100);
        Game.Run(8);
        Assert.NotSame(player, Camera.main.GetComponent<Camera2DFollow>().target);
        Assert.Same(Game.Player.transform, Camera.main.GetComponent<Camera2DFollow>().target);
        Input.SetAxis("Horizontal", 1);
        Game.Run(2);
        Assert.True(background.position.x > x + 0.5f);
    }

    [Fact]
    public void J11_a_dead_player_drops_everything_fades_and_comes_back_after_the_spawn_delay()
    {
        Transform player = PlayerAt(0, 1);
        var flour = Object.Instantiate(GameMaster.instance.Ingredients[0], player.position, Quaternion.identity);
        Game.Run(0.2f);
        Assert.Equal(1, player.GetComponent<Pocket>().itemsCount);
        player.GetComponent<Player>().DamagePlayer(60);
        // One hit of 60 does not kill. After the further hits the player is dead, the flour has
        // left the player's hierarchy and a DieLiquid effect has spawned.
        Assert.False(player.GetComponent<Player>().playerStats.Killed);
        player.GetComponent<Player>().DamagePlayer(60);
        player.GetComponent<Player>().DamagePlayer(60);
        Assert.True(player.GetComponent<Player>().playerStats.Killed);
        Assert.Null(flour.parent);
        Assert.NotNull(GameObject.Find("DieLiquid(Clone)"));
        Game.Run(0.5f);
        Assert.Null(player.GetComponent<Platformer2DUserControl>());
        Assert.True(player.localScale.x < 0.01f);
        Assert.Equal(0f, player.Find("PlayerSprite").GetComponent<SpriteRenderer>().color.r);
        Game.Run(0.6f);
        // Unity's == treats a destroyed object as null while the C# reference is still set, so
        // Assert.Null would not see it.
        Assert.True(player == null);
        Assert.Null(Game.Player);
        Game.Run(4);
        Assert.NotNull(Game.Player);
    }

    [Fact]
    public void J15_a_clock_adds_30_seconds_once_and_goes()
    {
        Transform player = PlayerAt(0, 1);
        // The display still reads 4:00 after the half-second settle, so it rounds partial seconds
        // up. Later, with about 1.6 seconds gone, 240 - 1.6 + 30 = 268.4 shows as 4:29.
        Assert.Equal("4:00 till morning", Game.Text("Hud/ShowTime"));
        var clock = Object.Instantiate(GameMaster.instance.Clocks[0], player.position + new Vector3(0.3f, 0, 0), Quaternion.identity);
        Game.Run(0.5f);
        Assert.Equal(1, GameStats.instance.Get("collectedClocks"));
        Assert.True(clock.localScale.x < 0.01f);
        player.position = clock.position;
        Game.Run(0.6f);
        Assert.Equal(1, GameStats.instance.Get("collectedClocks"));
        Assert.True(clock == null);
        Assert.Equal("4:29 till morning", Game.Text("Hud/ShowTime"));
    }

    [Fact]
    public void J16_a_building_hides_its_cover_and_windows_while_the_player_is_inside()
    {
        Transform player = PlayerAt(-30, 1);
        int windows = 1 << LayerMask.NameToLayer("Windows");
        SpriteRenderer cover = Game.Get<SpriteRenderer>("Building/BuildingCover");
        player.position = new Vector3(-38, 1, 0);
        Game.Run(0.5f);
        // Inside the building at x -38, the camera stops drawing the Windows layer and the cover
        // fades below 0.1 alpha. Back at -30, both return.
        Assert.Equal(0, Camera.main.cullingMask & windows);
        Assert.True(cover.color.a < 0.1f);
        player.position = new Vector3(-30, 1, 0);
        Game.Run(0.5f);
        Assert.Equal(windows, Camera.main.cullingMask & windows);
        Assert.True(cover.color.a > 0.9f);
    }

    [Fact]
    public void A_flat_lights_up_for_the_player_and_shows_its_windows_for_enemies()
    {
        Transform player = PlayerAt(30, 1);
        Transform flat = Game.Find("Flat").transform;
        Light lamp = flat.Find("Lamp/Lamp/LampLight").GetComponent<Light>();
        Assert.False(lamp.enabled);
        player.position = new Vector3(38, 1, 0);
        Game.Run(0.2f);
        Assert.True(lamp.enabled);
        Assert.False(flat.Find("Fog").gameObject.activeSelf);
        Assert.Equal("switchSound", flat.GetComponent<AudioSource>().played[0].name);
        player.position = new Vector3(30, 1, 0);
        Game.Run(0.2f);
        Assert.False(lamp.enabled);

        Assert.False(flat.Find("Windows").gameObject.activeSelf);
        Object.Instantiate(GameMaster.instance.Enemies[0], new Vector3(38, 1, 0), Quaternion.identity);
        Game.Run(0.1f);
        Assert.True(flat.Find("Windows").gameObject.activeSelf);
    }

    [Fact]
    public void Side_and_front_doors_open_for_the_player_and_close_after_3_seconds()
    {
        Transform player = PlayerAt(0, 1);
        GameObject sideCollider = Game.Find("SideDoor/doorCollider");
        Transform frontDoor = Game.Find("FrontDoor/door").transform;
        player.position = new Vector3(-4.8f, 0.6f, 0);
        Game.Run(0.5f);
        // At x -4.8 the side door's collider is turned off, and at x 4 the front door narrows to
        // 0.15 of its width. Three seconds later both are back.
        Assert.False(sideCollider.activeSelf);
        player.position = new Vector3(4, 0.6f, 0);
        Game.Run(0.5f);
        Assert.Equal(0.15f, frontDoor.localScale.x, 2);
        Game.Run(3);
        Assert.True(sideCollider.activeSelf);
        Assert.Equal(1f, frontDoor.localScale.x, 2);
    }
}
