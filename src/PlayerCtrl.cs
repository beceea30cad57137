using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Moves the object from WASD input and starts a rock-paper-scissors bout when it touches a member
/// of the opposing tag.
/// </summary>
public class PlayerCtrl : MonoBehaviour
{
    public float playerMoveSpeed = 3;

    public Vector3 offsetPos = Vector3.zero;

    private Rigidbody _playerRigidbody;
    private SpriteRenderer _playerRenderer;

    private int _counter = 0;

    public GameObject _fightUI0;
    public GameObject _fightUI1;
    public GameObject _fightUI2;

    // Start is called before the first frame update
    private void Start()
    {
        _playerRigidbody = gameObject.GetComponent<Rigidbody>();
        _playerRenderer  = gameObject.GetComponent<SpriteRenderer>();
    }

    private void FixedUpdate()
    {
        Vector3 moveVector = Vector3.zero;

        if (Input.GetKey(KeyCode.W))
        {
            moveVector += Vector3.forward;
        }
        if (Input.GetKey(KeyCode.S))
        {
            moveVector += Vector3.back;
        }
        if (Input.GetKey(KeyCode.A))
        {
            moveVector += Vector3.left;
        }
        if (Input.GetKey(KeyCode.D))
        {
            moveVector += Vector3.right;
        }

        if (moveVector != Vector3.zero)
        {
            if (moveVector.x != 0)
            {
                // The sprite is flipped when moving right, which implies the art faces left by
                // default; the flip keeps its last state when moving only in Z.
                _playerRenderer.flipX = moveVector.x > 0;
            }

            // Diagonal input is not normalised, so diagonal speed is about 1.41 times the set
            // speed.
            _playerRigidbody.MovePosition(transform.position + playerMoveSpeed * moveVector * Time.deltaTime);

            // Up to ten small upward pushes are added per ground contact, and the counter resets
            // on any collision, giving a hop while walking.
            if (_counter < 10)
            {
                _counter++;
                _playerRigidbody.AddForce(new Vector3(0, 3, 0));
            }
        }
    }

    private void OnCollisionEnter(Collision other)
    {
        _counter = 0;

        // Any tag other than NPC_A is treated as group B, so the opposing tag is NPC_A. The tag is
        // read now, as the team switch changes it.
        string otherTag = (gameObject.tag == "NPC_A") ? "NPC_B" : "NPC_A";

        if (other.gameObject.CompareTag(otherTag))
        {
            StartCoroutine(Fight(1, other.gameObject));
        }
    }

    private IEnumerator Fight(float during, GameObject other)
    {
        Quaternion myQuat = Quaternion.Euler(Vector3.zero);

        float rand0 = Random.Range(0, 1f);
        // The picks have chances of 0.3, 0.3 and 0.4.
        GameObject targetUI = (rand0 < 0.3f) ? _fightUI0 : ((rand0 < 0.6f) ? _fightUI1 : _fightUI2);

        GameObject temp = Instantiate(targetUI, gameObject.transform.position + offsetPos, myQuat);

        temp.transform.SetParent(gameObject.transform);
        
        // The wait lets the other side's own collision handler spawn its sign, its newest child,
        // before it is read.
        yield return new WaitForSeconds(0.1f);

        Transform otherUI = null;

        while (otherUI == null)
        {
            // GetChild throws when there are no children, so the loop waits for the first one.
            if (other.transform.childCount > 0)
                otherUI = other.transform.GetChild(other.transform.childCount - 1);
            
            yield return null;
        }

        // The matching relies on Unity's "(Clone)" suffix on instantiated prefab names; sign 0
        // loses to 1 and beats 2; 1 beats 0 and loses to 2; 2 loses to 0 and beats 1; equal signs
        // freeze nobody.
        if (temp.name == "fightUI0(Clone)")
        {
            if (otherUI.name == "fightUI1(Clone)")
            {
                StartCoroutine(StopFunc(1f, gameObject));
            }
            else if (otherUI.name == "fightUI2(Clone)")
            {
                StartCoroutine(StopFunc(1f, other));
            }
        }

        if (temp.name == "fightUI1(Clone)")
        {
            if (otherUI.name == "fightUI0(Clone)")
            {
                StartCoroutine(StopFunc(1f, other));
            }
            else if (otherUI.name == "fightUI2(Clone)")
            {
                StartCoroutine(StopFunc(1f, gameObject));
            }
        }

        if (temp.name == "fightUI2(Clone)")
        {
            if (otherUI.name == "fightUI0(Clone)")
            {
                StartCoroutine(StopFunc(1f, gameObject));

            }
            else if (otherUI.name == "fightUI1(Clone)")
            {
                StartCoroutine(StopFunc(1f, other));
            }
        }

        yield return new WaitForSeconds(during);

        Destroy(temp);
    }

    /// <summary>
    /// Freezes horizontal movement for the duration while vertical movement and gravity keep
    /// working.
    /// </summary>
    private IEnumerator StopFunc(float during, GameObject target)
    {
        Rigidbody targetRigidbody = target.GetComponent<Rigidbody>();

        targetRigidbody.constraints |= RigidbodyConstraints.FreezePositionX;
        targetRigidbody.constraints |= RigidbodyConstraints.FreezePositionZ;

        yield return new WaitForSeconds(during);

        // Clears the two bits, so both sides of a bout freezing the same loser free it again.
        targetRigidbody.constraints &= ~RigidbodyConstraints.FreezePositionX;
        targetRigidbody.constraints &= ~RigidbodyConstraints.FreezePositionZ;
    }
}
