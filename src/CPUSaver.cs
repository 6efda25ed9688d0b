/*
 * Measures the frame rate and cuts the target frame rate to 10 once two seconds pass with no input
 * while no model is being built. It restores the unlimited setting (-1) as soon as a key or mouse
 * button is held or building resumes, and sleepTime marks when idling may start.
 */
using UnityEngine;

public class CPUSaver : MonoBehaviour {
    public bool isIdle;
    private float sleepTime;
    public double frameRate;
    private int frames;
    private float elapsedTime;
    private float addTime = 2.0f;
    public double updateFrequency = 1.0;
    int minFrameRate = 10;
    int maxFrameRate = -1;
    void Awake() {
      UnityEngine.Application.targetFrameRate = maxFrameRate;
        sleepTime = Time.time+addTime;
        frames = 0;
    }
	
    void Update() {
        // track your frames and time
        frames++;
        elapsedTime += Time.deltaTime;
        
        // check if its time to update the texts
        if(elapsedTime >= updateFrequency) {
            // calculate your metrics
            frameRate = (frames/elapsedTime);
            elapsedTime = 0;
            frames = 0;
        }
        
        if (GLB.buildingModel) {
            isIdle = false;
            sleepTime = Time.time+addTime; // updates
          if (UnityEngine.Application.targetFrameRate != maxFrameRate) {
            UnityEngine.Application.targetFrameRate = maxFrameRate;
          }
        } else {
            // This applies to the exact frame key is pressed
            if(Input.anyKey) {
                sleepTime = Time.time+addTime; // updates
              if (UnityEngine.Application.targetFrameRate != maxFrameRate) {
                UnityEngine.Application.targetFrameRate = maxFrameRate;
              }
              isIdle = false;
            } else {
                // The rate is only lowered while it is still at the unlimited value, so a rate set
                // elsewhere is left alone.
                if(sleepTime < Time.time) {
                    isIdle = true;
                    if (UnityEngine.Application.targetFrameRate == maxFrameRate)
                      UnityEngine.Application.targetFrameRate = minFrameRate;
                }
            }
        }
    }
}
