/*
 * Checks the night's course, from the story intro through the countdown to the restart screen, and
 * the endings with the high score they keep. Each test builds its scene with Game.New or
 * Game.Night, which give it a PlayerPrefs file of its own. It then moves time with Game.Run or
 * Game.Tap and reads GameObjects by hierarchy path. The tests share statics such as Time, Input
 * and the GameMaster instance, which is why the assembly turns off parallel test runs.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class NightTests
{
    /// <summary>
    /// A property, not a field, so after a Reload or Restart it returns the new scene's GameMaster.
    /// </summary>
    static GameMaster Master => GameMaster.instance;

    [Fact]
    public void J01_story_pans_down_then_the_night_starts_below_y_5()
    {
        Game.New();
        Transform start = Game.Find("StartGamePoint").transform;
        AudioSource music = Game.Find("Main Camera/AudioSource").GetComponent<AudioSource>();
        Assert.NotNull(Game.Find("GuiCanvas/Story"));
        Assert.Equal("storyMusic", music.clip.name);
        Game.Run(1);
        // The start point pans down from y 16 at 0.16 units a second, so one second in it is at
        // 15.84.
        Assert.Equal(16 - 0.16f, start.position.y, 2);
        Assert.Null(Game.Player);

        // With 70 seconds in all the story has finished, so the player has spawned and the night
        // music and HUD are up.
        Game.Run(69);
        GameObject player = Game.Player;
        Assert.NotNull(player);
        Assert.Same(player.transform, Camera.main.GetComponent<Camera2DFollow>().target);
        Assert.Null(Game.Find("GuiCanvas/Story"));
        Assert.NotNull(Game.Find("GuiCanvas/Play/Hud"));
        Assert.StartsWith("night", music.clip.name);
        Assert.StartsWith("Search Ingredients", Game.Text("Hud/ShowMessage"));
    }

    [Fact]
    public void Cancel_starts_the_night_with_an_existing_player_and_spawns_every_3_to_6_seconds()
    {
        Game.New();
        GameObject existing = Object.Instantiate(Master.playerPrefab.gameObject, new Vector3(-4, 1, 0), Quaternion.identity);
        Game.Tap("Cancel");
        Assert.Single(GameObject.FindGameObjectsWithTag("Player"));
        Assert.Same(existing.transform, Camera.main.GetComponent<Camera2DFollow>().target);
        // Cancel spawns one enemy at once, and with the seed fixed at 1 exactly one more spawn
        // falls in the next 6.1 seconds.
        Assert.Equal(1, Master.spawnedEnemies);
        Game.Run(6.1f);
        Assert.Equal(2, Master.spawnedEnemies);
    }

    [Fact]
    public void J02_timer_counts_down_to_morning_then_shows_the_restart_screen_and_pauses()
    {
        Game.Night();
        // The countdown starts at 240 seconds. Runs of 1, 9, 20, 30, 150 and 35 seconds reach 10,
        // 30, 60, 210 and 245, which is past the end, so the restart screen is up and time has
        // stopped.
        Assert.Equal("4:00 till morning", Game.Text("Hud/ShowTime"));
        Game.Run(1);
        Assert.Equal("3:59 till morning", Game.Text("Hud/ShowTime"));
        Game.Run(9);
        Assert.Equal(10, GameStats.instance.Get("playedSeconds"));
        Assert.Empty(GameObject.FindGameObjectsWithTag("Clock"));
        Game.Run(20);
        Assert.Single(GameObject.FindGameObjectsWithTag("Clock"));
        Assert.Equal("You are losing! Your bakery need more Ingredients.", Game.Text("Hud/ShowMessage"));
        Game.Run(30);
        Assert.Equal("Find a Clock to get time bonus", Game.Text("Hud/ShowMessage"));
        Game.Run(150);
        Assert.Equal("30 seconds left till morning. Hurry up!", Game.Text("Hud/ShowMessage"));
        Game.Run(35);
        Assert.NotNull(Game.Find("GuiCanvas/Restart"));
        Assert.Null(Game.Find("GuiCanvas/Play"));
        Assert.Equal(0f, Time.timeScale);
    }

    // Ends the night at once with the given counts and a high score kept in PlayerPrefs.
    static void EndNight(int donuts, int paczkis, int highScore)
    {
        Game.New();
        PlayerPrefs.SetInt("playerHighScore", highScore);
        Game.Reload();
        // A zero countdown set before Cancel ends the night as soon as it starts. The counts are
        // set after that, and the 4-second run lets the end screen appear with them.
        Master.gameCountdown = 0;
        Game.Tap("Cancel");
        Master.bakedDonuts = donuts;
        Master.bakedEnemies = paczkis;
        Game.Run(4);
    }

    [Theory]
    [InlineData(3, 1, 2, "Donuts win!", "Super", true)]
    [InlineData(3, 1, 5, "Donuts win!", "Good", false)]
    [InlineData(2, 2, 5, "Donuts draws!", "Good", false)]
    [InlineData(1, 2, 5, "Donuts lost!", "Bad", false)]
    [InlineData(0, 2, 5, "Donuts lost!", "Bad", false)]
    public void The_nights_endings_and_the_high_score_kept_only_when_beaten(int donuts, int paczkis, int highScore, string status, string message, bool newScore)
    {
        EndNight(donuts, paczkis, highScore);
        Assert.Equal(status, Game.Text("GameStatus"));
        Assert.Equal(donuts.ToString(), Game.Text("GuiCanvas/Restart/Stats/Donuts"));
        Assert.Equal(paczkis.ToString(), Game.Text("GuiCanvas/Restart/Stats/Paczkis"));
        Assert.NotEmpty(Game.Text("GuiCanvas/Restart/Message/" + message + "/Text"));
        Assert.Equal(new[] { message }, new[] { "Super", "Good", "Bad" }.Where(m => Game.Find("GuiCanvas/Restart/Message/" + m) != null));
        Assert.Equal(newScore, Game.Find("GuiCanvas/Restart/Stats/NewHighScore") != null);
        Master.Restart();
        // Only a beaten high score is stored: 3 donuts against 2 makes it 3, while against 5 it
        // stays 5.
        Assert.Equal(newScore ? donuts : highScore, GameStats.instance.Get("playerHighScore"));
    }

    [Fact]
    public void The_restart_screen_shows_when_the_night_ends_with_no_player()
    {
        Game.New();
        // A one-second countdown and spawn delay keep the test short, and 1.5 seconds is enough
        // for the player to spawn.
        Master.gameCountdown = 1;
        Master.playerSpawnDelay = 1;
        Game.Tap("Cancel");
        Game.Run(1.5f);
        Game.Player.GetComponent<Player>().DamagePlayer(100);
        Game.Run(5);
        Assert.Null(Game.Player);
        Assert.Equal("Donuts draws!", Game.Text("GameStatus"));
        Assert.Equal(0f, Time.timeScale);
        // The time scale is 0, so ten more seconds bring no respawn.
        Game.Run(10);
        Assert.Null(Game.Player);
    }
}
