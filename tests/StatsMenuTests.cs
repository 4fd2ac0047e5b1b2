/*
 * Tests what carries over between runs and the menus around the night. This covers stats loaded
 * from PlayerPrefs at scene start and saved on quit, achievements and their pop-ups, the pause
 * menu's panels, restart and reset, the music player and the touch joysticks. Popups reads the
 * children of SpecialMessageCanvas, where each earned achievement shows its message. Tests that
 * change PlayerPrefs call Game.Reload afterwards, because the values are read when a scene starts.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StatsMenuTests
{
    static Transform Popups => Game.Find("SpecialMessageCanvas").transform;

    [Fact]
    public void J18_stats_load_at_start_earn_their_achievement_once_and_are_saved_on_quit()
    {
        Game.New();
        Assert.Equal(0, GameStats.instance.Get("jumpsCount"));
        // The value is set between the two scenes and then reloaded, so GameStats starts this
        // scene at 1000 jumps.
        PlayerPrefs.SetInt("jumpsCount", 1000);
        Game.Reload();
        Game.Tap("Cancel");
        Game.Run(1);
        Game.Tap("Jump");
        Game.Run(0.1f);
        Assert.Equal(1001, GameStats.instance.Get("jumpsCount"));
        // The 1001st jump earns Jumper and nothing else: one pop-up, its PlayerPrefs flag set to 1
        // and one achievement sound.
        Assert.Equal(new[] { "Jumper" }, Popups.Cast<Transform>().Select(p => p.GetChild(0).GetComponent<Text>().text));
        Assert.Equal(1, PlayerPrefs.GetInt("GM_Jumper"));
        Assert.Equal("achievementSound", Game.Get<AudioSource>("GM").played.Single().name);
        Game.Run(8.5f);
        Assert.Equal(0, Popups.childCount);

        Game.Tap("R");
        Assert.Equal("Runner", Popups.GetChild(0).GetChild(0).GetComponent<Text>().text);
        GameMaster.instance.ExitGame();
        Assert.True(Engine.quit);
        // ExitGame quits the engine and saves PlayerPrefs, which the file backend writes as
        // key=value lines.
        Assert.Contains("jumpsCount=1001", File.ReadAllLines(System.Environment.GetEnvironmentVariable("PLAYERPREFS_FILE")));
    }

    [Fact]
    public void Distance_is_measured_from_where_the_player_starts()
    {
        Game.New();
        Object.Instantiate(GameMaster.instance.playerPrefab, new Vector3(10, 0.6f, 0), Quaternion.identity);
        Game.Run(0.1f);
        // The player starts at x 10 and ends near 49.2 after 5 seconds of walking. The 39.2
        // travelled is counted as 39, so distance is measured from the start point, not from 0.
        Assert.Equal(0, GameStats.instance.Get("distanceTravelled"));
        Input.SetAxis("Horizontal", 1);
        Game.Run(5);
        Assert.Equal(49.2f, Game.Player.transform.position.x, 1);
        Assert.Equal(39, GameStats.instance.Get("distanceTravelled"));
    }

    [Fact]
    public void The_achievements_panel_lists_each_achievement_locked_or_unlocked_and_reset_locks_them()
    {
        Game.Night();
        // R earns Runner, then Cancel opens the menu from which the achievements panel is built.
        Game.Tap("R");
        Game.Tap("Cancel");
        Game.Get<Menu>("GM").Achievements();
        Transform general = Game.Find("GuiCanvas/Menu/Achievements/Mask/General").transform;
        Assert.Equal(9, general.childCount);
        Transform runner = general.Cast<Transform>().Single(a => a.GetChild(0).GetComponent<Text>().text == "Runner");
        Assert.Equal("unlocked", runner.GetChild(2).GetComponent<Image>().sprite.name);
        Assert.Equal(8, general.Cast<Transform>().Count(a => a.GetChild(2).GetComponent<Image>().sprite.name == "locked"));

        AchievementManager.instance.ResetAchievements();
        Assert.Equal(0, PlayerPrefs.GetInt("GM_Runner"));
        Game.Get<Menu>("GM").Achievements();
        // Unity destroys objects at the end of the frame, so the rebuilt panel is counted only
        // after a run. A count of 9 again shows the old entries were replaced rather than added
        // to.
        Game.Run(0.1f);
        Assert.Equal(9, general.childCount);
        Assert.All(general.Cast<Transform>(), a => Assert.Equal("locked", a.GetChild(2).GetComponent<Image>().sprite.name));
    }

    [Fact]
    public void J19_Cancel_opens_the_menu_and_pauses_and_its_panels_show_one_at_a_time()
    {
        Game.Night();
        Game.Tap("Cancel");
        Assert.NotNull(Game.Find("GuiCanvas/Menu"));
        Assert.Equal(0f, Time.timeScale);
        Menu menu = Game.Get<Menu>("GM");
        menu.Settings();
        menu.Credits();
        Assert.Null(Game.Find("GuiCanvas/Menu/Settings"));
        Assert.NotNull(Game.Find("GuiCanvas/Menu/Credits"));
        menu.Quit();
        Assert.Null(Game.Find("GuiCanvas/Menu/Credits"));
        Assert.NotNull(Game.Find("GuiCanvas/Menu/QuitPrompt"));
        // A second Cancel closes the whole menu, quit prompt included, and resumes time.
        Game.Tap("Cancel");
        Assert.Null(Game.Find("GuiCanvas/Menu"));
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void Restart_reloads_the_level_and_reset_clears_the_player_prefs()
    {
        Game.Night();
        Game.Run(3);
        GameMaster first = GameMaster.instance;
        Game.Tap("Cancel");
        // Restart is called on the old master while the game is paused. The new scene must put the
        // time scale back to 1 and start the story again.
        first.Restart();
        Assert.NotSame(first, GameMaster.instance);
        Assert.True(first == null);
        Assert.Equal(1f, Time.timeScale);
        Assert.NotNull(Game.Find("GuiCanvas/Story"));
        Assert.Null(Game.Player);
        Game.Run(1);
        Assert.True(Game.Find("StartGamePoint").transform.position.y < 16);

        PlayerPrefs.SetInt("playerHighScore", 4);
        PlayerPrefs.Save();
        // Reset clears both the saved value and the in-memory GameStats copy, and both are
        // checked.
        GameMaster.instance.ResetPlayerPrefs();
        Assert.Equal(0, PlayerPrefs.GetInt("playerHighScore"));
        Assert.Equal(0, GameStats.instance.Get("playerHighScore"));

        GameMaster.instance.UnPause();
        Assert.NotNull(Game.Find("GuiCanvas/Play"));
        Assert.Null(Game.Find("GuiCanvas/Story"));
        var console = new StringWriter();
        System.Console.SetOut(console);
        // OpenUrl writes a window.open call to standard output. The test therefore captures
        // Console output and then puts a fresh standard-output writer back.
        GameMaster.instance.OpenUrl();
        System.Console.SetOut(new StreamWriter(System.Console.OpenStandardOutput()) { AutoFlush = true });
        Assert.Contains("window.open('http://www.game-page.example'", console.ToString());
    }

    [Fact]
    public void J20_play_goes_through_the_clips_in_order_and_playRandom_never_repeats()
    {
        Game.New();
        AudioSource camera = Game.Get<AudioSource>("Main Camera/AudioSource");
        // play() goes through the clips in list order and wraps back to the first night clip after
        // the last.
        MusicPlayer.instance.StartCoroutine(MusicPlayer.instance.play());
        Game.Run(10);
        Assert.Equal(new[] { "storyMusic", "night1", "night2", "night3", "night1" }, camera.played.Select(c => c.name));

        Game.Night();
        camera = Game.Get<AudioSource>("Main Camera/AudioSource");
        Game.Run(60);
        // The first clip, the one the scene began with, is left out. The rest come from random
        // play, and no clip may repeat its neighbour.
        var random = camera.played.Skip(1).Select(c => c.name).ToList();
        Assert.True(random.Count > 15);
        Assert.All(random.Zip(random.Skip(1)), pair => Assert.NotEqual(pair.First, pair.Second));

        Monster.instance.Growl();
        AudioSource growl = Monster.instance.GetComponent<AudioSource>();
        Assert.StartsWith("growl", growl.clip.name);
        Assert.InRange(growl.pitch, 0.7f, 1.2f);
    }

    [Fact]
    public void J21_the_first_stick_moves_the_player_and_the_second_aims_and_swings()
    {
        Game.Night(enemies: false, touch: true);
        Transform player = Game.Player.transform;
        player.position = new Vector3(30, 0.6f, 0);
        Game.Run(0.5f);
        Game.Get<CNJoystick>("CNJoystick").Touch(1, 0);
        Game.Run(0.5f);
        Game.Get<CNJoystick>("CNJoystick").Touch(0, 0);
        // Half a second at full right on the first stick moves the player about 5 units from x 30.
        Assert.InRange(player.position.x, 34, 36);

        // Pushing the second stick left and up turns the arm left and, with no weapon held, swings
        // the attack arm.
        Game.Get<CNJoystick>("CNJoystick2").Touch(-1, 0.5f);
        Game.Run(0.5f);
        Assert.False(player.Find("Arm").GetComponent<ArmRotation>().armRight);
        Assert.True(player.Find("AttackArm").GetComponent<AudioSource>().played.Count >= 1);

        Object.Instantiate(UpgradeManager.instance.Upgrades[2], player.position, Quaternion.identity);
        Game.Run(1);
        Weapon gun = player.GetComponentInChildren<Weapon>();
        // With the tommy gun (Upgrades index 2), the same held stick fires.
        Assert.Contains(gun.GetComponent<AudioSource>().played, c => c.name == "shootSound");

        Object.Instantiate(UpgradeManager.instance.Upgrades[0], player.position, Quaternion.identity);
        Game.Run(1);
        Game.Get<CNJoystick>("CNJoystick2").Touch(0, 0);
        Game.Get<CNJoystick>("CNJoystick2").Touch(1, 0);
        Game.Run(1);
        Assert.Equal(2, player.GetComponentInChildren<Weapon>().GetComponent<AudioSource>().played.Count);
    }
}
