/*
 * Holds one shared quaternion, starting as the identity rotation.
 */
using UnityEngine;
public class BasicRotation : MonoBehaviour {

	public static Quaternion rotation = Quaternion.Euler (new Vector3 (0,0,0));

	public BasicRotation() {}
}
