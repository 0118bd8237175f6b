/*
 * Counts XPText from 1 up to 125 over about one second after a 0.1-second delay, with the clip
 * ticking while the source is idle. Once the final value is shown, it destroys its own GameObject.
 * Start attaches an AudioSource if one is missing and then starts the count.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class XPCounter : MonoBehaviour
{

    public Text XPText;
    private int startValue = 1;
    private AudioSource source;
    public AudioClip clip;

    void Start()
    {
        if (GetComponent<AudioSource>() != null)
        {
            source = GetComponent<AudioSource>();
        }
        else
        {
            gameObject.AddComponent<AudioSource>();
            source = GetComponent<AudioSource>();
        }

        StartXPSXounter();
    }



    // Update is called once per frame
    void Update()
    {

    }
    public void StartXPSXounter()
    {
        StartCoroutine(CountUpToTarget(XPText, 125, 1));

    }
    IEnumerator CountUpToTarget(Text label, int targetVal, float duration, float delay = .1f, string prefix = "")
    {
        if (delay > 0)
            yield return new WaitForSeconds(delay);
        var current = startValue;
        int step = 1;
        while (current < targetVal)
        {
            // This uses the same per-frame step as the one in UIScript: at a deltaTime of 0.02 the
            // step is 125 / 50 = 2.5, truncated to 2, and never less than 1.
            step = (int)(targetVal / (duration / Time.deltaTime));
            if (step == 0)
                step = 1;

            current += step;

            if (!source.isPlaying)
                source.PlayOneShot(clip);
            current = Mathf.Clamp(current, 0, targetVal);
            label.text = prefix + current;
            yield return null;
            // The check runs after the frame yield, so 125 stays visible for one frame before the
            // object is removed.
            if (current == targetVal)
            {
                Destroy(this.gameObject);
            }

        }

    }

}
