/*
 * Carries a request result to SendMessage callbacks, copied from a finished WWW or built from
 * cached bytes.
 */
using UnityEngine;

public class WebData {

	public byte[] bytes;
	public string text;
	public string error;
	public string url;
	#region TBR
	public WebData(WWW web){
		bytes = web.bytes;
		text = web.text;
		error = web.error;
		url = web.url;
	}
	#endregion
	/// <summary>
	/// Used for cache reads: url holds the local path, and text and error stay null.
	/// </summary>
	public WebData(string fileName, byte[] data)
    {
        bytes = data;
        text = null;
        error = null;
        url = fileName;
    }

    private WebData() { }
}
