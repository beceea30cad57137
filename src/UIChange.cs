/*
 * Plays a timed sequence of screen effects keyed to Time.time. Start caches the vignette intensity
 * and the Text, Think and Mask objects, then runs the first vignette pulse with Text0. Update
 * advances two counters: _stage0 flashes the mask black while showing Think0 to Think8 between 5
 * and 65 seconds, and _stage1 pulses the vignette with Text1 to Text3 at 20, 50 and 70 seconds.
 * The last of these also fades to black and quits, and Mid turns StatusBar2 red at 45 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Rendering.PostProcessing;

public class UIChange : MonoBehaviour
{
    private PostProcessVolume _postVolume;
    private FloatParameter _vignetteIntensity;

    private GameObject[] _myTexts;
    private GameObject[] _myThinks;
    private GameObject _myMask;

    /// <summary>
    /// Each counter goes up by one as its step fires, so every step runs once. _stage0 stops at 9
    /// and _stage1 at 3, where no branch matches.
    /// </summary>
    private int _stage0 = 0;
    private int _stage1 = 0;

    // Start is called before the first frame update
    private void Start()
    {
        _postVolume = gameObject.GetComponent<PostProcessVolume>();

        Vignette vignette = _postVolume.profile.GetSetting<Vignette>();
        
        _vignetteIntensity = vignette.intensity;

        // These objects must be active at Start for Find to see them; the coroutines show and hide
        // them only through colour alpha.
        _myTexts = new GameObject[4];

        _myTexts[0] = GameObject.Find("Text0");
        _myTexts[1] = GameObject.Find("Text1");
        _myTexts[2] = GameObject.Find("Text2");
        _myTexts[3] = GameObject.Find("Text3");

        _myThinks = new GameObject[9];

        _myThinks[0] = GameObject.Find("Think0");
        _myThinks[1] = GameObject.Find("Think1");
        _myThinks[2] = GameObject.Find("Think2");
        _myThinks[3] = GameObject.Find("Think3");
        _myThinks[4] = GameObject.Find("Think4");
        _myThinks[5] = GameObject.Find("Think5");
        _myThinks[6] = GameObject.Find("Think6");
        _myThinks[7] = GameObject.Find("Think7");
        _myThinks[8] = GameObject.Find("Think8");

        _myMask = GameObject.Find("Mask");

        StartCoroutine(FunnyEffect0(1f));
        StartCoroutine(FunnyText0(0, 1f));
    }

    // Update is called once per frame
    private void Update()
    {
        // Each branch needs both its time and the exact stage, so at most one step fires per
        // frame. If a long frame passes two thresholds, the steps still fire in order, the second
        // on a later frame. Post-increment passes the old stage: at 12 s with _stage0 = 1, Think1
        // shows for 1 s and _stage0 becomes 2.
        if (Time.time > 65 && _stage0 == 8)
        {
            StartCoroutine(FunnyEffect1(3));

            StartCoroutine(FunnyText1(_stage0++, 3));
        }
        else if (Time.time > 60 && _stage0 == 7)
        {
            StartCoroutine(FunnyEffect1(1));

            StartCoroutine(FunnyText1(_stage0++, 1));
        }
        else if (Time.time > 55 && _stage0 == 6)
        {
            StartCoroutine(FunnyEffect1(1));

            StartCoroutine(FunnyText1(_stage0++, 1));
        }
        else if (Time.time > 45 && _stage0 == 5)
        {
            Mid();

            StartCoroutine(FunnyEffect1(1.5f));

            StartCoroutine(FunnyText1(_stage0++, 1.5f));
        }
        else if (Time.time > 37.5f && _stage0 == 4)
        {
            StartCoroutine(FunnyEffect1(1.5f));

            StartCoroutine(FunnyText1(_stage0++, 1.5f));
        }
        else if (Time.time > 25 && _stage0 == 3)
        {
            StartCoroutine(FunnyEffect1(1.5f));

            StartCoroutine(FunnyText1(_stage0++, 1.5f));
        }
        else if (Time.time > 15 && _stage0 == 2)
        {
            StartCoroutine(FunnyEffect1(1f));

            StartCoroutine(FunnyText1(_stage0++, 1f));
        }
        else if (Time.time > 10 && _stage0 == 1)
        {
            StartCoroutine(FunnyEffect1(1f));

            StartCoroutine(FunnyText1(_stage0++, 1f));
        }
        else if (Time.time > 5 && _stage0 == 0)
        {
            StartCoroutine(FunnyEffect1(1f));

            StartCoroutine(FunnyText1(_stage0++, 1f));
        }



        // Pre-increment passes the new stage, so stages 0, 1 and 2 show Text1, Text2 and Text3;
        // Text0 was shown from Start.
        if (Time.time > 70 && _stage1 == 2)
        {
            StartCoroutine(FunnyEffect0(1f));

            StartCoroutine(FunnyText0(++_stage1, 1f));

            StartCoroutine(TheEnd(1f));
        }
        else if (Time.time > 50 && _stage1 == 1)
        {
            StartCoroutine(FunnyEffect0(1f));

            StartCoroutine(FunnyText0(++_stage1, 1f));
        }
        else if (Time.time > 20 && _stage1 == 0)
        {
            StartCoroutine(FunnyEffect0(1f));

            StartCoroutine(FunnyText0(++_stage1, 1f));
        }
    }

    private void Mid()
    {
        Image statusBar2 = GameObject.Find("StatusBar2").GetComponent<Image>();
        statusBar2.material.SetColor("_Color0", new Color(0.85f, 0, 0));
        statusBar2.material.SetColor("_Color1", new Color(0.85f, 0, 0));
    }

    /// <summary>
    /// Fades the mask from clear to black over during, waits one more frame and quits, which the
    /// editor ignores.
    /// </summary>
    public IEnumerator TheEnd(float during)
    {
        Image maskImage = _myMask.GetComponent<Image>();

        float initTime = 0;

        while (initTime < during)
        {
            initTime += Time.deltaTime;

            float alpha = Mathf.Lerp(0, 1, initTime / during);

            maskImage.color = new Color(0, 0, 0, alpha);

            yield return null;
        }

        yield return null;

        Application.Quit();
    }

    /// <summary>
    /// Raises the vignette intensity from 0 to 1 over during, holds it for during, then counts
    /// initTime back down to 0, so a pulse lasts about three times during. Lerp clamps its factor,
    /// so overshoot past either end stays within 0 to 1.
    /// </summary>
    private IEnumerator FunnyEffect0(float during)
    {
        float initTime = 0;

        while (initTime < during)
        {
            initTime += Time.deltaTime;

            _vignetteIntensity.value = Mathf.Lerp(0, 1, initTime / during);

            yield return null;
        }

        _vignetteIntensity.value = 1;

        yield return new WaitForSeconds(during);

        while (initTime > 0)
        {
            initTime -= Time.deltaTime;

            _vignetteIntensity.value = Mathf.Lerp(0, 1, initTime / during);

            yield return null;
        }

        _vignetteIntensity.value = 0;

        yield return null;
    }

    private IEnumerator FunnyText0(int index, float during)
    {
        // Runs alongside FunnyEffect0 with the same duration, so the text fades in step with the
        // vignette.
        TextMeshProUGUI target = _myTexts[index].GetComponent<TextMeshProUGUI>();

        float initTime = 0;

        while (initTime < during)
        {
            initTime += Time.deltaTime;

            float alpha = Mathf.Lerp(0, 1, initTime / during);

            target.color = new Color(0.75f, 0.75f, 0.75f, alpha);

            yield return null;
        }

        target.color = new Color(0.75f, 0.75f, 0.75f, 1);

        yield return new WaitForSeconds(during);

        while (initTime > 0)
        {
            initTime -= Time.deltaTime;

            float alpha = Mathf.Lerp(0, 1, initTime / during);

            target.color = new Color(0.75f, 0.75f, 0.75f, alpha);

            yield return null;
        }

        target.color = new Color(0.75f, 0.75f, 0.75f, 0);

        yield return null;
    }

    private IEnumerator FunnyEffect1(float during)
    {
        // Unlike TheEnd, this snaps the mask fully black and then clear. The 3 s flash at 65 s
        // ends before TheEnd starts at 70 s.
        _myMask.GetComponent<Image>().color = new Color(0, 0, 0, 1);

        yield return new WaitForSeconds(during);

        _myMask.GetComponent<Image>().color = new Color(0, 0, 0, 0);

        yield return null;
    }

    private IEnumerator FunnyText1(int index, float during)
    {
        // Shows the Think text fully white for as long as the mask stays black.
        TextMeshProUGUI target = _myThinks[index].GetComponent<TextMeshProUGUI>();

        target.color = new Color(1, 1, 1, 1);

        yield return new WaitForSeconds(during);

        target.color = new Color(1, 1, 1, 0);

        yield return null;
    }
}
