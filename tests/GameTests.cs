using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine's state is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>One test a job, each on a newly built scene driven by the engine loop.</summary>
public class GameTests
{
    public GameTests()
    {
        Engine.Reset();
        Scene.Build();
    }

    private static List<Transform> Children(string name)
    {
        var parent = GameObject.Find(name).transform;
        return Enumerable.Range(0, parent.childCount).Select(parent.GetChild).ToList();
    }

    private static Material Bar(string name) => GameObject.Find(name).GetComponent<Image>().material;

    [Fact]
    public void FieldSetupLaysTwoGridsSharingColumnZeroAndSetsTheBars()
    {
        Engine.Run(0.02f);

        foreach (var (plane, firstRow) in new[] { ("PlaneA", 5), ("PlaneB", 0) })
        {
            var tiles = Children(plane);
            Assert.Equal(95, tiles.Count);
            Assert.All(tiles, tile =>
            {
                Assert.True(tile.CompareTag("Block"));
                var box = tile.gameObject.GetComponent<BoxCollider>();
                Assert.True(box.isTrigger);
                Assert.Equal(new Vector3(10, 10, 10), box.size);
            });
            var column0Rows = tiles.Where(t => t.position.x == 0).Select(t => (int)(t.position.z / 10)).OrderBy(r => r);
            Assert.Equal(Enumerable.Range(firstRow, 5), column0Rows);
        }
        Assert.Equal(0.5f, Bar("StatusBarA").GetFloat("_Value"));
        Assert.Equal(0.5f, Bar("StatusBarB").GetFloat("_Value"));
        var grey = Bar("StatusBar2").GetColor("_Color0");
        Assert.Equal((0.7f, 0.7f, 0.7f), (grey.r, grey.g, grey.b));
    }
}
