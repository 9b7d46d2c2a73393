/*
 * Runs one level of a bridge-building game: reads the level number from PlayerPrefs "LevelId",
 * shows that level's objective, and when the player dismisses it, switches on the matching vehicle
 * or crane setup. The isLoading, isUnloading and isConstructing flags are shared state: OnOk or
 * Parking sets them, and FixedCraneMode and OnSlider read them to pick a crane and a hook.
 * LoadingCrane reads them to decide whether a trigger picks up or drops a prop, and it calls
 * TruckTrailerDrivingMode to hand control back to the truck. Pause, home, restart and next-level
 * handlers reset Time.timeScale because a pause or level-complete dialog sets it to 0.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.SceneManagement;

public class GamePlay : MonoBehaviour
{
    public Text               objectiveText;
    public GameObject         paused;
    [HideInInspector]
    public bool               isLoading = false;
    [HideInInspector]
    public bool               isUnloading = false;
    [HideInInspector]
    public bool               isConstructing = false;
    public EVP.VehicleCameraController cameraController;
    public GameObject         drivingControls;
    public GameObject         operationalControls;
    public Slider             slider;
    public Transform          loadingCrane;
    public Transform          unloadingCrane;
    public Transform          constructionCrane;
    public Transform          hook1;
    public Transform          hook2;
    public Transform          hook3;
    public GameObject         dumperTruck;
    public GameObject         concreteMixer;
    public GameObject         steamRoller;
    // Level - 10 
    public GameObject         truckTrailer;
    public CarController      truckController;
    public GameObject         truckWheelColliders;
    public TrailerController  trailerController;
    public GameObject         trailerWheelColliders;
    public GameObject         constructionProps;
    public GameObject         constructionPoints;
    public Transform          bridge;

    /// <summary>
    /// Static, so a single value is shared by every GamePlay instance; OnRace and OnBrake both
    /// write the slider value they are given into it.
    /// </summary>
    public static float       race = 0;

    /// <summary>
    /// Use this for initialization
    /// </summary>
    void Start ()
    {
        GoogleAnalyticsV4.getInstance().LogScreen("GamePlay");
        // The banner stays hidden during play; the level-complete coroutines in the other scripts
        // show it again.
        MoPubAds.hideBanner();
        
        // With no saved "LevelId" the default 0 matches no case, so the objective text stays as
        // authored in the scene.
        SetLevelObjective(PlayerPrefs.GetInt("LevelId", 0));

        // Bridge groups unlock cumulatively by level: for example, level 7 passes the >3 and >6
        // checks, so children 0 and 1 of the bridge are activated and child 2 is not; level 9 or
        // 10 activates all three.
        if (PlayerPrefs.GetInt("LevelId", 0) > 3)
        {
            for (int i = 0; i < bridge.GetChild(0).childCount; i++)
            {
                bridge.GetChild(0).GetChild(i).gameObject.SetActive(true);
            }

            if (PlayerPrefs.GetInt("LevelId", 0) > 6)
            {
                for (int i = 0; i < bridge.GetChild(1).childCount; i++)
                {
                    bridge.GetChild(1).GetChild(i).gameObject.SetActive(true);
                }

                if (PlayerPrefs.GetInt("LevelId", 0) > 8)
                {
                    for (int i = 0; i < bridge.GetChild(2).childCount; i++)
                    {
                        bridge.GetChild(2).GetChild(i).gameObject.SetActive(true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Update is called every frame, if the MonoBehaviour is enabled.
    /// </summary>
    void Update()
    {
        // GameObject.Find returns only active objects, so once the button is deactivated this
        // check finds nothing and the inner branch no longer runs.
        if (PlayerPrefs.GetInt(MoPubAds._RemoveAdPrefs, 0) == 1)
        {
            if (GameObject.Find("RemoveAds"))
            {
                GameObject.Find("RemoveAds").SetActive(false);
            }
        }
    }

    //
    //  SetLevelObjective
    //  @desc   Shows corresponding levels objective message.
    //
    void SetLevelObjective(int levelId)
    {
        // Each of levels 1 to 10 gets one upper-cased message; any other id leaves the text
        // unchanged.
        switch (levelId)
        {
            case 1:
                objectiveText.text = ("> Drive dumper truck to bridge construction site and unload concrete blocks to make base.").ToUpper();
                break;
            case 2:
                objectiveText.text = "> Pick pillars with fix crane and load it to truck.\n> Drive truck to bridge construction site and unload pillars.".ToUpper();
                break;
            case 3:
                objectiveText.text = ("> Start construction by placing pillars on their respective places.").ToUpper();
                break;
            case 4:
                objectiveText.text = ("> Drive concrete mixer vehicle to site and unload concrete there.").ToUpper();
                break;
            case 5:
                objectiveText.text = ("> Pick girders with fix crane and load it to truck.\n> Drive truck to bridge construction site and unload girders.").ToUpper();
                break;
            case 6:
                objectiveText.text = ("> Place girders on specified points with the help of crane.").ToUpper();
                break;
            case 7:
                objectiveText.text = "> Pick road patches with fix crane and load it to truck.\n> Drive truck to bridge construction site and unload road patches.".ToUpper();
                break;
            case 8:
                objectiveText.text = ("> Pick and adjust road patches on specific positions.").ToUpper();
                break;
            case 9:
                objectiveText.text = ("> Drive roller on road and smoothen road with it.").ToUpper();
                break;
            case 10:
                objectiveText.text = ("> Drive truck on newly constructed bridge to deliver cargo across river.").ToUpper();
                break;
        }
    }

    //
    //  OnOk
    //  @desc   On dialog ok button pressed.
    //
    public void OnOk()
    {
        // Hides the whole objective dialog, which is the text's parent, not just the text.
        objectiveText.transform.parent.gameObject.SetActive(false);

        // Levels with crane control driving mode
        if (PlayerPrefs.GetInt("LevelId", 0) == 2)
        {
            GameObject.Find("PillarsBoundary").GetComponent<MeshRenderer>().enabled = true;
        }
        else if (PlayerPrefs.GetInt("LevelId", 0) == 5)
        {
            GameObject.Find("GirdersBoundary").GetComponent<MeshRenderer>().enabled = true;
        }
        else if (PlayerPrefs.GetInt("LevelId", 0) == 7)
        {
            GameObject.Find("RoadBlocksBoundary").GetComponent<MeshRenderer>().enabled = true;
        }

        if (PlayerPrefs.GetInt("LevelId", 0) == 1)
        {
            drivingControls.SetActive(true);
            dumperTruck.SetActive(true);
            cameraController.mode = EVP.VehicleCameraController.Mode.SmoothFollow;
            cameraController.target = dumperTruck.transform;
            cameraController.smoothFollowSettings.distance = 20;
            cameraController.smoothFollowSettings.height = 12.5f;
        }

        if (PlayerPrefs.GetInt("LevelId", 0) == 4)
        {
            drivingControls.SetActive(true);
            concreteMixer.SetActive(true);
            cameraController.mode = EVP.VehicleCameraController.Mode.SmoothFollow;
            cameraController.target = concreteMixer.transform;
            cameraController.smoothFollowSettings.distance = 20;
            cameraController.smoothFollowSettings.height = 12.5f;
        }

        // The flag must be set before FixedCraneMode, because that method branches on it to pick
        // the loading crane (levels 2, 5, 7) or the construction crane (levels 3, 6, 8).
        if (PlayerPrefs.GetInt("LevelId", 0) == 2 || PlayerPrefs.GetInt("LevelId", 0) == 5 || PlayerPrefs.GetInt("LevelId", 0) == 7)
        {
            isLoading = true;
            FixedCraneMode();
        }

        if (PlayerPrefs.GetInt("LevelId", 0) == 3 || PlayerPrefs.GetInt("LevelId", 0) == 6 || PlayerPrefs.GetInt("LevelId", 0) == 8)
        {
            isConstructing = true;
            FixedCraneMode();
        }

        if (PlayerPrefs.GetInt("LevelId", 0) == 9)
        {
            drivingControls.SetActive(true);
            steamRoller.SetActive(true);
            cameraController.mode = EVP.VehicleCameraController.Mode.SmoothFollow;
            cameraController.target = steamRoller.transform;
            cameraController.smoothFollowSettings.distance = 20;
            cameraController.smoothFollowSettings.height = 12.5f;
            // Moves the camera straight onto the roller so the smooth-follow camera starts beside
            // it.
            cameraController.transform.position = steamRoller.transform.position;
        }


        if (PlayerPrefs.GetInt("LevelId", 0) == 10)
        {
            drivingControls.SetActive(true);
            // The truck and trailer are posed before being activated, so they appear at this spot
            // and not where they were placed in the scene.
            truckTrailer.transform.position = new Vector3(735, 254.7f, -63f);
            truckTrailer.transform.rotation = Quaternion.Euler(new Vector3(-7.5f, -60, 0));

            // Same trailer collider change that TruckTrailerDrivingMode makes; child 6 of the
            // trailer is switched on only for this level.
            trailerController.transform.GetChild(0).GetComponent<MeshCollider>().enabled = false;
            trailerController.transform.GetChild(6).gameObject.SetActive(true);

            truckTrailer.SetActive(true);
            cameraController.mode = EVP.VehicleCameraController.Mode.SmoothFollow;
            cameraController.target = truckController.transform;
            cameraController.smoothFollowSettings.distance = 45;
            cameraController.smoothFollowSettings.height = 10;
            // Reverses the frozen state that the unloading crane mode applies: the bodies move
            // under physics again and both controllers and wheel colliders run.
            truckController.GetComponent<Rigidbody>().isKinematic = false;
            truckController.enabled = true;
            truckWheelColliders.SetActive(true);

            trailerController.GetComponent<Rigidbody>().isKinematic = false;
            trailerController.enabled = true;
            trailerWheelColliders.SetActive(true);
        }
    }

    public void OnPause()
    {
        paused.SetActive(true);
        // Copies the current objective into the pause panel's first child, so the pause screen
        // repeats the level's instructions.
        paused.transform.GetChild(0).GetComponent<Text>().text = objectiveText.text;
        // Stops scaled time, which also halts any WaitForSeconds coroutine and the hook coroutines
        // until OnResume or a scene load.
        Time.timeScale = 0;
    }

    public void OnHome()
    {
        if(paused.activeSelf){
            MoPubAds.showAd(MoPubAds._interstitialOnGpEndId);

        }
        // Time.timeScale is global and survives scene loads, so it has to be set back to 1 here or
        // the next scene would start frozen.
        SceneManager.LoadScene(0);
        Time.timeScale = 1;
    }

    public void OnRestart()
    {
        if(paused.activeSelf){
            MoPubAds.showAd(MoPubAds._interstitialOnGpEndId);

        }
        SceneManager.LoadScene(1);
        Time.timeScale = 1;
    }

    public void OnResume()
    {
        paused.SetActive(false);
        Time.timeScale = 1;
    }

    public void OnNext()
    {
        // Advances the saved level before reloading scene 1, so the reloaded scene's Start reads
        // the next level's id.
        PlayerPrefs.SetInt("LevelId", PlayerPrefs.GetInt("LevelId", 1) + 1);
        SceneManager.LoadScene(1);
        Time.timeScale = 1;
    }

    public void OnRace(float val)
    {
        // Stores the raw input value in the shared static race field.
        race = val;
    }

    public void OnBrake(float val)
    {
        race = val;
    }

    public void OnSlider()
    {
        // The target hook position is 100 + 800 × slider.value along local z; for example,
        // slider.value 0.5 gives 500, so a hook at z 300 moves forward and a hook at z 650 moves
        // back. Only the hooks whose mode flag is set respond.
        if (isLoading)
        {
            if (hook1.localPosition.z < 100 + (800 * slider.value))
            {
                StartCoroutine(MoveHookForward(hook1));
            }
            else
            {
                StartCoroutine(MoveHookBackward(hook1));
            }
        }

        if (isUnloading)
        {
            if (hook2.localPosition.z < 100 + (800 * slider.value))
            {
                StartCoroutine(MoveHookForward(hook2));
            }
            else
            {
                StartCoroutine(MoveHookBackward(hook2));
            }
        }

        if (isConstructing)
        {
            if (hook3.localPosition.z < 100 + (800 * slider.value))
            {
                StartCoroutine(MoveHookForward(hook3));
            }
            else
            {
                StartCoroutine(MoveHookBackward(hook3));
            }
        }
    }

    IEnumerator MoveHookForward(Transform hook)
    {
        // Waiting zero seconds still yields, so each 0.4 step lands on a later frame instead of in
        // one loop.
        yield return new WaitForSeconds(0);
        if (hook.localPosition.z < 100 + (800 * slider.value))
        {
            // Moves 0.4 units per step and starts a fresh coroutine for the next step. The slider
            // is re-read on every step, so the hook stops once it reaches or passes the current
            // target.
            hook.localPosition = new Vector3(hook.localPosition.x, hook.localPosition.y, hook.localPosition.z + 0.4f);
            StartCoroutine(MoveHookForward(hook));
        }
    }

    IEnumerator MoveHookBackward(Transform hook)
    {
        yield return new WaitForSeconds(0);
        if (hook.localPosition.z > 100 + (800 * slider.value))
        {
            hook.localPosition = new Vector3(hook.localPosition.x, hook.localPosition.y, hook.localPosition.z - 0.4f);
            StartCoroutine(MoveHookBackward(hook));
        }
    }

    public void FixedCraneMode()
    {
        // Swaps the driving UI for the crane UI and an orbit camera. isLoading wins over
        // isUnloading, which wins over isConstructing, so Parking clears isLoading before setting
        // isUnloading.
        drivingControls.SetActive(false);
        operationalControls.SetActive(true);
        cameraController.mode = EVP.VehicleCameraController.Mode.MouseOrbit;

        if (isLoading)
        {
            truckTrailer.SetActive(true);
            cameraController.target = loadingCrane;
            cameraController.orbitSettings.distance = 50;
            loadingCrane.GetComponent<FixedCraneControls>().enabled = true;
        }
        else if (isUnloading)
        {
            cameraController.target = unloadingCrane;
            cameraController.orbitSettings.distance = 50;

            // Hands crane control from the loading crane to the unloading crane.
            loadingCrane.GetComponent<FixedCraneControls>().enabled = false;
            // Resets the shared slider so the unloading hook's target starts at z 100 rather than
            // where the loading crane left it.
            slider.value = 0;
            unloadingCrane.GetComponent<FixedCraneControls>().enabled = true;

            // Freezes the truck and trailer (kinematic bodies, controllers and wheel colliders
            // off) so they stay still under the unloading crane.
            truckController.GetComponent<Rigidbody>().isKinematic = true;
            truckController.enabled = false;
            truckWheelColliders.SetActive(false);

            trailerController.GetComponent<Rigidbody>().isKinematic = true;
            trailerController.enabled = false;
            trailerWheelColliders.SetActive(false);
        }
        else if (isConstructing)
        {
            constructionCrane.gameObject.SetActive(true);
            constructionProps.SetActive(true);
            // Each construction level shows its own set of target points: level 3 uses child 0,
            // level 6 child 1, level 8 child 2.
            if (PlayerPrefs.GetInt("LevelId", 0) == 3)
            {
                constructionPoints.transform.GetChild(0).gameObject.SetActive(true);
            }
            else if (PlayerPrefs.GetInt("LevelId", 0) == 6)
            {
                constructionPoints.transform.GetChild(1).gameObject.SetActive(true);
            }
            else if (PlayerPrefs.GetInt("LevelId", 0) == 8)
            {
                constructionPoints.transform.GetChild(2).gameObject.SetActive(true);
            }
            cameraController.target = constructionCrane;
            // The construction crane is orbited from 400 units, much farther out than the 50 used
            // for the loading and unloading cranes.
            cameraController.orbitSettings.distance = 400;
            constructionCrane.GetComponent<FixedCraneControls>().enabled = true;
        }

    }

    public void TruckTrailerDrivingMode()
    {
        // Switches from crane operation back to driving the truck and trailer. It undoes the
        // frozen state set for unloading and uses the same camera distance and height as level 10.
        operationalControls.SetActive(false);
        drivingControls.SetActive(true);
        truckController.GetComponent<Rigidbody>().isKinematic = false;
        truckController.enabled = true;
        truckWheelColliders.SetActive(true);

        trailerController.GetComponent<Rigidbody>().isKinematic = false;
        trailerController.enabled = true;
        trailerWheelColliders.SetActive(true);

        trailerController.transform.GetChild(0).GetComponent<MeshCollider>().enabled = false;

        cameraController.mode = EVP.VehicleCameraController.Mode.SmoothFollow;
        cameraController.target = truckController.transform;
        cameraController.smoothFollowSettings.distance = 45;
        cameraController.smoothFollowSettings.height = 10;

        // Hides the truck-trailer object's first child once driving resumes.
        truckTrailer.transform.GetChild(0).gameObject.SetActive(false);
    }

}
