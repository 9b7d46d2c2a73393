/*
 * Every frame, aims this object at Parking2 on level 10, otherwise at Parking1.
 */
using UnityEngine;

public class Arrow : MonoBehaviour {

	void Update () {

		if (PlayerPrefs.GetInt ("LevelId", 0) != 10) {
			transform.LookAt(GameObject.Find("Parking1").transform);
		} else {
			transform.LookAt(GameObject.Find("Parking2").transform);
		}
	
	}
}
