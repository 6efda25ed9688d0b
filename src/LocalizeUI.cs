/*
 * On Awake, reloads the LNG table, sets each Text to the entry for the key at the same index, then
 * removes this component.
 */
using UnityEngine;
using UnityEngine.UI;


public class LocalizeUI : MonoBehaviour {
	public Text[] txt;
	public string[] key;

	void Awake()
	{
		LNG.Init ();

		if (txt.Length != key.Length)
		{						
			Debug.LogError("Unbalanced Text and LNG.keys in LocalizeUI for " + gameObject.name);
			Debug.Break();
		}
		else
		{
			for (int i=0;i<txt.Length;i++)
			{				
				txt[i].text= LNG.Get(key[i],key[i]+" not found!");
			}
		}
		Destroy(this);
	}

}
