/*
 * Trigger for the parking zones. On levels other than 10, reaching "Parking1" switches GamePlay
 * from loading to unloading crane mode. On level 10, reaching "Parking2" shows the completion
 * dialog after one second and pauses the game.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class Parking : MonoBehaviour
{
    public GamePlay   gamePlay;
    public GameObject levelComplete;
    private bool      isCompleting = false;

    void OnTriggerEnter (Collider collider)
    {
        if (PlayerPrefs.GetInt ("LevelId", 0) != 10)
        {
            if (collider.transform.root.name.Contains ("Parking1"))
            {
                // isLoading is cleared first because FixedCraneMode checks it before isUnloading.
                gamePlay.isLoading = false;
                gamePlay.isUnloading = true;
                gamePlay.FixedCraneMode ();
            }
        } else 
        {
            // isCompleting makes the completion start only once, even if several colliders of the
            // vehicle enter the zone.
            if (collider.transform.root.name.Contains ("Parking2") && !isCompleting)
            {
                isCompleting = true;
                StartCoroutine (WaitForLevelCompleteDialog (1));
            }
        }
    }

    IEnumerator WaitForLevelCompleteDialog (float waitTime) 
    {
        yield return new WaitForSeconds (waitTime);
        levelComplete.transform.GetChild (0).gameObject.SetActive (false);
        levelComplete.transform.GetChild (0).GetComponent<Text>().text = GameObject.Find("Time").GetComponent<Text>().text;
        levelComplete.SetActive (true);
        MoPubAds.showBanner();
        MoPubAds.showAd(MoPubAds._interstitialOnGpEndId);
        Time.timeScale = 0;
    }
}
