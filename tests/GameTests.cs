/*
 * Each test starts from a newly built scene, drives it with Engine.Run for set game times, and
 * checks objects found by name. Run rounds seconds to whole frames of 0.02 s, so Run(0.5f) is 25
 * frames and times add up across calls. The helpers read child lists, bar materials and text
 * alphas. Hold swaps the held keys for a single key before running, so keys never combine between
 * calls.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;
using Xunit;

// The engine's state is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>One test per feature, each on a newly built scene driven by the engine loop.</summary>
public class GameTests
{
    public GameTests()
    {
        // Reset must come before Build. New objects join the engine's list as they are made and
        // Find returns the first match, so a leftover scene would shadow the new one.
        Engine.Reset();
        Scene.Build();
    }

    private static List<Transform> Children(string name)
    {
        var parent = GameObject.Find(name).transform;
        return Enumerable.Range(0, parent.childCount).Select(parent.GetChild).ToList();
    }

    private static Material Bar(string name) => GameObject.Find(name).GetComponent<Image>().material;

    private static float Alpha(string text) => GameObject.Find(text).GetComponent<TextMeshProUGUI>().color.a;

    private static float MaskAlpha() => GameObject.Find("Mask").GetComponent<Image>().color.a;

    private static void Hold(KeyCode key, float seconds)
    {
        Input.held.Clear();
        Input.held.Add(key);
        Engine.Run(seconds);
    }

    [Fact]
    public void FieldSetupLaysTwoGridsSharingColumnZeroAndSetsTheBars()
    {
        // A single frame sends Start to every behaviour.
        Engine.Run(0.02f);

        foreach (var (plane, firstRow) in new[] { ("PlaneA", 5), ("PlaneB", 0) })
        {
            var tiles = Children(plane);
            // Each field has 95 tiles, not 100, because column 0 at x = 0 is split: PlaneA holds
            // its rows 5 to 9 and PlaneB its rows 0 to 4.
            Assert.Equal(95, tiles.Count);
            Assert.All(tiles, tile =>
            {
                Assert.True(tile.CompareTag("Block"));
                var box = tile.gameObject.GetComponent<BoxCollider>();
                Assert.True(box.isTrigger);
                Assert.Equal(new Vector3(10, 10, 10), box.size);
            });
            // The row is z / 10 cut to an integer, so a tile at z = 50 is row 5.
            var column0Rows = tiles.Where(t => t.position.x == 0).Select(t => (int)(t.position.z / 10)).OrderBy(r => r);
            Assert.Equal(Enumerable.Range(firstRow, 5), column0Rows);
        }
        Assert.Equal(0.5f, Bar("StatusBarA").GetFloat("_Value"));
        Assert.Equal(0.5f, Bar("StatusBarB").GetFloat("_Value"));
        var grey = Bar("StatusBar2").GetColor("_Color0");
        Assert.Equal((0.7f, 0.7f, 0.7f), (grey.r, grey.g, grey.b));
    }

    /// <summary>
    /// X and Z are frozen but Y is not, so a frozen character still falls and rests on the floor.
    /// </summary>
    private static readonly RigidbodyConstraints Frozen = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ;

    /// <summary>
    /// dynamic lets this reach the same-named fields of both PlayerCtrl and AICtrl. With all three
    /// pointing at one prefab, the sign shown is fixed whichever field gets used.
    /// </summary>
    private static void PointSigns(dynamic ctrl, int sign)
    {
        var prefab = GameObject.Find("fightUI" + sign);
        ctrl._fightUI0 = prefab;
        ctrl._fightUI1 = prefab;
        ctrl._fightUI2 = prefab;
    }

    /// <summary>
    /// The cases give the order: 0 beats 2, 1 beats 0, 2 beats 1, and equal signs freeze nobody.
    /// </summary>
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
        // The rival sits 1 from the player's z of 45, exactly the sum of the two half-sizes, so
        // their boxes touch on the first frame.
        rival.transform.position = new Vector3(-10, 0.5f, 46);

        Engine.Run(0.5f);
        // A shown sign is a child named after its prefab with "(Clone)" added.
        Assert.Equal($"fightUI{playerSign}(Clone)", player.transform.GetChild(0).name);
        Assert.Equal($"fightUI{rivalSign}(Clone)", rival.transform.GetChild(0).name);
        foreach (var side in new[] { player, rival })
            Assert.Equal(side.name == loser ? Frozen : RigidbodyConstraints.None, side.GetComponent<Rigidbody>().constraints);

        // After another second, the freeze is lifted and both signs are gone.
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
        // NPC_A0 sits 1 from NPC_B0 at x = -30, z = 10, so they touch at once; sign 1 beats sign
        // 0.
        npcA.transform.position = new Vector3(-29, 0.5f, 10);

        Engine.Run(0.5f);
        Assert.Equal(RigidbodyConstraints.None, npcA.GetComponent<Rigidbody>().constraints);
        Assert.Equal(Frozen, npcB.GetComponent<Rigidbody>().constraints);
        float frozenX = npcB.transform.position.x;

        Engine.Run(1.5f);
        Assert.Equal(RigidbodyConstraints.None, npcB.GetComponent<Rigidbody>().constraints);
        // Once released, NPC_B0 moves right again with its starting velocity.
        Assert.True(npcB.transform.position.x > frozenX);

        // NPC_B0 wins with sign 0 and, that sign still up, meets NPC_A1 with sign 2: NPC_A1 reads
        // the new sign and loses, as NPC_B0 finds.
        var npcA1 = GameObject.Find("NPC_A1");
        PointSigns(npcA.GetComponent<AICtrl>(), 2);
        PointSigns(npcA1.GetComponent<AICtrl>(), 1);
        npcA.transform.position = npcB.transform.position + new Vector3(1, 0, 0);
        // NPC_A1 starts 2.5 away, out of touch, so its bout can only begin after the frame run
        // below.
        npcA1.transform.position = npcB.transform.position + new Vector3(2.5f, 0, 0);
        Engine.Run(0.02f);
        PointSigns(npcB.GetComponent<AICtrl>(), 2);
        Engine.Run(0.8f);
        Assert.Equal(RigidbodyConstraints.None, npcB.GetComponent<Rigidbody>().constraints);
        Assert.Equal(Frozen, npcA1.GetComponent<Rigidbody>().constraints);
    }

    [Fact]
    public void PlayerJoinsTeamOneAt52_5SecondsAndTeamZeroAt62_5ForGood()
    {
        var player = GameObject.Find("Player");
        var team = player.GetComponent<BlockChange>();

        // The switch at 52.5 s is bracketed: t = 52 is still team 0 and t = 53 is team 1.
        Engine.Run(52);
        Assert.Equal((0, "NPC_B"), (team.value, player.tag));
        Engine.Run(1);
        Assert.Equal((1, "NPC_A"), (team.value, player.tag));

        // On team 1 the player answers a bout with an NPC_B, and its sign 0 beats the NPC's 2.
        var rival = GameObject.Find("NPC_B0");
        PointSigns(player.GetComponent<PlayerCtrl>(), 0);
        PointSigns(rival.GetComponent<AICtrl>(), 2);
        rival.transform.position = player.transform.position + new Vector3(0, 0, 1);
        Engine.Run(0.5f);
        Assert.Equal(1, player.transform.childCount);
        Assert.Equal(Frozen, rival.GetComponent<Rigidbody>().constraints);

        // This brings t to 63, past 62.5. The extra frame after it checks that the player stays on
        // team 0.
        Engine.Run(9.5f);
        Assert.Equal((0, "NPC_B"), (team.value, player.tag));
        Engine.Run(0.02f);
        Assert.Equal((0, "NPC_B"), (team.value, player.tag));
    }

    [Fact]
    public void TiltHoldsTheTenNpcsAtThirtyDegreesOnX()
    {
        // Five frames.
        Engine.Run(0.1f);

        foreach (var npc in new[] { "NPC_A", "NPC_B" }.SelectMany(team => Enumerable.Range(0, 5).Select(i => team + i)))
            Assert.Equal(new Vector3(30, 0, 0), GameObject.Find(npc).transform.rotation.eulerAngles);
    }

    [Fact]
    public void WalkMovesThePlayerWithWasdFlipsTheSpriteAndHops()
    {
        var player = GameObject.Find("Player").transform;
        var sprite = player.gameObject.GetComponent<SpriteRenderer>();

        // Half a second of D already lifts the player above its resting y of 0.5.
        Hold(KeyCode.D, 0.5f);
        Assert.True(player.position.y > 0.6f);
        Hold(KeyCode.D, 0.5f);
        // One second of D moves x from -10 to -7, three units a second. W and S move z from 45 to
        // 48 and back at the same rate.
        Assert.Equal(-7, player.position.x, 3);
        Assert.True(sprite.flipX);
        Hold(KeyCode.A, 1);
        Assert.Equal(-10, player.position.x, 3);
        Assert.False(sprite.flipX);
        Hold(KeyCode.W, 1);
        Assert.Equal(48, player.position.z, 3);
        Hold(KeyCode.S, 1);
        Assert.Equal(45, player.position.z, 3);

        Input.held.Clear();
        Engine.Run(2);
        // With no key held for 2 s, the player has landed, with its box bottom on the floor top.
        Assert.Equal(0.5f, player.position.y, 3);
    }

    [Fact]
    public void CircleStaysUnderThePlayerAtItsOwnHeight()
    {
        Hold(KeyCode.D, 0.5f);
        Hold(KeyCode.W, 0.5f);

        var player = GameObject.Find("Player").transform.position;
        // The circle keeps its own y of 0.01, and the Vector3 == compares each component exactly.
        Assert.Equal(new Vector3(player.x, 0.01f, player.z), GameObject.Find("Circle").transform.position);
    }

    [Fact]
    public void NpcFacingFlipsTheSpriteOfAnNpcMovingLeft()
    {
        var movingLeft = GameObject.Find("NPC_A0").GetComponent<SpriteRenderer>();
        var movingRight = GameObject.Find("NPC_B0").GetComponent<SpriteRenderer>();
        // NPC_B0's flip is set first, so the test sees the frame loop clear it.
        movingRight.flipX = true;

        Engine.Run(0.04f);
        Assert.True(movingLeft.flipX);
        Assert.False(movingRight.flipX);
    }

    [Fact]
    public void PaintingFadesOneTileToTheTeamValueAndMovesBothBars()
    {
        // material gives each tile its own copy, so the values read here belong to that one tile.
        float Column0(float z) => Children("PlaneA").Single(t => t.position.x == 0 && t.position.z == z).gameObject.GetComponent<Renderer>().material.GetFloat("_Value");

        // Over field B, whose tiles already hold team 0's value.
        Hold(KeyCode.D, 1);
        // At x = -7 the player is still over field B, so neither bar moves.
        Assert.Equal((0.5f, 0.5f), (Bar("StatusBarA").GetFloat("_Value"), Bar("StatusBarB").GetFloat("_Value")));

        // Onto the field A tile in column 0, row 5.
        Hold(KeyCode.D, 1);
        // One second later the tile at z = 50, row 5, is partway through its fade.
        Assert.InRange(Column0(50), 0.01f, 0.99f);
        Input.held.Clear();
        Engine.Run(0.5f);
        Assert.Equal(0, Column0(50));
        // Only the tile under the player changes; row 6 keeps team 1's value, and each bar moves
        // by 0.005.
        Assert.Equal(1, Column0(60));
        Assert.Equal(0.495f, Bar("StatusBarA").GetFloat("_Value"), 4);
        Assert.Equal(0.495f, Bar("StatusBarB").GetFloat("_Value"), 4);

        // A team-1 NPC set over field B at x = -60, z = 20 brings both bars back to 0.5 within one
        // frame.
        GameObject.Find("NPC_A0").transform.position = new Vector3(-60, 0.5f, 20);
        Engine.Run(0.02f);
        Assert.Equal(0.5f, Bar("StatusBarA").GetFloat("_Value"), 4);
        Assert.Equal(0.5f, Bar("StatusBarB").GetFloat("_Value"), 4);
    }

    [Fact]
    public void WinShowsItsTextThenFadesToBlackAndQuits()
    {
        Engine.Run(0.02f);
        // Setup has just set the bar to 0.5, so this write comes after it.
        Bar("StatusBarA").SetFloat("_Value", 0.8f);

        Assert.True(Engine.Run(1.1f));
        Assert.Equal(1, Alpha("Win"));
        // Within 1.2 more seconds the mask reaches full black and the game quits, so Run returns
        // false.
        Assert.False(Engine.Run(1.2f));
        Assert.Equal(1, MaskAlpha(), 3);
    }

    [Fact]
    public void BubblesRiseOverAMemberOfEachTeamAndGoAfterFading()
    {
        var npcs = new[] { "NPC_A", "NPC_B" }.SelectMany(team => Enumerable.Range(0, 5).Select(i => GameObject.Find(team + i))).ToList();

        Engine.Run(0.6f);
        var bubbles = Children("Talk");
        Assert.Equal(2, bubbles.Count);
        // Each bubble sits exactly 10 above one NPC, and the two bubbles are over one NPC of each
        // team.
        var over = bubbles.Select(b => npcs.Single(n => n.transform.position + new Vector3(0, 10, 0) == b.position).tag);
        Assert.Equal(new[] { "NPC_A", "NPC_B" }, over);
        Assert.All(bubbles, b => Assert.InRange(b.gameObject.GetComponent<TextMeshProUGUI>().color.a, 0.01f, 0.99f));

        Engine.Run(5);
        // Destroy clears each bubble's parent, so none is left under Talk.
        Assert.All(bubbles, b => Assert.Null(b.parent));
    }

    [Fact]
    public void NarrationFollowsTheClockAndQuitsAfterSeventySeconds()
    {
        // The intensity object is read once; its value is read again after each run.
        var vignette = GameObject.Find("Main Camera").GetComponent<PostProcessVolume>().profile.GetSetting<Vignette>().intensity;

        Engine.Run(1.5f);
        Assert.Equal((1, 1), (vignette.value, Alpha("Text0")));
        Engine.Run(2);
        Assert.Equal((0, 0), (vignette.value, Alpha("Text0")));
        // The checkpoints fall at t = 1.5, 3.5, 5.1, 6.5, 20.5 and 45.5.
        Engine.Run(1.6f);
        Assert.Equal((1, 1), (Alpha("Think0"), MaskAlpha()));
        Engine.Run(1.4f);
        Assert.Equal((0, 0), (Alpha("Think0"), MaskAlpha()));
        Engine.Run(14);
        Assert.True(Alpha("Text1") > 0);
        Engine.Run(25);
        var red = Bar("StatusBar2").GetColor("_Color0");
        Assert.Equal((0.85f, 0f, 0f), (red.r, red.g, red.b));
        // At t = 70 the game still runs, and by t = 71.5 it has quit.
        Assert.True(Engine.Run(24.5f));
        Assert.False(Engine.Run(1.5f));
    }
}
