/*
 * Spawns random talk labels over crowd NPCs. Start caches five NPC_A and five NPC_B objects by
 * name. Update times half-second rounds and, in each round, starts one FunnyTalk coroutine per
 * group with a random prefab from myTalks and a random NPC of that group. Each coroutine fades its
 * label in while following the NPC, holds it, fades it out and destroys it, so labels from several
 * rounds overlap.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class FunnyCtrl : MonoBehaviour
{
    /// <summary>
    /// Update indexes this array from 0 to 4, so it needs at least five prefabs, each with a
    /// TextMeshProUGUI on its root.
    /// </summary>
    public GameObject[] myTalks;

    public float offsetY = 10;

    private GameObject[] _NPC_A;
    private GameObject[] _NPC_B;

    private float _interval = 0.5f;
    private float _nowTime  = 0;

    // Start is called before the first frame update
    private void Start()
    {
        // GameObject.Find returns only active objects, so all ten NPCs must be active when Start
        // runs.
        _NPC_A = new GameObject[5];
        _NPC_A[0] = GameObject.Find("NPC_A0");
        _NPC_A[1] = GameObject.Find("NPC_A1");
        _NPC_A[2] = GameObject.Find("NPC_A2");
        _NPC_A[3] = GameObject.Find("NPC_A3");
        _NPC_A[4] = GameObject.Find("NPC_A4");

        _NPC_B = new GameObject[5];
        _NPC_B[0] = GameObject.Find("NPC_B0");
        _NPC_B[1] = GameObject.Find("NPC_B1");
        _NPC_B[2] = GameObject.Find("NPC_B2");
        _NPC_B[3] = GameObject.Find("NPC_B3");
        _NPC_B[4] = GameObject.Find("NPC_B4");
    }

    // Update is called once per frame
    private void Update()
    {
        // The frame that fires resets the timer without adding its deltaTime, so a round starts
        // about every half second plus one frame.
        if (_nowTime > _interval)
        {
            float offset = Random.Range(-0.5f, 0.5f);
            float rand0 = Random.Range(0f, 1f);
            float rand1 = Random.Range(0f, 1f);
            float rand2 = Random.Range(0f, 1f);
            float rand3 = Random.Range(0f, 1f);

            int index_A = -1;
            int index_B = -1;

            int index_C = -1;
            int index_D = -1;

            // Each of the four draws maps onto 0 to 4 in equal bands of 0.2. For example, rand0 =
            // 0.45 fails the first two tests and gives index 2, and a draw of exactly 1 falls to
            // the else and gives 4.
            if (rand0 < 0.2f)
            {
                index_A = 0;
            }
            else if (rand0 < 0.4f)
            {
                index_A = 1;
            }
            else if (rand0 < 0.6f)
            {
                index_A = 2;
            }
            else if (rand0 < 0.8f)
            {
                index_A = 3;
            }
            else
            {
                index_A = 4;
            }

            if (rand1 < 0.2f)
            {
                index_B = 0;
            }
            else if (rand1 < 0.4f)
            {
                index_B = 1;
            }
            else if (rand1 < 0.6f)
            {
                index_B = 2;
            }
            else if (rand1 < 0.8f)
            {
                index_B = 3;
            }
            else
            {
                index_B = 4;
            }

            if (rand2 < 0.2f)
            {
                index_C = 0;
            }
            else if (rand2 < 0.4f)
            {
                index_C = 1;
            }
            else if (rand2 < 0.6f)
            {
                index_C = 2;
            }
            else if (rand2 < 0.8f)
            {
                index_C = 3;
            }
            else
            {
                index_C = 4;
            }

            if (rand3 < 0.2f)
            {
                index_D = 0;
            }
            else if (rand3 < 0.4f)
            {
                index_D = 1;
            }
            else if (rand3 < 0.6f)
            {
                index_D = 2;
            }
            else if (rand3 < 0.8f)
            {
                index_D = 3;
            }
            else
            {
                index_D = 4;
            }

            // index_A and index_B choose the prefab, and index_C and index_D choose the speaking
            // NPC. Both labels share one duration of 0.5 to 1.5 seconds.
            StartCoroutine(FunnyTalk(index_A, 1f + offset, _NPC_A[index_C]));
            StartCoroutine(FunnyTalk(index_B, 1f + offset, _NPC_B[index_D]));
            
            _nowTime = 0;
        }
        else
        {
            _nowTime += Time.deltaTime;
        }
    }

    private IEnumerator FunnyTalk(int index, float during, GameObject targetOBJ)
    {
        Quaternion myQuat = Quaternion.Euler(Vector3.zero);

        // SetParent keeps world scale by changing localScale, so localScale is reset to one to
        // take the parent's scale. The "Talk" object is looked up on every call.
        GameObject newTalk = Instantiate(myTalks[index], targetOBJ.transform.position, myQuat);

        GameObject parentUI = GameObject.Find("Talk");

        newTalk.transform.SetParent(parentUI.transform);
        newTalk.transform.localScale = new Vector3(1, 1, 1);

        TextMeshProUGUI talkText = newTalk.GetComponent<TextMeshProUGUI>();

        Vector3 offsetPos = new Vector3(0, offsetY, 0);

        float initTime = 0;

        // Only this fade-in loop moves the label to the NPC plus offsetY, so during the hold and
        // fade-out the label stays where the NPC last was.
        while (initTime < during)
        {
            initTime += Time.deltaTime;

            float alpha = Mathf.Lerp(0, 1, initTime / during);

            talkText.color = new Color(0.75f, 0.75f, 0.75f, alpha);
            
            newTalk.transform.position = targetOBJ.transform.position + offsetPos;

            yield return null;
        }

        talkText.color = new Color(0.75f, 0.75f, 0.75f, 1);

        yield return new WaitForSeconds(during);

        // initTime starts just past during and counts back down, so the fade-out takes about as
        // long as the fade-in and a label lives about three times during.
        while (initTime > 0)
        {
            initTime -= Time.deltaTime;

            float alpha = Mathf.Lerp(0, 1, initTime / during);

            talkText.color = new Color(0.75f, 0.75f, 0.75f, alpha);

            yield return null;
        }

        Destroy(newTalk);

        yield return null;
    }
}
