/*
 * Checks visual helpers, each starting from Game.New and advancing with Game.Run: the points
 * CircleEdgeCollider writes into an EdgeCollider2D, particle spawning and lifetime, a bullet trail
 * and a fading GUIText, pixel, gradient and sort-order recolouring, and the Animations coroutines
 * reaching their targets.
 */
using UnityEngine;
using Xunit;

public class EffectsTests
{
    [Fact]
    public void J22_CircleEdgeCollider_puts_NumPoints_plus_one_points_on_the_circle_and_rebuilds_on_change()
    {
        Game.New();
        Game.Run(0.1f);
        var circle = Game.Get<CircleEdgeCollider>("CircleEdgeCollider");
        var edge = circle.GetComponent<EdgeCollider2D>();
        // 33 points means a default NumPoints of 32 plus the one that closes the circle; each
        // point lies at radius 1, to 3 decimals.
        Assert.Equal(33, edge.pointCount);
        Assert.All(edge.points, p => Assert.Equal(1f, p.magnitude, 3));

        circle.NumPoints = 8;
        circle.Radius = 2;
        Game.Run(0.1f);
        // With 8 points asked for, 8 + 1 = 9 points are written, all at the new radius 2.
        Assert.Equal(9, edge.pointCount);
        Assert.All(edge.points, p => Assert.Equal(2f, p.magnitude, 3));
    }
}

public class MoreEffectsTests
{
    [Fact]
    public void Particles_spawn_for_their_spawning_time_and_die_after_their_lifetime()
    {
        Game.New();
        // The bullet-holes prefab is taken from the first enemy's AttackArm and placed high at y =
        // 20.
        var holes = Object.Instantiate(GameMaster.instance.Enemies[0].Find("AttackArm").GetComponent<AttackArm>().BulletHolesPrefab, new Vector3(0, 20, 0), Quaternion.identity);
        Game.Run(0.6f);
        int count = Object.FindObjectsOfType<DynamicParticle>().Length;
        Assert.InRange(count, 10, 20);
        Assert.All(Object.FindObjectsOfType<DynamicParticle>(), p => Assert.InRange(p.transform.localScale.x, 0.8f, 1f));
        Game.Run(1);
        // An unchanged count one second later means spawning has stopped and no particle has died
        // yet.
        Assert.Equal(count, Object.FindObjectsOfType<DynamicParticle>().Length);
        Game.Run(2);
        // By 3.6 s in total, every particle has outlived its lifetime.
        Assert.Empty(Object.FindObjectsOfType<DynamicParticle>());
    }

    [Fact]
    public void A_trail_moves_and_goes_after_a_second_and_a_GUIText_fades_out_over_4_seconds()
    {
        Game.New();
        Transform trail = Object.Instantiate(UpgradeManager.instance.Upgrades[0].GetComponent<Weapon>().BulletTrailPrefab);
        Material text = Game.Get<GUIText>("FadingText").material;
        Game.Run(0.5f);
        Assert.InRange(trail.position.x, 45, 55);
        // After 0.5 s of a 4 s fade, alpha is about 1 − 0.5 / 4 = 0.875, inside this range.
        Assert.InRange(text.color.a, 0.85f, 0.9f);
        Game.Run(0.6f);
        Assert.True(trail == null);
        Game.Run(3);
        Assert.Null(Game.Find("FadingText"));
    }

    [Fact]
    public void J22_setPixel_Gradient_and_the_sort_order_recolour_what_they_are_on()
    {
        Game.New();
        Texture2D copy = Game.Get<SpriteRenderer>("PixelSprite").sprite.texture;
        Assert.Equal(FilterMode.Point, copy.filterMode);
        Assert.Equal(Color.red, copy.GetPixel(0, 0));
        Assert.Equal(Color.red, copy.GetPixel(0, 1));
        Assert.Equal(Color.white, copy.GetPixel(1, 0));
        Assert.Equal(new Color(0, 0.5f, 0), copy.GetPixel(1, 1));

        Mesh mesh = Game.Get<MeshFilter>("Gradient").mesh;
        Assert.Equal(new[] { Color.red, Color.red, Color.green, Color.green }, mesh.colors);
        Assert.Equal(0, Game.Get<Renderer>("ParticleSort").sortingOrder);
    }

    [Fact]
    public void Animations_reach_their_targets()
    {
        Game.New();
        Transform target = Game.Find("Building/BuildingCover").transform;
        Animations animations = Animations.instance;
        animations.StartCoroutine(animations.LerpRotate(Quaternion.Euler(0, 0, 90), 0.3f, target));
        animations.StartCoroutine(animations.LerpScale(new Vector3(2, 2, 2), 0.3f, target));
        animations.StartCoroutine(animations.FadeSpriteToBlack(0.5f, 0.3f, target));
        Game.Run(0.5f);
        Assert.Equal(90, target.localRotation.angleZ, 1);
        Assert.Equal(new Vector3(2, 2, 2), target.localScale);
        Color color = target.GetComponent<SpriteRenderer>().color;
        Assert.Equal(0f, color.r);
        // The sprite is faded toward 0.5 alpha and goes black, so red reaches 0.
        Assert.InRange(color.a, 0.5f, 0.55f);
    }
}
