using System.IO;
using System.Linq;
using clustering;
using input;
using input.drag;
using input.mouseOver;
using input.mousePosition;
using Unity.Collections;
using Unity.Entities;
using Unity.Mathematics;
using Unity.Rendering;
using Unity.Transforms;
using Xunit;

// The stand-in world and SystemAPI hold static state, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    /// <summary>
    /// Two boxes at x 0 and x 5, so the pixel (5, 0) lies over the second box only.
    /// </summary>
    static readonly string[] TwoBoxes = { "cube 0 0.5 0", "cube 5 0.5 0" };

    /// <summary>
    /// Returns the world Program.Run built together with everything it logged.
    /// </summary>
    static (World World, string Text) Run(params string[] lines)
    {
        var text = new StringWriter();
        return (Program.Run(lines, text), text.ToString());
    }

    /// <summary>
    /// The tests index this array by the order the cubes were added, so it depends on the query
    /// returning boxes in creation order.
    /// </summary>
    static Entity[] Boxes(World world) => world.EntityManager.CreateEntityQuery(typeof(ClusterData)).ToEntityArray(Allocator.TempJob).ToArray();

    static T[] Each<T>(World world) where T : struct, IComponentData => Boxes(world).Select(world.EntityManager.GetComponentData<T>).ToArray();
    /// <summary>
    /// Reports, per box, whether the enableable flag is on rather than reading its data.
    /// </summary>
    static bool[] Enabled<T>(World world) => Boxes(world).Select(world.EntityManager.IsComponentEnabled<T>).ToArray();
    static T Single<T>(World world) where T : struct, IComponentData => world.EntityManager.CreateEntityQuery(typeof(T)).GetSingleton<T>();

    [Fact]
    public void MouseInputWritesThePointerRayAndTheButton()
    {
        var (world, text) = Run("mouse 3 4", "press", "frames 1", "release", "frames 1");
        MouseInputData input = Single<MouseInputData>(world);
        // With ScreenPointToRay adding (x, 0, y) to the camera position, pixel (3, 4) giving
        // origin (3, 20, 4) means the camera sits 20 units above the world origin.
        Assert.Equal(new float3(3, 20, 4), input.RayOrigin);
        Assert.Equal(new float3(0, -1, 0), input.RayDirection);
        // The button state is logged on the frame it is read: down on frame 1, up on frame 2.
        Assert.Matches("frame 1: .* button down.*\n(.*\n)*frame 2: .* button up", text);
    }

    [Fact]
    public void MousePositionIsTheGroundPointPastBoxesAndKeptOnAMiss()
    {
        var (_, text) = Run("cube 3 0.5 4", "mouse 3 4", "frames 1", "mouse 80 80", "frames 1");
        // The ray crosses the box at (3, 0.5, 4), yet the reported point has y 0, the ground
        // beneath it.
        Assert.Contains("frame 1: mouse at (3.00, 0.00, 4.00)", text);
        // Pixel (80, 80) hits nothing, so the frame-1 point is kept.
        Assert.Contains("frame 2: mouse at (3.00, 0.00, 4.00)", text);
    }

    [Fact]
    public void ACyanCrossIsDrawnAtTheMousePosition()
    {
        var (_, text) = Run("mouse 3 4", "frames 2");
        // The cross's arm spans 0.5 each side of the point on x: 2.5 to 3.5.
        Assert.Contains("draw Cross RGBA(0.000, 1.000, 1.000, 1.000) width 2 (2.50, 0.00, 4.00) (3.50, 0.00, 4.00)", text);
    }

    [Fact]
    public void OnlyTheBoxUnderThePointerIsMousedOver()
    {
        Assert.Equal(new[] { false, true }, Enabled<MouseOverFlag>(Run(TwoBoxes.Append("mouse 5 0").Append("frames 1").ToArray()).World));
        // Moving the pointer to (20, 20) clears the flag from the box that was hovered.
        Assert.Equal(new[] { false, false }, Enabled<MouseOverFlag>(Run(TwoBoxes.Concat(new[] { "mouse 5 0", "frames 1", "mouse 20 20", "frames 1" }).ToArray()).World));
    }

    [Fact]
    public void APressPicksTheHoveredBoxAndAReleaseDropsIt()
    {
        World picked = Run(TwoBoxes.Concat(new[] { "mouse 5 0", "frames 1", "press", "frames 1" }).ToArray()).World;
        Assert.Equal(new[] { false, true }, Enabled<DragFlag>(picked));
        Assert.Equal(DragState.Dragging, Single<DragStateData>(picked).DragState);

        World dropped = Run(TwoBoxes.Concat(new[] { "mouse 5 0", "frames 1", "press", "frames 1", "release", "frames 1" }).ToArray()).World;
        Assert.Equal(new[] { false, false }, Enabled<DragFlag>(dropped));
        Assert.Equal(DragState.None, Single<DragStateData>(dropped).DragState);

        // Pressed over the ground, then slid onto a box while held: nothing is picked.
        World missed = Run(TwoBoxes.Concat(new[] { "mouse 20 20", "frames 1", "press", "frames 1", "mouse 5 0", "frames 2" }).ToArray()).World;
        Assert.Equal(new[] { false, false }, Enabled<DragFlag>(missed));
    }

    [Fact]
    public void ADraggedBoxMovesTowardsTheMousePointPlusTheOffset()
    {
        // The press happens at the default pixel (0, 0), over the box, and the pointer then moves
        // to (4, 0).
        var (world, text) = Run("cube 0 0.5 0", "frames 1", "press", "frames 1", "mouse 4 0", "frames 20");
        float3 position = Each<LocalTransform>(world)[0].Position;
        // After 20 frames the box sits strictly between its start and the target, so it eases
        // towards the target rather than jumping.
        Assert.InRange(position.x, 0.5f, 3.9f);
        Assert.InRange(position.y, 1f, 2.9f);
        // The red line runs from the box's current position to the target (4, 3, 0).
        Assert.Contains($"draw Line RGBA(1.000, 0.000, 0.000, 1.000) width 2 {position} (4.00, 3.00, 0.00)", text);
    }

    /// <summary>
    /// Two pairs one unit apart, 20 units between the pairs, and a box 19 units past the last pair.
    /// </summary>
    static readonly string[] TwoGroupsAndALoneBox =
        { "cube 0 0.5 0", "cube 1 0.5 0", "cube 20 0.5 0", "cube 21 0.5 0", "cube 40 0.5 0", "frames 1" };

    [Fact]
    public void NearBoxesShareAClusterAndALoneBoxIsNoise()
    {
        int[] ids = Each<ClusterData>(Run(TwoGroupsAndALoneBox).World).Select(c => c.ClusterId).ToArray();
        Assert.True(ids[0] > 0 && ids[2] > 0 && ids[0] != ids[2]);
        // Cluster id 0 marks noise, which the lone box gets.
        Assert.Equal(new[] { ids[0], ids[0], ids[2], ids[2], 0 }, ids);
    }

    [Fact]
    public void EachClusterTakesItsHueAndNoiseIsWhite()
    {
        World world = Run(TwoGroupsAndALoneBox).World;
        int[] ids = Each<ClusterData>(world).Select(c => c.ClusterId).ToArray();
        float4[] colours = Each<URPMaterialPropertyBaseColor>(world).Select(c => c.Value).ToArray();
        // With two clusters, each colour comes from its id divided by 2.
        Assert.Equal(ColorUtils.GetColorFromFraction(ids[0] / 2f), colours[0]);
        Assert.Equal(ColorUtils.GetColorFromFraction(ids[2] / 2f), colours[2]);
        Assert.NotEqual(colours[0], colours[2]);
        Assert.Equal(new float4(1, 1, 1, 1), colours[4]);
    }

    [Theory]
    [InlineData(0.25f, "(0.70, 1.00, 0.40)")]
    [InlineData(1f, "(1.00, 0.40, 0.40)")]
    public void HueSectors(float h, string rgb) => Assert.Equal(rgb, ColorUtils.HsvToRgb(h).ToString());

    [Fact]
    public void WithoutClusteringSettingsNothingIsClustered()
    {
        // This world is built without Program.Run, so two boxes one unit apart, which would
        // otherwise share a cluster, both keep id 0.
        World world = DefaultWorldInitialization.Initialize();
        Program.Cube(world, 0, 0.5f, 0);
        Program.Cube(world, 1, 0.5f, 0);
        world.Update();
        Assert.Equal(new[] { 0, 0 }, Each<ClusterData>(world).Select(c => c.ClusterId));
    }
}
