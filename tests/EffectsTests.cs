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
        Assert.Equal(33, edge.pointCount);
        Assert.All(edge.points, p => Assert.Equal(1f, p.magnitude, 3));

        circle.NumPoints = 8;
        circle.Radius = 2;
        Game.Run(0.1f);
        Assert.Equal(9, edge.pointCount);
        Assert.All(edge.points, p => Assert.Equal(2f, p.magnitude, 3));
    }
}
