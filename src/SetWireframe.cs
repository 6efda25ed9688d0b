/*
 * Toggles wireframe rendering for its camera with the W key. It sets GL.wireframe just before that
 * camera renders and clears it afterwards, so the flag never stays on past this camera.
 */
using UnityEngine;

public class SetWireframe : MonoBehaviour
{
    public bool useWireframe;
    private bool wireframeMode;
    private bool showFPS;

	void Awake () 
    {
        wireframeMode = useWireframe;
        showFPS = PlayerPrefs.GetInt("FPS", 0) == 1;
	}

    void Update()
    {
         if (Input.GetKeyDown("w"))
        {
            wireframeMode = !wireframeMode;            
        }
    }

    void OnPreRender()
    {
        GL.wireframe = wireframeMode;
    }

    void OnPostRender()
    {        
        GL.wireframe = false;
    }
}
