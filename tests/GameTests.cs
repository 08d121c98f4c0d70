using clustering;
using Unity.Entities;
using UnityEngine;
using Xunit;

// The stand-in world and SystemAPI hold static state, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    static Entity Bake(World world, Vector3 position, MonoBehaviourAdder add)
    {
        var gameObject = new GameObject();
        gameObject.transform.position = position;
        add(gameObject);
        return BakingUtility.Bake(world, gameObject);
    }

    delegate void MonoBehaviourAdder(GameObject gameObject);

    [Fact]
    public void NearBoxesShareAClusterAndAFarOneIsNoise()
    {
        World world = DefaultWorldInitialization.Initialize();
        Bake(world, default, g => g.AddComponent<ClusteringSettingsAuthoring>());
        Entity a = Bake(world, new Vector3(0, 0.5f, 0), g => g.AddComponent<ClusterAuthoring>());
        Entity b = Bake(world, new Vector3(1, 0.5f, 0), g => g.AddComponent<ClusterAuthoring>());
        Entity far = Bake(world, new Vector3(10, 0.5f, 0), g => g.AddComponent<ClusterAuthoring>());
        world.Update();
        int id(Entity e) => world.EntityManager.GetComponentData<ClusterData>(e).ClusterId;
        Assert.True(id(a) > 0);
        Assert.Equal(id(a), id(b));
        Assert.Equal(0, id(far));
    }
}
