/*
 * Bridge-road rolling for the roller level: the roller repaints each road piece it drives over and
 * counts the pieces. Once 24 distinct pieces are repainted, it unlocks the next level, shows the
 * completion dialog and pauses the game.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class SteamRoller : MonoBehaviour
{
    public Transform    wheelFront;
    public Transform    bodyFront;
    public Transform    roads;
    public Material     oldMaterial;
    public Material     newMaterial;

    private int         counter = 0;
    public GameObject   levelComplete;

    void Start ()
    {
        // Resets every road piece and each piece's direct children to the old material, so the
        // sharedMaterial check in OnTriggerEnter starts from a state where nothing counts as
        // repainted.
        for (int i = 0; i < roads.childCount; i++) 
        {
            roads.GetChild (i).GetComponent<MeshRenderer> ().material = oldMaterial;
            for (int j = 0; j < roads.GetChild(i).childCount; j++) 
            {
                roads.GetChild (i).GetChild(j).GetComponent<MeshRenderer> ().material = oldMaterial;
            }
        }
    }


    void Update ()
    {
        // Copies only the front wheel's local yaw onto the front body, so the body turns with the
        // steering and ignores wheel roll.
        bodyFront.localRotation = Quaternion.Euler (0, wheelFront.localRotation.eulerAngles.y, 0);
    }

    void OnTriggerEnter (Collider collider)
    {
        // Counts each piece once, when it is first painted, so driving over a piece twice counts
        // once. Assigning .material gives that renderer its own material instance.
        if (collider.name.Contains ("BridgeRoad") && collider.GetComponent<MeshRenderer> ().sharedMaterial != newMaterial) 
        {
            collider.GetComponent<MeshRenderer> ().material = newMaterial;
            counter++;

            // The counter only goes up, so the equality holds on exactly one trigger and the
            // dialog is scheduled once.
            if (counter == 24) 
            {
                StartCoroutine (WaitForLevelCompleteDialog (1));
            }
        }
    }

    IEnumerator WaitForLevelCompleteDialog (float waitTime) 
    {
        yield return new WaitForSeconds (waitTime);
        if (PlayerPrefs.GetInt ("LevelId", 1) == PlayerPrefs.GetInt ("UnlockedLevels", 1))
        {
            PlayerPrefs.SetInt ("UnlockedLevels", PlayerPrefs.GetInt ("UnlockedLevels", 1) + 1);
        }
        levelComplete.transform.GetChild (0).GetComponent<Text>().text = GameObject.Find("Time").GetComponent<Text>().text;
        levelComplete.SetActive (true);
        MoPubAds.showBanner();
        MoPubAds.showAd(MoPubAds._interstitialOnGpEndId);
        Time.timeScale = 0;
    }
}
