/*
 * Sets up the arena when the scene starts. It sets both status bar materials to half, sets the
 * StatusBar2 colours to grey, caches the ten NPCs, and builds two mirrored 10 by 10 grids of
 * trigger blocks under PlaneA and PlaneB. Update then pins every NPC's rotation each frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class InitGame : MonoBehaviour
{
    public GameObject blockA;
    public GameObject blockB;

    private const uint NumX = 10;
    private const uint NumZ = 10;

    private const float OffsetX = 7.5f;
    private const float OffsetZ = 10f;

    private GameObject[] _myOBJ;

    // Start is called before the first frame update
    private void Start()
    {
        // Logs with this object's name but does not stop Start.
        if (blockA == null || blockB == null)
            Debug.LogError("未初始化：" + name);

        GameObject.Find("StatusBarA").GetComponent<Image>().material.SetFloat("_Value", 0.5f);
        GameObject.Find("StatusBarB").GetComponent<Image>().material.SetFloat("_Value", 0.5f);

        Image statusBar2 = GameObject.Find("StatusBar2").GetComponent<Image>();
        statusBar2.material.SetColor("_Color0", new Color(0.7f, 0.7f, 0.7f));
        statusBar2.material.SetColor("_Color1", new Color(0.7f, 0.7f, 0.7f));

        _myOBJ = new GameObject[10];

        _myOBJ[0] = GameObject.Find("NPC_A0");
        _myOBJ[1] = GameObject.Find("NPC_A1");
        _myOBJ[2] = GameObject.Find("NPC_A2");
        _myOBJ[3] = GameObject.Find("NPC_A3");
        _myOBJ[4] = GameObject.Find("NPC_A4");

        _myOBJ[5] = GameObject.Find("NPC_B0");
        _myOBJ[6] = GameObject.Find("NPC_B1");
        _myOBJ[7] = GameObject.Find("NPC_B2");
        _myOBJ[8] = GameObject.Find("NPC_B3");
        _myOBJ[9] = GameObject.Find("NPC_B4");

        GameObject modelA = GameObject.Find("PlaneA");
        GameObject modelB = GameObject.Find("PlaneB");

        Vector3 offsetY = new Vector3(0, 0.05f, 0);
        Vector3 myPosA;
        Vector3 myPosB;
        Vector3 offsetZ;

        Quaternion myEuler = Quaternion.Euler(Vector3.zero);

        // Grid A runs along +X and grid B mirrors it along -X on the same Z rows, so both share
        // the column at x = 0. There A skips rows j < 5 and B skips rows j >= 5, giving 95 blocks
        // each with no overlap. For example, i = 2, j = 1 puts A at (15, 0.05, 10) and B at (-15,
        // 0.05, 10).
        for (uint i = 0; i < NumX; i++)
        {
            myPosA = new Vector3(i * OffsetX, 0, 0);
            myPosB = -myPosA;

            for (uint j = 0; j < NumZ; j++)
            {
                offsetZ = new Vector3(0, 0, j * OffsetZ);

                if (!(i == 0 && j < 5))
                {
                    GameObject block = Instantiate(blockA, myPosA + offsetY + offsetZ, myEuler);
                    block.transform.parent = modelA.transform;
                    block.tag = "Block";

                    BoxCollider boxCollider = block.AddComponent<BoxCollider>();
                    // This is a cube trigger of side OffsetZ in the block's local units, so blocks
                    // report overlaps without pushing bodies.
                    boxCollider.size = new Vector3(OffsetZ, OffsetZ, OffsetZ);
                    boxCollider.isTrigger = true;
                }

                if (!(i == 0 && j >= 5))
                {
                    GameObject block = Instantiate(blockB, myPosB + offsetY + offsetZ, myEuler);
                    block.transform.parent = modelB.transform;
                    block.tag = "Block";

                    BoxCollider boxCollider = block.AddComponent<BoxCollider>();
                    boxCollider.size = new Vector3(OffsetZ, OffsetZ, OffsetZ);
                    boxCollider.isTrigger = true;
                }
            }
        }
    }

    // Update is called once per frame
    private void Update()
    {
        // Sets a fixed 30 degrees about X every frame, overriding any rotation given to the NPCs
        // earlier in the frame.
        for (int i = 0; i < 10; i++)
        {
            _myOBJ[i].transform.rotation = Quaternion.Euler(new Vector3(30, 0, 0));
        }
    }
}
