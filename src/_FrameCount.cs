using System;
using UnityEngine;

public class _FrameCount : MonoBehaviour {
  public float frameRate;

  public float updateFrequency = 1.0f;
  public bool showInBuild = true;
  public bool isIdle;

  public string freeMem = string.Empty;
  
  // private fields to track frame data
  private int frames;
  private float elapsedTime;
  
  void Awake() {
    // reset everything
    frames = 0;
    // A value of -1 leaves the frame rate at the platform default instead of a fixed cap.
    UnityEngine.Application.targetFrameRate = -1;
    
  }
  
  void Update () {
	  // While idle, frames and time are not counted, so frameRate keeps its last value.
	  if (!isIdle) {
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
	  }
  }

  void GetFreeMem() {
    float freeBytes = System.GC.GetTotalMemory(false);
    string unit="bytes";
    // Values above 1024 are shown in KB, so 2048 bytes reads as 2.00KB.
    if (freeBytes > 1024.0) {
      unit="KB";
      freeBytes /= 1024.0f;
    }
    freeMem = freeBytes.ToString("f2")+unit;
  }

}
