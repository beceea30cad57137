/*
 * Build makes the camera with UIChange and a vignette profile, the three bars, the mask and the
 * narration texts, the Talk parent and the circle, two floor fields, and eleven characters that
 * share three sign prefabs. It ends with a Game object whose InitGame gets two block prefabs and
 * whose FunnyCtrl gets five bubble prefabs. Every GameObject joins the engine's object list as it
 * is constructed. Build therefore expects an empty scene, since GameObject.Find returns the first
 * of any repeated names. No Start runs during Build; the engine's first frame sends Start to every
 * behaviour made here.
 */
using BehaviorDesigner.Runtime;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;

/// <summary>
/// Builds in code the scene that the engine would load: every object, tag, component and prefab
/// that the scripts look up, under the names they use. Art is blank.
/// </summary>
public static class Scene
{
    /// <summary>
    /// Build gives each of these a grey TextMeshProUGUI at alpha 0, and Program lists a name only
    /// after its alpha rises.
    /// </summary>
    public static readonly string[] Texts =
    {
        "Win", "Text0", "Text1", "Text2", "Text3",
        "Think0", "Think1", "Think2", "Think3", "Think4", "Think5", "Think6", "Think7", "Think8",
    };

    public static void Build()
    {
        var camera = new GameObject("Main Camera");
        camera.AddComponent<UIChange>();
        var profile = new PostProcessProfile();
        profile.settings.Add(new Vignette());
        camera.AddComponent<PostProcessVolume>().profile = profile;

        foreach (var bar in new[] { "StatusBarA", "StatusBarB", "StatusBar2" })
            new GameObject(bar).AddComponent<Image>().material = new Material();
        // The mask starts black at alpha 0, so it hides nothing until its alpha is raised.
        new GameObject("Mask").AddComponent<Image>().color = new Color(0, 0, 0, 0);
        foreach (var text in Texts)
            new GameObject(text).AddComponent<TextMeshProUGUI>().color = new Color(0.75f, 0.75f, 0.75f, 0);
        new GameObject("Talk");
        // The circle sits 0.01 above the floor tops at y = 0.
        new GameObject("Circle").transform.position = new Vector3(0, 0.01f, 0);

        // Each field: 10 columns 7.5 wide from x = 0 and 10 rows 10 deep from z = 0, top at y = 0.
        Floor("PlaneA", 37.5f);
        Floor("PlaneB", -37.5f);

        // Three sign prefabs, fightUI0 to fightUI2, are handed to the player and to every NPC
        // alike.
        var signs = new GameObject[3];
        for (int i = 0; i < 3; i++)
            signs[i] = Prefab("fightUI" + i);

        // The mass of 0.1 lets the ten small pushes of PlayerCtrl lift the player into a hop.
        var player = Character("Player", "NPC_B", 0, new Vector3(-10, 0.5f, 45));
        player.GetComponent<Rigidbody>().mass = 0.1f;
        player.GetComponent<BlockChange>().isPlayer = true;
        var playerCtrl = player.AddComponent<PlayerCtrl>();
        playerCtrl._fightUI0 = signs[0];
        playerCtrl._fightUI1 = signs[1];
        playerCtrl._fightUI2 = signs[2];
        playerCtrl.offsetPos = new Vector3(0, 1.5f, 0);
        player.AddComponent<CircleCtrl>();

        // The starting velocity stands in for the movement tasks of the behaviour trees.
        for (int i = 0; i < 5; i++)
        {
            // Team A (tag NPC_A, value 1) starts at x = 30 moving left, and team B (value 0)
            // starts at x = -30 moving right. Both fill rows z = 10, 30, 50, 70 and 90; for
            // example, i = 4 gives z = 90.
            NPC("NPC_A" + i, "NPC_A", 1, new Vector3(30, 0.5f, 10 + 20 * i), new Vector3(-1.5f, 0, 0), signs);
            NPC("NPC_B" + i, "NPC_B", 0, new Vector3(-30, 0.5f, 10 + 20 * i), new Vector3(1.5f, 0, 0), signs);
        }

        var game = new GameObject("Game");
        var initGame = game.AddComponent<InitGame>();
        // BlockA carries _Value 1 and BlockB carries 0, the same values as the team A and team B
        // characters.
        initGame.blockA = Block("BlockA", 1);
        initGame.blockB = Block("BlockB", 0);
        var funnyCtrl = game.AddComponent<FunnyCtrl>();
        funnyCtrl.myTalks = new GameObject[5];
        for (int i = 0; i < 5; i++)
        {
            funnyCtrl.myTalks[i] = Prefab("Bubble" + i);
            // Each bubble's text starts grey at alpha 0.
            funnyCtrl.myTalks[i].AddComponent<TextMeshProUGUI>().color = new Color(0.75f, 0.75f, 0.75f, 0);
        }
    }

    /// <summary>
    /// The collider is 75 by 1 by 100 around the centre. PlaneA at x = 37.5 spans x 0 to 75 and
    /// PlaneB at -37.5 spans -75 to 0. Both span z 0 to 100 and y -1 to 0. Without a Rigidbody, the
    /// engine treats each field as a floor.
    /// </summary>
    private static void Floor(string name, float x)
    {
        var floor = new GameObject(name);
        floor.transform.position = new Vector3(x, -0.5f, 50);
        floor.AddComponent<BoxCollider>().size = new Vector3(75, 1, 100);
    }

    /// <summary>
    /// Each character gets a Rigidbody with gravity, a unit BoxCollider and a team value. At y =
    /// 0.5 its box bottom rests on the floor top at y = 0.
    /// </summary>
    private static GameObject Character(string name, string tag, int value, Vector3 position)
    {
        var character = new GameObject(name) { tag = tag };
        character.transform.position = position;
        character.AddComponent<Rigidbody>();
        character.AddComponent<SpriteRenderer>();
        character.AddComponent<BoxCollider>();
        character.AddComponent<BlockChange>().value = value;
        return character;
    }

    private static void NPC(string name, string tag, int value, Vector3 position, Vector3 velocity, GameObject[] signs)
    {
        var npc = Character(name, tag, value, position);
        npc.GetComponent<Rigidbody>().velocity = velocity;
        var aiCtrl = npc.AddComponent<AICtrl>();
        aiCtrl._fightUI0 = signs[0];
        aiCtrl._fightUI1 = signs[1];
        aiCtrl._fightUI2 = signs[2];
        aiCtrl.offsetPos = new Vector3(0, 1.5f, 0);
        // BehaviorTree calls this task's OnAwake at Start, then OnFixedUpdate and OnUpdate every
        // frame.
        npc.AddComponent<BehaviorTree>().task = new Test();
    }

    /// <summary>A prefab: a plain object out of the way, copied by Instantiate.</summary>
    private static GameObject Prefab(string name)
    {
        var prefab = new GameObject(name);
        // At y = -1000 the prefab lies far below the fields and characters.
        prefab.transform.position = new Vector3(0, -1000, 0);
        return prefab;
    }

    private static GameObject Block(string name, float value)
    {
        var block = Prefab(name);
        block.transform.localScale = new Vector3(0.75f, 1, 1);
        var material = new Material();
        material.SetFloat("_Value", value);
        block.AddComponent<Renderer>().sharedMaterial = material;
        return block;
    }
}
