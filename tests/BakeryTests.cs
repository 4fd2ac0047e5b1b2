/*
 * Checks the bakery loop through the Game helpers. Ingredients a player touches go into its
 * Pocket, leave it at a bakery's Warehouse, and become donuts there, or paczkis at the bakery
 * reached at x = 25. Upgrades unlock at set donut counts. Each test opens a night with Game.Night,
 * with enemies off, places the player by x and advances time with Game.Run so scripts and physics
 * act before the asserts.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class BakeryTests
{
    /// <summary>
    /// Indexes follow GameMaster.Ingredients; the clone names asserted in these tests show 0 as
    /// flour and 1 as eggs.
    /// </summary>
    static Transform Spawn(int ingredient, Vector3 at) => Object.Instantiate(GameMaster.instance.Ingredients[ingredient], at, Quaternion.identity);

    // A player at x with one of each given ingredient in its pocket.
    static Transform PlayerWith(float x, params int[] ingredients)
    {
        Game.Night(enemies: false);
        Transform player = Game.Player.transform;
        player.position = new Vector3(x, 0.6f, 0);
        foreach (int i in ingredients) player.GetComponent<Pocket>().AddItem(Spawn(i, player.position));
        Game.Run(0.1f);
        return player;
    }

    /// <summary>
    /// Each stored ingredient is one child of the bakery's Warehouse, so the child count is the
    /// stock.
    /// </summary>
    static int Warehouse(string bakery) => Game.Find(bakery + "/Warehouse").transform.childCount;

    [Fact]
    public void J05_a_touched_ingredient_goes_into_the_pocket_and_the_bakery_takes_it()
    {
        Transform player = PlayerWith(0);
        // Placed 0.3 to the right of the player, so the flour starts overlapping it and is picked
        // up by contact alone.
        Transform flour = Spawn(0, player.position + new Vector3(0.3f, 0, 0));
        Game.Run(0.1f);
        Pocket pocket = player.GetComponent<Pocket>();
        Assert.Equal(1, pocket.itemsCount);
        Assert.Same(pocket.pocket, flour.parent);
        Assert.Equal(LayerMask.NameToLayer("Pocket"), flour.gameObject.layer);

        player.position = new Vector3(-25, 0.6f, 0);
        Game.Run(0.1f);
        Assert.Equal(0, pocket.itemsCount);
        Assert.Equal(1, Warehouse("DonutsBakery"));
        Assert.Equal(1, GameStats.instance.Get("collectedIngredients"));
        Game.Run(2);
        // Compared with == rather than Assert.Null, because UnityEngine.Object's equality treats a
        // destroyed object as null while the C# reference stays set.
        Assert.True(flour == null);
    }

    [Fact]
    public void The_pocket_holds_four_ingredients_chained_and_nothing_else()
    {
        // Five ingredients are offered and only four are kept, so the fifth shows the limit.
        Transform player = PlayerWith(0, 0, 1, 2, 3, 4);
        Pocket pocket = player.GetComponent<Pocket>();
        Assert.Equal(4, pocket.itemsCount);
        var joints = pocket.pocket.GetComponentsInChildren<HingeJoint2D>();
        // The chain runs from the pocket's own body to the first item, then from each item to the
        // next.
        Assert.Same(pocket.pocket.GetComponent<Rigidbody2D>(), joints[0].connectedBody);
        Assert.Same(joints[0].GetComponent<Rigidbody2D>(), joints[1].connectedBody);
        pocket.AddItem(Object.Instantiate(GameMaster.instance.Clocks[0]));
        Assert.Equal(4, pocket.itemsCount);
        // x = -20 is short of the donuts bakery used at -25, so the items stay in the pocket and
        // hang for a second.
        player.position = new Vector3(-20, 0.6f, 0);
        Game.Run(1);
        Assert.Equal(pocket.pocket.position, pocket.pocket.GetChild(0).position);
        // Each link hangs 0.5 above the one before it.
        Assert.Equal(pocket.pocket.GetChild(0).position + new Vector3(0, 0.5f, 0), pocket.pocket.GetChild(1).position);
    }

    [Fact]
    public void J06_the_donuts_bakery_bakes_every_10_seconds_with_the_recipe_in_stock()
    {
        PlayerWith(-25, 0, 1, 2, 3);
        Transform player = Game.Player.transform;
        // PlayerWith already ran 0.1 s at x = -25, so the four items are in the warehouse and the
        // pocket is empty. The fifth item therefore fits, and after 0.5 s the stock is 0 to 4,
        // which makes 5.
        player.GetComponent<Pocket>().AddItem(Spawn(4, player.position));
        Game.Run(0.5f);
        Assert.Equal(5, Warehouse("DonutsBakery"));
        // Ten more seconds make one bake cycle; the second Run checks that baking repeats.
        Game.Run(10);
        Assert.Equal(1, GameMaster.instance.bakedDonuts);
        Assert.Equal("1", Game.Text("Hud/Donuts"));
        Assert.Equal(1, GameStats.instance.Get("bakedDonuts"));
        Assert.True(Game.Get<ParticleSystem>("DonutsBakery/HouseSmoke").enableEmission);
        Assert.Equal("Yes yes yes! Lets make Donuts!", Game.Text("Hud/ShowMessage"));
        Game.Run(10);
        Assert.Equal(2, GameMaster.instance.bakedDonuts);
    }

    [Fact]
    public void Short_of_an_ingredient_the_donuts_bakery_shows_its_icon_and_it_spawns()
    {
        PlayerWith(-25, 1, 2, 3, 4);
        // The cap is raised so the missing flour is not stopped from spawning.
        GameMaster.instance.maxIngredientsOnMap = 100;
        int flourBefore = GameObject.FindGameObjectsWithTag("Ingredient").Count(i => i.name == "Flour(Clone)");
        Game.Run(10);
        Assert.Equal(0, GameMaster.instance.bakedDonuts);
        Assert.NotNull(Game.Find("Hud/BakeryInfo"));
        // Only the missing ingredient's icon is lit; eggs are in stock.
        Assert.True(Game.Get<UnityEngine.UI.Image>("Hud/BakeryInfo/Flour").enabled);
        Assert.False(Game.Get<UnityEngine.UI.Image>("Hud/BakeryInfo/Eggs").enabled);
        Assert.True(GameObject.FindGameObjectsWithTag("Ingredient").Count(i => i.name == "Flour(Clone)") > flourBefore);
        Game.Run(5.1f);
        Assert.Null(Game.Find("Hud/BakeryInfo"));
    }

    [Fact]
    public void The_paczkis_bakery_bakes_for_the_other_side()
    {
        PlayerWith(25, 0, 1, 2, 3);
        Transform player = Game.Player.transform;
        player.GetComponent<Pocket>().AddItem(Spawn(4, player.position));
        // One run of 10.5 s covers the delivery and a full ten-second bake.
        Game.Run(10.5f);
        Assert.Equal(1, GameMaster.instance.bakedEnemies);
        Assert.Equal("1", Game.Text("Hud/Paczkis"));
        Assert.Equal(0, GameMaster.instance.bakedDonuts);
    }

    [Fact]
    public void J07_upgrades_appear_at_3_5_11_and_18_donuts_with_a_message_that_goes()
    {
        Game.Night(enemies: false);
        Transform messages = Game.Find("SpecialMessageCanvas").transform;
        Vector3 spawn = Game.Find("UpgradesSpawnPoint").transform.position;
        // BakedDonut is called directly, skipping baking, to reach the three-donut threshold at
        // once.
        for (int i = 0; i < 3; i++) GameMaster.instance.BakedDonut();
        Transform revolver = GameObject.Find("Revolver(Clone)").transform;
        Assert.Equal(spawn, revolver.position);
        Assert.Equal(1, messages.childCount);
        Assert.Equal("Revolver", messages.GetChild(0).GetChild(0).GetComponent<UnityEngine.UI.Text>().text);
        Game.Run(8.5f);
        Assert.Equal(0, messages.childCount);
        // Fifteen more calls bring the total to 18, passing 5, 11 and 18, so three more upgrades
        // and messages appear in that order.
        for (int i = 3; i < 18; i++) GameMaster.instance.BakedDonut();
        Assert.NotNull(GameObject.Find("Cart(Clone)"));
        Assert.NotNull(GameObject.Find("TommyGun(Clone)"));
        Assert.NotNull(GameObject.Find("Ally(Clone)"));
        Assert.Equal(new[] { "Cart", "Tommy Gun", "Ally" }, messages.Cast<Transform>().Select(m => m.GetChild(0).GetComponent<UnityEngine.UI.Text>().text));

        // The ally from the 18-donut upgrade plus this one make two.
        GameMaster.instance.BakeAlly();
        Assert.Equal(2, GameObject.FindGameObjectsWithTag("Ally").Length);
    }

    [Fact]
    public void J17_the_cart_collects_ingredients_rattles_while_moving_and_empties_in_a_bakery()
    {
        Game.Night(enemies: false);
        Transform cart = Object.Instantiate(UpgradeManager.instance.Upgrades[1], Game.Find("UpgradesSpawnPoint").transform.position, Quaternion.identity);
        // One unit above the cart, so the flour falls into it.
        Spawn(0, cart.position + Vector3.up);
        Game.Run(0.5f);
        Assert.Equal(1, cart.GetComponent<Pocket>().itemsCount);
        AudioSource sound = cart.GetComponent<AudioSource>();
        Assert.Empty(sound.played);
        // The player starts two units to the right and walks left into the cart, pushing it for
        // four seconds.
        Game.Player.transform.position = cart.position + new Vector3(2, 0, 0);
        Input.SetAxis("Horizontal", -1);
        Game.Run(4);
        Assert.True(sound.played.Count > 2);
        Assert.Equal(0, cart.GetComponent<Pocket>().itemsCount);
        Assert.Equal(1, Warehouse("DonutsBakery"));
    }
}
