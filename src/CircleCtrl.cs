using UnityEngine;

public class CircleCtrl : MonoBehaviour
{

    private GameObject _myCircle;
    private GameObject _myPlayer;

    // Start is called before the first frame update
    void Start()
    {
        _myCircle = GameObject.Find("Circle");
        _myPlayer = GameObject.Find("Player");
    }

    // Update is called once per frame
    void Update()
    {
        // Keeps the circle under the player at its own height.
        var _myPos = _myPlayer.transform.position;
        _myPos.y = _myCircle.transform.position.y;
        _myCircle.transform.position = _myPos;
    }
}
