// The start: builds the scene and runs the game until it quits. Each argument is the WASD keys
// held for one game second ("-" for none); after the last, no key is held. One line a game second.
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;

Scene.Build();
// Each pass of the loop is one game second; the loop only ends when the game quits.
for (int second = 0; ; second++)
{
    // Keys are cleared every second, so after the last argument the game runs on with no key held
    // until it quits.
    Input.held.Clear();
    if (second < args.Length)
        foreach (char key in args[second].Where(k => k != '-'))
            Input.held.Add(Enum.Parse<KeyCode>(key.ToString(), true));
    // Run(1) is fifty frames of 0.02 s; once the game quits the loop leaves before printing that
    // second's line.
    if (!Engine.Run(1))
        break;
    Console.WriteLine(State());
}
Console.WriteLine($"t={Time.time:F2} the game has quit");

static string State()
{
    var player = GameObject.Find("Player");
    var team = player.GetComponent<BlockChange>();
    var bar2 = Bar("StatusBar2").GetColor("_Color0");
    // The player, then NPC_A0, NPC_B0, NPC_A1 and so on: eleven characters whose children are
    // summed as signs and whose non-zero constraints are counted as frozen.
    var characters = new[] { "Player" }.Concat(Enumerable.Range(0, 5).SelectMany(i => new[] { "NPC_A" + i, "NPC_B" + i }))
        .Select(GameObject.Find).ToList();
    // All texts start at alpha 0, so a name is listed only once its alpha has risen.
    var shown = Scene.Texts.Where(t => GameObject.Find(t).GetComponent<TextMeshProUGUI>().color.a > 0);
    var vignette = GameObject.Find("Main Camera").GetComponent<PostProcessVolume>().profile.GetSetting<Vignette>();
    return $"t={Time.time:F2} player={player.transform.position} team={team.value} flipX={player.GetComponent<SpriteRenderer>().flipX}"
        + $" circle={GameObject.Find("Circle").transform.position}"
        + $" barA={Bar("StatusBarA").GetFloat("_Value"):F3} barB={Bar("StatusBarB").GetFloat("_Value"):F3}"
        + $" bar2=({bar2.r:F2}, {bar2.g:F2}, {bar2.b:F2}) team0TilesA={Team0Tiles("PlaneA")} team0TilesB={Team0Tiles("PlaneB")}"
        + $" signs={characters.Sum(c => c.transform.childCount)}"
        + $" frozen={characters.Count(c => c.GetComponent<Rigidbody>().constraints != RigidbodyConstraints.None)}"
        + $" texts=[{string.Join(",", shown)}] mask={GameObject.Find("Mask").GetComponent<Image>().color.a:F2}"
        + $" vignette={vignette.intensity.value:F2} bubbles={GameObject.Find("Talk").transform.childCount}";
}

static Material Bar(string name) => GameObject.Find(name).GetComponent<Image>().material;

static int Team0Tiles(string plane)
{
    var field = GameObject.Find(plane).transform;
    // A tile counts for team 0 when its _Value is within 0.1 of 0: 0.05 counts, 0.5 does not.
    return Enumerable.Range(0, field.childCount).Count(i => Mathf.Abs(field.GetChild(i).gameObject.GetComponent<Renderer>().material.GetFloat("_Value")) <= 0.1f);
}
