/*
 * When a character hits one of the rival tag, both sides play a random three-sign duel. Each
 * spawns a sign above itself, reads the rival's newest child sign, and freezes the loser's
 * horizontal movement. Both colliding objects receive OnCollisionEnter, so each runs Fight on its
 * own and judges the pair from its own side.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AICtrl : MonoBehaviour
{
    public Vector3 offsetPos = Vector3.zero;

    public GameObject _fightUI0;
    public GameObject _fightUI1;
    public GameObject _fightUI2; 

    
    private string _myTag;
    // Start is called before the first frame update
    void Start()
    {
        _myTag = gameObject.tag;
    }

    void OnCollisionEnter(Collision other)
    {
        // Any tag other than NPC_A, including NPC_B, makes NPC_A the rival.
        string theOtherTag = _myTag == "NPC_A" ? "NPC_B" : "NPC_A";
        if (other.gameObject.CompareTag(theOtherTag))
        {
            StartCoroutine(Fight(1f, other.gameObject));
        }
    }

    IEnumerator Fight(float during, GameObject other)
    {
        var noRotation = Quaternion.Euler(Vector3.zero);
        // A roll below 0.3 gives sign 0, 0.3 up to 0.6 gives sign 1, and the rest gives sign 2, so
        // sign 2 comes up 40% of the time; 0.45 picks sign 1.
        float _random = Random.Range(0f, 1f);
        GameObject _newFightUI = 
            _random < 0.3f ? (_fightUI0) : (_random < 0.6f ? (_fightUI1) : (_fightUI2));
        GameObject temp = 
            Instantiate(_newFightUI, gameObject.transform.position + offsetPos,noRotation);
        
        // Parenting lets the rival find this sign as its newest child.
        temp.transform.SetParent(gameObject.transform);


        // Gives the rival time to spawn its own sign, its newest child; older signs may still be up.
        yield return new WaitForSeconds(0.1f);

        Transform otherUI = null;
        // Polls once per frame until the rival has a child, then takes its last child as the
        // rival's sign.
        while(otherUI == null){
            if(other.transform.childCount > 0)
                otherUI = other.transform.GetChild(other.transform.childCount - 1);
            yield return null;
        }
        // Unity adds the (Clone) suffix on Instantiate, so these only match prefabs named fightUI0
        // to fightUI2. The rules form a cycle: 0 beats 2, 1 beats 0 and 2 beats 1, and equal signs
        // freeze nobody.
        if(temp.name == "fightUI0(Clone)")
        {
           if(otherUI.name == "fightUI1(Clone)")
           {
                StartCoroutine(StopFunc(1f, gameObject));
           }
           if(otherUI.name == "fightUI2(Clone)")
           {
                StartCoroutine(StopFunc(1f, other));
           }
           
        }
        if(temp.name == "fightUI1(Clone)")
        {
            if(otherUI.name == "fightUI0(Clone)")
           {
                StartCoroutine(StopFunc(1f, other));
           }
           
            if(otherUI.name == "fightUI2(Clone)")
           {
                StartCoroutine(StopFunc(1f, gameObject));
           }
           
        }
        if(temp.name == "fightUI2(Clone)")
        {
            if(otherUI.name == "fightUI0(Clone)")
           {
                StartCoroutine(StopFunc(1f, gameObject));
           }
           
            if(otherUI.name == "fightUI1(Clone)")
           {
                StartCoroutine(StopFunc(1f, other));
           }
           
        }
        
        yield return new WaitForSeconds(during);
        Destroy(temp);
    }

    /// <summary>
    /// Uses OR to add X and Z position freezes, so constraints already set are kept. Y movement and
    /// rotation are left alone. The target must have a Rigidbody.
    /// </summary>
    IEnumerator StopFunc(float during, GameObject target)
    {
        var targetRigidbody = target.GetComponent<Rigidbody>();
        targetRigidbody.constraints |= RigidbodyConstraints.FreezePositionX;
        targetRigidbody.constraints |= RigidbodyConstraints.FreezePositionZ;

        yield return new WaitForSeconds(during);

        // Clears the two bits set above.
        targetRigidbody.constraints &= ~RigidbodyConstraints.FreezePositionX;
        targetRigidbody.constraints &= ~RigidbodyConstraints.FreezePositionZ;
    }
}
