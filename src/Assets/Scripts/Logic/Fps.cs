/*
 * Shows an on-screen frame-rate label: the Start coroutine refreshes the text every 0.6 s at
 * normal time scale, or sets "Pause" otherwise, and OnGUI draws it.
 */
using UnityEngine;
using System.Collections;

public class Fps : MonoBehaviour
{
    string label = string.Empty;
    float count;

    IEnumerator Start()
    {
        Application.targetFrameRate = -1;
        GUI.depth = 2;
        while (true)
        {
            if (Time.timeScale == 1.0f)
            {
                yield return new WaitForSeconds(0.1f);
                // The rate comes from a single frame's duration, so a deltaTime of 0.02 gives 50.
                count = (1 / Time.deltaTime);
                label = "FPS :" + (Mathf.Round(count));
            }
            else
            {
                label = "Pause";
            }
            yield return new WaitForSeconds(0.5f);
        }
    }

    void OnGUI()
    {
        GUI.Label(new Rect(5, 40, 100, 25), label);
    }
}
