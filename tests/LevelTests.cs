/*
 * Drives Level the way the example does and checks the scene objects, PlayerPrefs and
 * Time.timeScale that GamePlay's handlers leave behind. Play clears prefs, resets the time scale,
 * stores the level and loads a fresh scene before running commands. Run adds commands to the
 * current scene. Get reads objects by name from Level.objects, so a name read after a reload gives
 * the new build's object. Output swaps Console.Out around one command to read what it prints, such
 * as the ad unit shown.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Plays the levels through the example's scene and commands. PlayerPrefs, the time scale and the
/// scene are shared, so the tests stay in this one class and run one at a time, each from a fresh
/// scene and fresh prefs.
/// </summary>
public class LevelTests
{
    /// <summary>
    /// Starts level 2's task and loads both pillars: each is taken with Hook1 and then set down on
    /// TrailerBed.
    /// </summary>
    static readonly string[] loadTwoPillars =
    {
        "ok", "touch Hook1 Pillar1", "touch Hook1 TrailerBed", "touch Hook1 Pillar2", "touch Hook1 TrailerBed"
    };

    /// <summary>
    /// Parks at Parking1Area, which hands work to Hook2, then moves each loaded pillar to its drop
    /// zone.
    /// </summary>
    static readonly string[] unloadTwoPillars =
    {
        "touch Truck Parking1Area", "touch Hook2 LoadedPillar1", "touch Hook2 DropZone1", "touch Hook2 LoadedPillar2", "touch Hook2 DropZone2"
    };

    static void Play (int level, params string[] commands)
    {
        // Clears prefs left by earlier tests, such as UnlockedLevels, and undoes a time scale of 0
        // left by pause or a completed level.
        PlayerPrefs.DeleteAll ();
        PlayerPrefs.SetInt ("LevelId", level);
        Time.timeScale = 1;
        Level.Load ();
        Run (commands);
    }

    static void Run (params string[] commands)
    {
        foreach (string command in commands)
        {
            Level.Run (command);
        }
    }

    static GameObject Get (string name)
    {
        // References held across a reload point at the old scene's objects, so tests look names up
        // again after restart or next.
        return Level.objects[name];
    }

    static string TextOf (string name)
    {
        return Get (name).GetComponent<Text> ().text;
    }

    static GamePlay Game
    {
        get { return Get ("GamePlay").GetComponent<GamePlay> (); }
    }

    static EVP.VehicleCameraController Camera
    {
        get { return Get ("Camera").GetComponent<EVP.VehicleCameraController> (); }
    }

    static string Output (string command)
    {
        StringWriter output = new StringWriter ();
        // The previous writer is kept and put back after the command, so later output reaches the
        // console again.
        TextWriter console = Console.Out;
        Console.SetOut (output);
        Level.Run (command);
        Console.SetOut (console);
        return output.ToString ();
    }

    [Fact]
    public void LevelStartShowsObjectiveAndEarlierBridgeGroups ()
    {
        Play (7);
        // Level 7 shows bridge groups 0 and 1 at start but not 2; level 0 keeps Build's default
        // text and shows no section.
        Assert.Equal ("> PICK ROAD PATCHES WITH FIX CRANE AND LOAD IT TO TRUCK.\n> DRIVE TRUCK TO BRIDGE CONSTRUCTION SITE AND UNLOAD ROAD PATCHES.", TextOf ("ObjectiveText"));
        Assert.True (Get ("BridgeSection0a").activeSelf && Get ("BridgeSection1b").activeSelf);
        Assert.False (Get ("BridgeSection2a").activeSelf);

        Play (0);
        Assert.Equal ("> BUILD THE BRIDGE.", TextOf ("ObjectiveText"));
        Assert.False (Get ("BridgeSection0a").activeSelf);
    }

    [Fact]
    public void OkSetsUpTheLevelsVehicleOrCrane ()
    {
        Play (1, "ok");
        Assert.False (Get ("ObjectiveDialog").activeSelf);
        Assert.True (Get ("DumperTruck").activeSelf && Get ("DrivingControls").activeSelf);
        Assert.Equal (EVP.VehicleCameraController.Mode.SmoothFollow, Camera.mode);
        Assert.Same (Get ("DumperTruck").transform, Camera.target);
        // Tuples compare field by field: a follow distance of 20 at height 12.5 for the dumper
        // truck.
        Assert.Equal ((20f, 12.5f), (Camera.smoothFollowSettings.distance, Camera.smoothFollowSettings.height));

        Play (5, "ok");
        Assert.True (Get ("LoadingCrane").GetComponent<FixedCraneControls> ().enabled);
        Assert.True (Get ("GirdersBoundary").GetComponent<MeshRenderer> ().enabled);
        Assert.False (Get ("PillarsBoundary").GetComponent<MeshRenderer> ().enabled);
        Assert.True (Get ("OperationalControls").activeSelf && Get ("TruckTrailer").activeSelf);
        Assert.Equal (EVP.VehicleCameraController.Mode.MouseOrbit, Camera.mode);
        Assert.Same (Get ("LoadingCrane").transform, Camera.target);
        // The orbit distance is 50 around the loading crane on level 5 and 400 around the
        // construction crane on level 6.
        Assert.Equal (50, Camera.orbitSettings.distance);

        Play (6, "ok");
        Assert.True (Get ("ConstructionCrane").activeSelf && Get ("ConstructionProps").activeSelf);
        Assert.True (Get ("ConstructionCrane").GetComponent<FixedCraneControls> ().enabled);
        Assert.True (Get ("PointGroup1").activeSelf);
        Assert.False (Get ("PointGroup0").activeSelf || Get ("PointGroup2").activeSelf);
        Assert.Same (Get ("ConstructionCrane").transform, Camera.target);
        Assert.Equal (400, Camera.orbitSettings.distance);
    }

    [Fact]
    public void PauseShowsTheObjectiveAndStopsTimeUntilResume ()
    {
        Play (3, "pause");
        Assert.True (Get ("Paused").activeSelf);
        Assert.Equal (TextOf ("ObjectiveText"), TextOf ("PausedText"));
        Assert.Equal (0, Time.timeScale);

        Run ("resume");
        Assert.False (Get ("Paused").activeSelf);
        Assert.Equal (1, Time.timeScale);
    }

    [Fact]
    public void HomeAndRestartShowTheInterstitialOnlyFromThePausedPanel ()
    {
        Play (3);
        // Home without pause shows no interstitial but still asks for scene 0.
        Assert.DoesNotContain (MoPubAds._interstitialOnGpEndId, Output ("home"));
        Assert.Equal (0, Level.asked);

        Play (3, "pause");
        Assert.Contains (MoPubAds._interstitialOnGpEndId, Output ("home"));
        Assert.Equal (0, Level.asked);
        // Leaving from the paused panel puts the time scale back to 1.
        Assert.Equal (1, Time.timeScale);

        Play (3, "pause");
        Assert.Contains (MoPubAds._interstitialOnGpEndId, Output ("restart"));
        Assert.Equal (1, Level.asked);
        Assert.Equal (1, Time.timeScale);
        // Restart keeps the stored level and asks for scene 1, whose first frame Run then gives.
        Assert.Equal (3, PlayerPrefs.GetInt ("LevelId", 0));
        Assert.False (Get ("Paused").activeSelf);
    }

    [Fact]
    public void NextLoadsTheFollowingLevel ()
    {
        Play (4, "next");
        // Next stores 4 + 1 = 5, and the reloaded objective starts with level 5's girders task.
        Assert.Equal (5, PlayerPrefs.GetInt ("LevelId", 0));
        Assert.Equal (1, Level.asked);
        Assert.StartsWith ("> PICK GIRDERS", TextOf ("ObjectiveText"));
    }

    [Fact]
    public void RaceAndBrakeHoldTheLastInput ()
    {
        Play (10, "race 1");
        Assert.Equal (1, GamePlay.race);
        Run ("brake -1");
        Assert.Equal (-1, GamePlay.race);
    }

    [Fact]
    public void SliderMovesTheActiveHookToItsTargetAndTimeScaleZeroHoldsIt ()
    {
        // Hook1 starts at local z 100; with slider 0.1, 300 frames (5 s at scale 1) leave it
        // between 180 and 180.4, while Hook2 stays at 100.
        Play (2, "ok", "slider 0.1", "frames 300");
        Transform hook = Get ("Hook1").transform;
        Assert.InRange (hook.localPosition.z, 180, 180.4f);
        Assert.Equal (100, Get ("Hook2").transform.localPosition.z);

        Run ("pause", "slider 0", "frames 60");
        // While paused the scale is 0, and the hook is expected to hold through 60 frames even
        // with the slider at 0, then return near 100 after resume.
        Assert.InRange (hook.localPosition.z, 180, 180.4f);
        Run ("resume", "frames 300");
        Assert.InRange (hook.localPosition.z, 99.6f, 100);
    }

    [Fact]
    public void LoadingTakesOnlyTheLevelsPropsAndTwoOnTheTrailerDriveOff ()
    {
        Play (2, "ok", "touch Hook1 Girder1");
        // Level 2 takes pillars only, so touching a girder leaves it in place and the hook empty.
        Assert.True (Get ("Girder1").activeSelf);
        Assert.False (Get ("Hook1CarriedGirder").activeSelf);

        Run (loadTwoPillars);
        Assert.True (Get ("LoadedPillar1").activeSelf && Get ("LoadedPillar2").activeSelf);
        Assert.False (Get ("Pillar1").activeSelf || Get ("Hook1CarriedPillar").activeSelf);
        Assert.False (Get ("Hook1Head").GetComponent<MeshCollider> ().enabled);
        Assert.False (Get ("TrailerBed").GetComponent<MeshCollider> ().enabled);
        Assert.True (Get ("DrivingControls").activeSelf);
        Assert.False (Get ("OperationalControls").activeSelf || Get ("LoadingStop").activeSelf);
        Assert.True (Game.truckController.enabled && Game.trailerController.enabled && Get ("TrailerWheelColliders").activeSelf);
        Assert.False (Get ("Truck").GetComponent<Rigidbody> ().isKinematic);
        Assert.Same (Get ("Truck").transform, Camera.target);
        // The rig is followed at 45, farther than the dumper truck's 20.
        Assert.Equal (45, Camera.smoothFollowSettings.distance);

        Play (7, "ok", "touch Hook1 RoadBlock1");
        Assert.False (Get ("RoadPatch1").activeSelf);
        Assert.True (Get ("Hook1CarriedRoadBlock").activeSelf);
    }

    [Fact]
    public void Parking1SwitchesToTheUnloadingCraneWithTheRigParked ()
    {
        Play (2, loadTwoPillars);
        Run ("touch Truck Parking2Area");
        // Parking2 does not start unloading on level 2.
        Assert.False (Game.isUnloading);

        Run ("touch Truck Parking1Area");
        Assert.True (Game.isUnloading && !Game.isLoading);
        Assert.False (Get ("LoadingCrane").GetComponent<FixedCraneControls> ().enabled);
        Assert.True (Get ("UnloadingCrane").GetComponent<FixedCraneControls> ().enabled);
        Assert.Same (Get ("UnloadingCrane").transform, Camera.target);
        Assert.True (Get ("Truck").GetComponent<Rigidbody> ().isKinematic && Get ("Trailer").GetComponent<Rigidbody> ().isKinematic);
        Assert.False (Game.truckController.enabled || Game.trailerController.enabled);
        Assert.False (Get ("TruckWheelColliders").activeSelf || Get ("TrailerWheelColliders").activeSelf);
    }

    [Fact]
    public void TwoDropsCompleteTheLevelAndUnlockOnlyFromTheHighestLevel ()
    {
        Play (2, loadTwoPillars);
        PlayerPrefs.SetInt ("UnlockedLevels", 2);
        // [..3] runs the park, the first pick and the first drop; one drop alone gives no
        // completion after 130 frames.
        Run (unloadTwoPillars[..3]);
        Run ("frames 130");
        Assert.False (Get ("LevelComplete").activeSelf);
        Run (unloadTwoPillars[3..]);
        Assert.True (Get ("DroppedPillar1").activeSelf && Get ("DroppedPillar2").activeSelf);
        Assert.False (Get ("DropZone1").activeSelf || Get ("DropMark13").activeSelf || Get ("Pillars").activeSelf);
        Run ("frames 100");
        Assert.False (Get ("LevelComplete").activeSelf);
        // Completion comes after more than 100 and at most 130 frames past the second drop, about
        // 1.67 to 2.17 s at scale 1.
        Run ("frames 30");
        Assert.True (Get ("LevelComplete").activeSelf);
        Assert.Equal ("01:30", TextOf ("LevelCompleteText"));
        // Finishing level 2 with UnlockedLevels at 2 raises it to 3, and completion leaves the
        // time scale at 0.
        Assert.Equal (3, PlayerPrefs.GetInt ("UnlockedLevels", 1));
        Assert.Equal (0, Time.timeScale);

        Play (2, loadTwoPillars);
        PlayerPrefs.SetInt ("UnlockedLevels", 5);
        Run (unloadTwoPillars);
        Run ("frames 130");
        Assert.True (Get ("LevelComplete").activeSelf);
        // With UnlockedLevels already at 5, replaying level 2 leaves it at 5.
        Assert.Equal (5, PlayerPrefs.GetInt ("UnlockedLevels", 1));
    }

    [Fact]
    public void RollerSmoothsTheRoadAndCompletesOnceAll24PiecesAreSmooth ()
    {
        Play (9, "ok", "frames 1");
        // Set after Play, since Play clears all prefs.
        PlayerPrefs.SetInt ("UnlockedLevels", 9);
        Assert.Equal ("RoughRoad", Get ("BridgeRoad1").GetComponent<MeshRenderer> ().material.name);
        Assert.Equal ("RoughRoad", Get ("Kerb24").GetComponent<MeshRenderer> ().material.name);

        Run ("steer RollerWheelFront 30", "frames 1");
        Assert.Equal (30, Get ("RollerBodyFront").transform.localRotation.eulerAngles.y, 0.01f);

        Run ("touch SteamRoller BridgeRoad1");
        Assert.Equal ("SmoothRoad", Get ("BridgeRoad1").GetComponent<MeshRenderer> ().material.name);
        Assert.Equal ("RoughRoad", Get ("BridgeRoad2").GetComponent<MeshRenderer> ().material.name);
        for (int i = 2; i <= 23; i++)
        {
            // Pieces 2 to 23, each followed by a Parking1Area touch that is expected not to count;
            // with piece 24 still rough, 70 frames bring no completion.
            Run ("touch SteamRoller BridgeRoad" + i, "touch SteamRoller Parking1Area");
        }
        Run ("frames 70");
        Assert.False (Get ("LevelComplete").activeSelf);

        Run ("touch SteamRoller BridgeRoad1", "frames 70");
        // Touching a smooth piece again does not complete; piece 24, the last rough one, does, and
        // UnlockedLevels goes from 9 to 10.
        Assert.False (Get ("LevelComplete").activeSelf);
        Run ("touch SteamRoller BridgeRoad24", "frames 70");
        Assert.True (Get ("LevelComplete").activeSelf);
        Assert.Equal (10, PlayerPrefs.GetInt ("UnlockedLevels", 1));
    }

    [Fact]
    public void Level10CompletesAtParking2WithoutUnlocking ()
    {
        Play (10, "ok");
        PlayerPrefs.SetInt ("UnlockedLevels", 10);
        Assert.True (Get ("Cargo").activeSelf && Game.truckController.enabled);
        // Level 10 starts with the cargo shown, the truck drivable and the trailer bed closed to
        // props.
        Assert.False (Get ("TrailerBed").GetComponent<MeshCollider> ().enabled);

        Run ("touch Truck Parking1Area", "frames 70");
        Assert.False (Game.isUnloading || Get ("LevelComplete").activeSelf);
        Run ("touch Truck Parking2Area", "frames 70");
        Assert.True (Get ("LevelComplete").activeSelf);
        // On level 10 the completion panel shows without its text, and UnlockedLevels stays at 10.
        Assert.False (Get ("LevelCompleteText").activeSelf);
        Assert.Equal ("01:30", TextOf ("LevelCompleteText"));
        Assert.Equal (10, PlayerPrefs.GetInt ("UnlockedLevels", 1));
    }

    [Fact]
    public void ArrowFacesParking1AndParking2OnLevel10 ()
    {
        Play (3);
        // The Arrow sits at the origin: toward Parking1 at (100, 0, 100) the yaw is atan2(100,
        // 100) = 45 degrees, and toward Parking2 at (100, 0, -100) it is atan2(100, -100) = 135.
        Assert.Equal (45, Get ("Arrow").transform.rotation.eulerAngles.y, 0.01f);
        Play (10);
        Assert.Equal (135, Get ("Arrow").transform.rotation.eulerAngles.y, 0.01f);
    }

    [Fact]
    public void RemoveAdsStaysUntilThePurchaseKeyIsSet ()
    {
        Play (1, "frames 5");
        Assert.True (Get ("RemoveAds").activeSelf);
        // The key is checked on frames after the first: one frame after it is set, RemoveAds is
        // hidden.
        PlayerPrefs.SetInt (MoPubAds._RemoveAdPrefs, 1);
        Run ("frames 1");
        Assert.False (Get ("RemoveAds").activeSelf);
    }
}
