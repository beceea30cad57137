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

    private static readonly RigidbodyConstraints Frozen = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ;

    private static void PointSigns(dynamic ctrl, int sign)
    {
        var prefab = GameObject.Find("fightUI" + sign);
        ctrl._fightUI0 = prefab;
        ctrl._fightUI1 = prefab;
        ctrl._fightUI2 = prefab;
    }

    [Theory]
    [InlineData(0, 2, "NPC_A0")]
    [InlineData(0, 1, "Player")]
    [InlineData(2, 1, "NPC_A0")]
    [InlineData(1, 1, null)]
    public void PlayerBoutFreezesTheLoserForOneSecond(int playerSign, int rivalSign, string loser)
    {
        var player = GameObject.Find("Player");
        var rival = GameObject.Find("NPC_A0");
        PointSigns(player.GetComponent<PlayerCtrl>(), playerSign);
        PointSigns(rival.GetComponent<AICtrl>(), rivalSign);
        rival.transform.position = new Vector3(-10, 0.5f, 46);

        Engine.Run(0.5f);
        Assert.Equal($"fightUI{playerSign}(Clone)", player.transform.GetChild(0).name);
        Assert.Equal($"fightUI{rivalSign}(Clone)", rival.transform.GetChild(0).name);
        foreach (var side in new[] { player, rival })
            Assert.Equal(side.name == loser ? Frozen : RigidbodyConstraints.None, side.GetComponent<Rigidbody>().constraints);

        Engine.Run(1);
        foreach (var side in new[] { player, rival })
        {
            Assert.Equal(RigidbodyConstraints.None, side.GetComponent<Rigidbody>().constraints);
            Assert.Equal(0, side.transform.childCount);
        }
    }

    [Fact]
    public void NpcBoutFreezesTheLoserForOneSecond()
    {
        var npcA = GameObject.Find("NPC_A0");
        var npcB = GameObject.Find("NPC_B0");
        PointSigns(npcA.GetComponent<AICtrl>(), 1);
        PointSigns(npcB.GetComponent<AICtrl>(), 0);
        npcA.transform.position = new Vector3(-29, 0.5f, 10);

        Engine.Run(0.5f);
        Assert.Equal(RigidbodyConstraints.None, npcA.GetComponent<Rigidbody>().constraints);
        Assert.Equal(Frozen, npcB.GetComponent<Rigidbody>().constraints);
        float frozenX = npcB.transform.position.x;

        Engine.Run(1.5f);
        Assert.Equal(RigidbodyConstraints.None, npcB.GetComponent<Rigidbody>().constraints);
        Assert.True(npcB.transform.position.x > frozenX);
    }

    [Fact]
    public void PlayerJoinsTeamOneAt52_5SecondsAndTeamZeroAt62_5ForGood()
    {
        var player = GameObject.Find("Player");
        var team = player.GetComponent<BlockChange>();

        Engine.Run(52);
        Assert.Equal((0, "NPC_B"), (team.value, player.tag));
        Engine.Run(1);
        Assert.Equal((1, "NPC_A"), (team.value, player.tag));
        Engine.Run(10);
        Assert.Equal((0, "NPC_B"), (team.value, player.tag));
        Engine.Run(0.02f);
        Assert.Equal((0, "NPC_B"), (team.value, player.tag));
    }
}
