/*
 * Trigger handler for a crane hook that moves props in two phases chosen by GamePlay's flags. In
 * loading, an empty hook picks up the level's prop type, and touching the trailer drops it into
 * one of two trailer slots; the second drop returns control to GamePlay's driving mode. In
 * unloading, an empty hook lifts a prop off the trailer, and touching an object under an "Unload"
 * root drops it there. The second drop sets off a coroutine that unlocks the next level and shows
 * the completion dialog. The three children of the hook's first grandchild mark what is being
 * carried: 0 for a pillar, 1 for a girder, 2 for a road block.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class LoadingCrane : MonoBehaviour
{
    public GamePlay  gamePlay;
    public GameObject levelComplete;

    /// <summary>
    /// Number of props dropped at the unload site by this instance; reaching exactly 2 completes
    /// the level, so a third drop does not schedule the dialog again.
    /// </summary>
    private int       unloadCount = 0;

    void OnTriggerEnter (Collider collider)
    {
        Debug.Log (collider.gameObject.name);

        // isLoading is checked first, so the unloading logic runs only while loading is off.
        // Within each phase, the hook counts as empty when none of the three carried-prop markers
        // is active, and only an empty hook can pick something up.
        if (gamePlay.isLoading)
        {
            //Fixing Loaded Props
            if(!this.transform.GetChild(0).GetChild(0).GetChild(0).gameObject.activeSelf 
                && !this.transform.GetChild(0).GetChild(0).GetChild(1).gameObject.activeSelf 
                && !this.transform.GetChild(0).GetChild(0).GetChild(2).gameObject.activeSelf) 
            {
                //On Pillars Collection
                if (collider.gameObject.name.Contains ("Pillar") && PlayerPrefs.GetInt ("LevelId", 0) == 2)
                {
                    // A pillar is taken only on level 2 (girders on 5, road blocks on 7); the
                    // touched piece is hidden so the carried marker stands in for it.
                    this.transform.GetChild (0).GetChild (0).GetChild (0).gameObject.SetActive (true);
                    collider.gameObject.SetActive (false);
                }
                //On Girders Collection
                else if (collider.gameObject.name.Contains ("Girder") && PlayerPrefs.GetInt ("LevelId", 0) == 5)
                {
                    this.transform.GetChild (0).GetChild (0).GetChild (1).gameObject.SetActive (true);
                    collider.gameObject.SetActive (false);
                }
                //On Road Blocks Collection
                else if (collider.gameObject.name.Contains ("RoadBlock") && PlayerPrefs.GetInt ("LevelId", 0) == 7)
                {
                    this.transform.GetChild (0).GetChild (0).GetChild (2).gameObject.SetActive (true);
                    // For road blocks the collider's parent is hidden, not the collider object
                    // itself.
                    collider.transform.parent.gameObject.SetActive (false);
                }
            }
            //Loading props to Trailer
            else if (collider.gameObject.name.Contains ("Trailer")) 
            {
                // Carried prop type maps to trailer children: pillar to child 3, girder to child
                // 4, road block to child 5, each found under the parent of the trailer collider.
                if (this.transform.GetChild (0).GetChild (0).GetChild (0).gameObject.activeSelf) 
                {
                    this.transform.GetChild (0).GetChild (0).GetChild (0).gameObject.SetActive (false);
                    collider.transform.parent.GetChild (3).gameObject.SetActive (true);

                    // Each trailer slot takes two pieces: the first drop shows its child 0, and
                    // the second shows child 1, disables the MeshCollider under the hook and
                    // switches to driving. For example, the second pillar drop shows child 3's
                    // child 1 and hands control back to the truck.
                    if (!collider.transform.parent.GetChild (3).GetChild (0).gameObject.activeSelf)
                    {
                        collider.transform.parent.GetChild (3).GetChild (0).gameObject.SetActive (true);
                    } else 
                    {
                        collider.transform.parent.GetChild (3).GetChild (1).gameObject.SetActive (true);
                        this.transform.GetChild (0).GetChild (0).GetComponent<MeshCollider>().enabled = false;
                        gamePlay.TruckTrailerDrivingMode();
                    }
                }
                else if (this.transform.GetChild (0).GetChild (0).GetChild (1).gameObject.activeSelf) 
                {
                    // Same two-piece sequence as for pillars, using trailer child 4 for girders.
                    this.transform.GetChild (0).GetChild (0).GetChild (1).gameObject.SetActive (false);
                    collider.transform.parent.GetChild (4).gameObject.SetActive (true);

                    if (!collider.transform.parent.GetChild (4).GetChild (0).gameObject.activeSelf)
                    {
                        collider.transform.parent.GetChild (4).GetChild (0).gameObject.SetActive (true);
                    } 
                    else 
                    {
                        collider.transform.parent.GetChild (4).GetChild (1).gameObject.SetActive (true);
                        this.transform.GetChild (0).GetChild (0).GetComponent<MeshCollider>().enabled = false;
                        gamePlay.TruckTrailerDrivingMode();
                    }
                }
                else if (this.transform.GetChild (0).GetChild (0).GetChild (2).gameObject.activeSelf) 
                {
                    // Same two-piece sequence, using trailer child 5 for road blocks.
                    this.transform.GetChild (0).GetChild (0).GetChild (2).gameObject.SetActive (false);
                    collider.transform.parent.GetChild (5).gameObject.SetActive (true);

                    if (!collider.transform.parent.GetChild (5).GetChild (0).gameObject.activeSelf)
                    {
                        collider.transform.parent.GetChild (5).GetChild (0).gameObject.SetActive (true);
                    } 
                    else 
                    {
                        collider.transform.parent.GetChild (5).GetChild (1).gameObject.SetActive (true);
                        this.transform.GetChild (0).GetChild (0).GetComponent<MeshCollider>().enabled = false;
                        gamePlay.TruckTrailerDrivingMode();
                    }
                }
            }
        }
        else if (gamePlay.isUnloading)
        {
            //Removing Loaded Props
            if(!this.transform.GetChild(0).GetChild(0).GetChild(0).gameObject.activeSelf 
                && !this.transform.GetChild(0).GetChild(0).GetChild(1).gameObject.activeSelf 
                && !this.transform.GetChild(0).GetChild(0).GetChild(2).gameObject.activeSelf) 
            {
                // Lifting a prop off the trailer: the touched piece's parent must be active and
                // its name must contain "Pillars", "Girders" or "RoadBlocks", which also decides
                // which carried marker is switched on.
                if (collider.gameObject.name.Contains ("Pillar") || collider.gameObject.name.Contains ("Girder") || collider.gameObject.name.Contains ("RoadBlock")) 
                {
                    if (collider.transform.parent.gameObject.activeSelf && collider.transform.parent.name.Contains("Pillars"))
                    {
                        // Pieces leave in order: if child 0 is still shown it is hidden first; on
                        // the next lift child 1 and then the whole group are hidden, so two lifts
                        // empty a slot.
                        if (collider.transform.parent.GetChild (0).gameObject.activeSelf)
                        {
                            collider.transform.parent.GetChild (0).gameObject.SetActive (false);
                        } 
                        else 
                        {
                            collider.transform.parent.GetChild (1).gameObject.SetActive (false);
                            collider.transform.parent.gameObject.SetActive (false);
                        }

                        this.transform.GetChild (0).GetChild (0).GetChild (0).gameObject.SetActive (true);
                    }
                    else if (collider.transform.parent.gameObject.activeSelf && collider.transform.parent.name.Contains("Girders")) 
                    {
                        if (collider.transform.parent.GetChild (0).gameObject.activeSelf)
                        {
                            collider.transform.parent.GetChild (0).gameObject.SetActive (false);
                        } 
                        else 
                        {
                            collider.transform.parent.GetChild (1).gameObject.SetActive (false);
                            collider.transform.parent.gameObject.SetActive (false);
                        }

                        this.transform.GetChild (0).GetChild (0).GetChild (1).gameObject.SetActive (true);
                    }
                    else if (collider.transform.parent.gameObject.activeSelf && collider.transform.parent.name.Contains("RoadBlocks")) 
                    {
                        if (collider.transform.parent.GetChild (0).gameObject.activeSelf)
                        {
                            collider.transform.parent.GetChild (0).gameObject.SetActive (false);
                        } 
                        else 
                        {
                            collider.transform.parent.GetChild (1).gameObject.SetActive (false);
                            collider.transform.parent.gameObject.SetActive (false);
                        }

                        this.transform.GetChild (0).GetChild (0).GetChild (2).gameObject.SetActive (true);
                    }
                }
            }
            //Unloading Props from Trailer
            else if (collider.transform.root.name.Contains("Unload")) 
            {
                // Dropping at the unload site: the carried marker decides which of the site's
                // children 4, 5 or 6 is shown, and children 0 to 3 under the same parent are
                // hidden.
                if (this.transform.GetChild (0).GetChild (0).GetChild (0).gameObject.activeSelf) 
                {
                    this.transform.GetChild (0).GetChild (0).GetChild (0).gameObject.SetActive (false);
                    collider.transform.parent.GetChild (4).gameObject.SetActive (true);
                    for (int i = 0; i < 4; i++) 
                    {
                        collider.transform.parent.GetChild (i).gameObject.SetActive (false);
                    }
                    // Example: the first drop leaves unloadCount at 1; the second makes it 2 and
                    // schedules the dialog 2 seconds later.
                    unloadCount++;
                    if (unloadCount == 2)
                    {
                        StartCoroutine (WaitForLevelCompleteDialog (2));
                    }
                } 
                else if (this.transform.GetChild (0).GetChild (0).GetChild (1).gameObject.activeSelf) 
                {
                    this.transform.GetChild (0).GetChild (0).GetChild (1).gameObject.SetActive (false);
                    collider.transform.parent.GetChild (5).gameObject.SetActive (true);

                    for (int i = 0; i < 4; i++) 
                    {
                        collider.transform.parent.GetChild (i).gameObject.SetActive (false);
                    }
                    unloadCount++;
                    if (unloadCount == 2)
                    {
                        StartCoroutine (WaitForLevelCompleteDialog (2));
                    }
                } 
                else if (this.transform.GetChild (0).GetChild (0).GetChild (2).gameObject.activeSelf) 
                {
                    this.transform.GetChild (0).GetChild (0).GetChild (2).gameObject.SetActive (false);
                    collider.transform.parent.GetChild (6).gameObject.SetActive (true);
                    for (int i = 0; i < 4; i++) 
                    {
                        collider.transform.parent.GetChild (i).gameObject.SetActive (false);
                    }
                    unloadCount++;
                    if (unloadCount == 2)
                    {
                        StartCoroutine (WaitForLevelCompleteDialog (2));
                    }
                }
            }
        }
    }

    /// <summary>
    /// The wait runs in scaled time before the game is paused, so the dialog appears after the
    /// delay rather than stalling.
    /// </summary>
    IEnumerator WaitForLevelCompleteDialog (float waitTime) 
    {
        yield return new WaitForSeconds (waitTime);
        // Unlocks one more level only when the level just played is the highest unlocked; for
        // example, LevelId 5 with UnlockedLevels 5 becomes 6, and replaying level 3 leaves it
        // unchanged.
        if (PlayerPrefs.GetInt ("LevelId", 1) == PlayerPrefs.GetInt ("UnlockedLevels", 1))
        {
            PlayerPrefs.SetInt ("UnlockedLevels", PlayerPrefs.GetInt ("UnlockedLevels", 1) + 1);
        }
        // Copies the text of the active "Time" object into the dialog's first child; Find returns
        // only active objects.
        levelComplete.transform.GetChild (0).GetComponent<Text>().text = GameObject.Find("Time").GetComponent<Text>().text;
        levelComplete.SetActive (true);
        MoPubAds.showBanner();
        MoPubAds.showAd(MoPubAds._interstitialOnGpEndId);
        // Freezes the game behind the dialog; GamePlay's OnNext, OnHome and OnRestart handlers set
        // the time scale back to 1.
        Time.timeScale = 0;
    }
}
