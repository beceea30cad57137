/*
 * Paints the blocks a character touches with its team value and nudges two shared status bars. On
 * the player object, it also swaps team at fixed times and ends the round. OnTriggerEnter starts a
 * half-second FastChange on each block whose value differs. Update watches bar A and starts EndW
 * once; EndW fades in the win text and then runs UIChange.TheEnd.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class BlockChange : MonoBehaviour
{
    /// <summary>
    /// Team value, expected to be 0 or 1. It is the block colour target and chooses the tag in
    /// Update.
    /// </summary>
    public int value;
    public bool isPlayer;
    private UIChange _uiChange;
    private Image _statusBarA;
    private Image _statusBarB;
    private bool _isEnd;
    // Start is called before the first frame update
    void Start()
    {
        _uiChange = GameObject.Find("Main Camera").GetComponent<UIChange>();
        _statusBarA = GameObject.Find("StatusBarA").GetComponent<Image>();
        _statusBarB = GameObject.Find("StatusBarB").GetComponent<Image>();
    }

    // Update is called once per frame
    void Update()
    {
        if(isPlayer)
        {
            // A team 1 character switches to team 0 (tag NPC_B) once Time.time passes 62.5 s. A
            // team 0 character switches to team 1 (NPC_A) between 52.5 s and 62.5 s.
            if(Time.time > 62.5f && value == 1)
            {
                value = 0;
                gameObject.tag = "NPC_B";
            }
            else if(Time.time > 52.5f && Time.time <= 62.5f && value == 0)
            {
                value = 1;
                gameObject.tag = "NPC_A";
            }

            if(value == 0)
            {
                // This check runs only while the object is on team 0. _isEnd stops EndW from
                // restarting on every frame once bar A is above 0.75.
                if(!_isEnd && _statusBarA.material.GetFloat("_Value") > 0.75f)
                {
                    _isEnd = true;
                    StartCoroutine(EndW(1f));
                }
            }
   
        }
    }

    void OnTriggerEnter(Collider other)
    {
        var blockRenderer = other.gameObject.GetComponent<Renderer>();
        var lastValue = blockRenderer.material.GetFloat("_Value");
        // A block is repainted only when its _Value is more than 0.1 away from this team's value.
        if(other.transform.CompareTag("Block") & Mathf.Abs(lastValue - value) > 0.1f)    
        {
            Image _getUI = null;
            Image _changeUI = null;
            if(value < 0.1f)  
            {
                _getUI = _statusBarA;
                _changeUI = _statusBarB;
            }
            else if(value > 0.9f)   
            {
                _getUI = _statusBarB;
                _changeUI = _statusBarA;
            }
            
            var lastFloat = _getUI.material.GetFloat("_Value");
            // Both bars move the same way: team 0 subtracts 0.005 from each and team 1 adds it, so
            // team 1 moves a bar from 0.50 to 0.505.
            float _UIValue = value < 0.1f ? -1f : 1f;
            _getUI.material.SetFloat("_Value", lastFloat + 0.005f * _UIValue);
            var lastFloat2 = _changeUI.material.GetFloat("_Value");
            _changeUI.material.SetFloat("_Value", lastFloat2 + 0.005f * _UIValue);

            StartCoroutine(FastChange(blockRenderer));
        }    
    }
    
    /// <summary>
    /// Lerp clamps the fraction, so the block reaches the target value within 0.5 s, and the final
    /// SetFloat holds it there.
    /// </summary>
    IEnumerator FastChange(Renderer blockRenderer)
    {
        Material blockMaterial = blockRenderer.material;
        float startValue = blockMaterial.GetFloat("_Value");
        float targetValue = value;
        float initTime = 0.0f;
        float during = 0.5f;
        while (initTime < during)
        {
            initTime += Time.deltaTime;
            var lerpData = Mathf.Lerp(startValue, targetValue, initTime/during);
            blockMaterial.SetFloat("_Value", lerpData);
            yield return null;
        }
        blockMaterial.SetFloat("_Value", targetValue);
        yield return null;
    }

    /// <summary>
    /// Fades the Win text to opaque grey over during seconds, then starts TheEnd as a coroutine on
    /// this object.
    /// </summary>
    IEnumerator EndW(float during)
    {
        TextMeshProUGUI target = 
            GameObject.Find("Win").GetComponent<TextMeshProUGUI>();
        float initTime = 0.0f;
        while (initTime < during)
        {
            initTime += Time.deltaTime;
            var alpha = Mathf.Lerp(0, 1f, initTime/during);
            target.color = new Color(0.75f, 0.75f, 0.75f, alpha);
            yield return null;
        }
        StartCoroutine(_uiChange.TheEnd(1f));
    }
}
