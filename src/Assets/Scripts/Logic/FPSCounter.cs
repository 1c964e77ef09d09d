/*
 * Measures frame rate in an endless coroutine started from Start: each pass counts frames over
 * about frequency seconds and writes the rounded rate to FramesPerSec and the required GUIText.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(GUIText))]
public class FPSCounter : MonoBehaviour
{
    public float frequency = 0.5f;
    
    public int FramesPerSec { get; protected set; }
    
    private void Start()
    {
        StartCoroutine(FPS());
    }
    
    private IEnumerator FPS()
    {
        for(;;)
        {
            // Capture frame-per-second
            int lastFrameCount = Time.frameCount;
            float lastTime = Time.realtimeSinceStartup;
            yield return new WaitForSeconds(frequency);
            // Real time is measured because WaitForSeconds follows scaled time; for example, 30
            // frames over 0.5 s gives 60.
            float timeSpan = Time.realtimeSinceStartup - lastTime;
			int frameCount = Time.frameCount - lastFrameCount;
            
            // Display it
            FramesPerSec = Mathf.RoundToInt(frameCount / timeSpan);
            gameObject.GetComponent<GUIText>().text = FramesPerSec.ToString() + " fps";
        }
    }
}
