/*
 * Builds the gameplay scene from code and drives it from text commands. Load hands Build to
 * SceneManager as its loader, so every scene load goes through Build, including the ones the
 * game's scripts ask for. Build records the index in asked and, for scene 1 only, makes a fresh
 * set of named objects through Make and Crane. Run reads one command, resets asked, and then calls
 * a GamePlay handler or feeds frames and contacts to Engine. Afterwards it checks asked: a reload
 * of scene 1 gets its first frame, and a request for scene 0 makes Run return false. The objects
 * dictionary is the shared index by which commands and tests reach the scene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Plays the engine's part for the gameplay scene (scene 1): builds it in code, runs frames and
/// passes on the player's presses and the physics' contacts.
/// </summary>
public static class Level
{
    /// <summary>
    /// The scene's objects by name, active or not.
    /// </summary>
    public static Dictionary<string, GameObject> objects;

    /// <summary>
    /// The scene that the last command asked for, or -1.
    /// </summary>
    public static int asked = -1;

    /// <summary>
    /// Loads scene 1 for the stored LevelId, as the menu does, and runs its first frame.
    /// </summary>
    public static void Load ()
    {
        // Must be set before LoadScene, which calls loader straight after Engine.Unload; later
        // loads asked for by home, restart and next land in Build through the same field.
        SceneManager.loader = Build;
        SceneManager.LoadScene (1);
        // One frame runs Start on each active, enabled script in the order the objects were made;
        // the tests read level-specific objective text and bridge sections right after Load, so
        // the text Build sets stays only when nothing replaces it.
        Engine.Frame (1 / 60f);
    }

    static void Build (int index)
    {
        // Recorded before the index check so that Run also learns of requests for the menu, which
        // build nothing.
        asked = index;
        if (index != 1)
        {
            // Engine.Unload has already emptied the scene, so any other index leaves it empty
            // while objects still holds the previous build's entries.
            return;
        }
        // A new dictionary per build, so names from an earlier build never resolve; Make writes
        // into it, so nothing can be made before this line.
        objects = new Dictionary<string, GameObject> ();
        // GamePlay is made first, so its Start runs before any other script's, since Engine walks
        // objects in creation order.
        GamePlay game = Make ("GamePlay").AddComponent<GamePlay> ();

        // ObjectiveDialog is made in the argument as the text's parent, so hiding the dialog hides
        // the text in the hierarchy.
        game.objectiveText = Make ("ObjectiveText", Make ("ObjectiveDialog")).AddComponent<Text> ();
        game.objectiveText.text = "> BUILD THE BRIDGE.";
        // Inactive objects get no Start or Update and take no contacts until something shows them.
        game.paused = Make ("Paused", null, false);
        Make ("PausedText", game.paused).AddComponent<Text> ();
        GameObject levelComplete = Make ("LevelComplete", null, false);
        Make ("LevelCompleteText", levelComplete).AddComponent<Text> ();
        Make ("Time").AddComponent<Text> ().text = "01:30";
        Make ("RemoveAds");
        game.drivingControls = Make ("DrivingControls", null, false);
        game.operationalControls = Make ("OperationalControls", null, false);
        game.slider = Make ("Slider").AddComponent<Slider> ();
        game.cameraController = Make ("Camera").AddComponent<EVP.VehicleCameraController> ();

        // Hook1 belongs to the loading crane, Hook2 to the unloading crane and Hook3 to the
        // construction crane; the construction crane starts inactive, so its hook is off in the
        // hierarchy too.
        game.hook1 = Crane ("LoadingCrane", "Hook1", true, game, levelComplete);
        game.hook2 = Crane ("UnloadingCrane", "Hook2", true, game, levelComplete);
        game.hook3 = Crane ("ConstructionCrane", "Hook3", false, game, levelComplete);
        game.loadingCrane = game.hook1.parent;
        game.unloadingCrane = game.hook2.parent;
        game.constructionCrane = game.hook3.parent;

        // The loading yard
        for (int i = 1; i <= 2; i++)
        {
            // Each RoadBlock is a child of its RoadPatch; the level-7 test expects a pick of
            // RoadBlock1 to hide RoadPatch1.
            Make ("Pillar" + i).AddComponent<MeshCollider> ();
            Make ("Girder" + i).AddComponent<MeshCollider> ();
            Make ("RoadBlock" + i, Make ("RoadPatch" + i)).AddComponent<MeshCollider> ();
        }
        foreach (string boundary in new[] { "PillarsBoundary", "GirdersBoundary", "RoadBlocksBoundary" })
        {
            Make (boundary).AddComponent<MeshRenderer> ().enabled = false;
        }

        // The truck and trailer: the trailer's children 0 to 6 are the ones that the scripts read.
        game.truckTrailer = Make ("TruckTrailer", null, false);
        Make ("LoadingStop", game.truckTrailer);
        GameObject truck = Make ("Truck", game.truckTrailer);
        truck.AddComponent<MeshCollider> ();
        // Kinematic with its controller off until loading ends; the tests expect both to flip once
        // two props are on the trailer.
        truck.AddComponent<Rigidbody> ().isKinematic = true;
        game.truckController = truck.AddComponent<CarController> ();
        game.truckController.enabled = false;
        game.truckWheelColliders = Make ("TruckWheelColliders", truck, false);
        // Parking sits on the truck, so "touch Truck Parking1Area" reaches it, with the truck's
        // own MeshCollider as the trigger.
        Parking parking = truck.AddComponent<Parking> ();
        parking.gamePlay = game;
        parking.levelComplete = levelComplete;
        GameObject trailer = Make ("Trailer", game.truckTrailer);
        trailer.AddComponent<Rigidbody> ().isKinematic = true;
        game.trailerController = trailer.AddComponent<TrailerController> ();
        game.trailerController.enabled = false;
        Make ("TrailerBed", trailer).AddComponent<MeshCollider> ();
        game.trailerWheelColliders = Make ("TrailerWheelColliders", trailer, false);
        Make ("TrailerBody", trailer);
        foreach (string prop in new[] { "Pillar", "Girder", "RoadBlock" })
        {
            GameObject group = Make (prop + "s", trailer, false);
            // String plus int concatenates: "Loaded" + "Pillar" + 1 gives LoadedPillar1.
            Make ("Loaded" + prop + 1, group, false).AddComponent<MeshCollider> ();
            Make ("Loaded" + prop + 2, group, false).AddComponent<MeshCollider> ();
        }
        Make ("Cargo", trailer, false);

        // Parking places and the unloading area, whose drop places each have a trigger (child 0),
        // three marks and the three props that a drop shows.
        Make ("Parking1Area", Make ("Parking1", null, true, new Vector3 (100, 0, 100))).AddComponent<MeshCollider> ();
        // Make sets world positions, so each area, made as a child with the default position, sits
        // at the world origin; only Parking1 and Parking2 stand at (100, 0, 100) and (100, 0,
        // -100).
        Make ("Parking2Area", Make ("Parking2", null, true, new Vector3 (100, 0, -100))).AddComponent<MeshCollider> ();
        GameObject unload = Make ("UnloadArea");
        for (int i = 1; i <= 2; i++)
        {
            GameObject place = Make ("DropPlace" + i, unload);
            Make ("DropZone" + i, place).AddComponent<MeshCollider> ();
            for (int mark = 1; mark <= 3; mark++)
            {
                // Digits run together: place 1, mark 3 gives DropMark13.
                Make ("DropMark" + i + mark, place);
            }
            foreach (string prop in new[] { "Pillar", "Girder", "RoadBlock" })
            {
                Make ("Dropped" + prop + i, place, false);
            }
        }

        // Vehicles, and the road that the roller smooths
        game.dumperTruck = Make ("DumperTruck", null, false);
        game.concreteMixer = Make ("ConcreteMixer", null, false);
        game.steamRoller = Make ("SteamRoller", null, false, new Vector3 (0, 250, -400));
        game.steamRoller.AddComponent<MeshCollider> ();
        SteamRoller roller = game.steamRoller.AddComponent<SteamRoller> ();
        // The test steers RollerWheelFront to yaw 30 and, after one frame, expects RollerBodyFront
        // at yaw 30.
        roller.wheelFront = Make ("RollerWheelFront", game.steamRoller).transform;
        roller.bodyFront = Make ("RollerBodyFront", game.steamRoller).transform;
        roller.roads = Make ("Roads").transform;
        // Two fresh Materials told apart only by name; the tests read material.name to see whether
        // a piece is smoothed.
        roller.oldMaterial = new Material { name = "RoughRoad" };
        roller.newMaterial = new Material { name = "SmoothRoad" };
        roller.levelComplete = levelComplete;
        for (int i = 1; i <= 24; i++)
        {
            GameObject piece = Make ("BridgeRoad" + i, roller.roads.gameObject);
            // The piece's collider is what Touch passes as the other side when the roller touches
            // it.
            piece.AddComponent<MeshCollider> ();
            piece.AddComponent<MeshRenderer> ();
            Make ("Kerb" + i, piece).AddComponent<MeshRenderer> ();
        }

        // Construction props and points, the bridge's groups of sections, and the arrow
        game.constructionProps = Make ("ConstructionProps", null, false);
        game.constructionPoints = Make ("ConstructionPoints");
        game.bridge = Make ("Bridge").transform;
        for (int i = 0; i < 3; i++)
        {
            // Numbered 0 to 2, unlike the 1-based loops above; level 6 expects PointGroup1 alone
            // to be shown.
            Make ("PointGroup" + i, game.constructionPoints, false);
            GameObject group = Make ("BridgeGroup" + i, game.bridge.gameObject);
            Make ("BridgeSection" + i + "a", group, false);
            Make ("BridgeSection" + i + "b", group, false);
        }
        // The Arrow stays at the world origin, from which the tests measure its yaw.
        Make ("Arrow").AddComponent<Arrow> ();
    }

    /// <summary>
    /// Registers each object under its name; a repeated name replaces the entry, leaving the older
    /// object in the scene but out of reach of commands.
    /// </summary>
    static GameObject Make (string name, GameObject parent = null, bool active = true, Vector3 position = default)
    {
        GameObject o = new GameObject (name);
        // Parent is set before position, so position is a world position: with the default, a
        // child lands at the world origin whatever its parent's place.
        o.transform.parent = parent?.transform;
        o.transform.position = position;
        o.SetActive (active);
        objects[name] = o;
        return o;
    }

    // A crane with its hook: the hook's child(0).child(0) has the hook's collider and the three
    // carried-prop slots.
    static Transform Crane (string name, string hookName, bool active, GamePlay game, GameObject levelComplete)
    {
        GameObject crane = Make (name, null, active);
        // Each crane's controls start off; the tests expect ok, or a switch of crane, to turn on
        // the one in use.
        crane.AddComponent<FixedCraneControls> ().enabled = false;
        // The crane stands at the origin, so the hook's local z is 100, the value the slider test
        // expects it to return to.
        GameObject hook = Make (hookName, crane, true, new Vector3 (0, 0, 100));
        LoadingCrane trigger = hook.AddComponent<LoadingCrane> ();
        trigger.gamePlay = game;
        trigger.levelComplete = levelComplete;
        // Hook, then Cable, then Head: the hook has no Collider, so Trigger's depth-first search
        // reaches the Head's MeshCollider as the hook's trigger.
        GameObject head = Make (hookName + "Head", Make (hookName + "Cable", hook));
        head.AddComponent<MeshCollider> ();
        foreach (string prop in new[] { "Pillar", "Girder", "RoadBlock" })
        {
            Make (hookName + "Carried" + prop, head, false);
        }
        return hook.transform;
    }

    /// <summary>
    /// Runs one command of the player's; false once the menu is asked for.
    /// </summary>
    public static bool Run (string line)
    {
        // RemoveEmptyEntries lets runs of spaces separate words; a blank line does nothing and
        // keeps the loop going.
        string[] words = line.Split (' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return true;
        }
        // Reset so that, after the command, asked shows only a load this command caused.
        asked = -1;
        // Fetched anew for each command, since restart and next build a new GamePlay.
        GamePlay game = objects["GamePlay"].GetComponent<GamePlay> ();
        GameObject a, b;
        switch (words[0])
        {
            case "ok": game.OnOk (); break;
            case "pause": game.OnPause (); break;
            case "resume": game.OnResume (); break;
            case "home": game.OnHome (); break;
            case "restart": game.OnRestart (); break;
            case "next": game.OnNext (); break;
            // A missing argument throws IndexOutOfRangeException and a non-number throws
            // FormatException out of Run; numbers are read in the current culture.
            case "race": game.OnRace (float.Parse (words[1])); break;
            case "brake": game.OnBrake (float.Parse (words[1])); break;
            case "slider":
                game.slider.value = float.Parse (words[1]);
                game.OnSlider ();
                break;
            case "frames":
                // Each frame adds 1/60 s times Time.timeScale to Engine's clock: "frames 300" is 5
                // s at scale 1 and nothing at scale 0; a count of 0 or less runs no frame.
                for (int i = int.Parse (words[1]); i > 0; i--)
                {
                    Engine.Frame (1 / 60f);
                }
                break;
            case "touch":
                // With &&, the second name is not looked up when the first is missing.
                if (Find (words[1], out a) && Find (words[2], out b))
                {
                    Touch (a, b);
                }
                break;
            case "steer":
                if (Find (words[1], out a))
                {
                    // Sets the yaw outright rather than adding to it.
                    a.transform.localRotation = Quaternion.Euler (0, float.Parse (words[2]), 0);
                }
                break;
            case "show":
                if (words.Length == 1)
                {
                    Console.WriteLine ($"LevelId {PlayerPrefs.GetInt ("LevelId", 0)}, UnlockedLevels {PlayerPrefs.GetInt ("UnlockedLevels", 1)}, timeScale {Time.timeScale}");
                }
                else if (Find (words[1], out a))
                {
                    Show (a);
                }
                break;
            default:
                Console.WriteLine ("Unknown command: " + words[0]);
                break;
        }
        // A reload of scene 1 (restart, next) gets its first frame here, as Load gives it, so the
        // new scene's scripts start before the next command.
        if (asked == 1)
        {
            Engine.Frame (1 / 60f);
        }
        if (asked == 0)
        {
            Console.WriteLine ("Scene 0, the menu, was asked for.");
        }
        // Only a request for scene 0 returns false, which ends the example's read loop.
        return asked != 0;
    }

    static bool Find (string name, out GameObject o)
    {
        // On a miss TryGetValue leaves o null, so the method returns false.
        if (!objects.TryGetValue (name, out o))
        {
            Console.WriteLine ("No object named " + name);
        }
        return o != null;
    }

    // The physics reports a contact only between active objects whose colliders are on. A's trigger
    // is its own collider or, as on a hook, the first one below it.
    static void Touch (GameObject a, GameObject b)
    {
        // Trigger returns the first Collider found, enabled or not, so a disabled hook head blocks
        // the contact even if an enabled collider sits further down.
        Collider trigger = Trigger (a.transform);
        Collider other = b.GetComponent<Collider> ();
        // After two pillars are loaded the hook head's collider is off, so further hook touches
        // print "No contact".
        if (a.activeInHierarchy && b.activeInHierarchy && trigger != null && trigger.enabled && other != null && other.enabled)
        {
            // Each script on a that has a method named OnTriggerEnter gets b's collider; one that
            // throws is logged and the rest still run.
            a.SendMessage ("OnTriggerEnter", other);
        }
        else
        {
            Console.WriteLine ("No contact between " + a.name + " and " + b.name);
        }
    }

    static Collider Trigger (Transform t)
    {
        Collider found = t.GetComponent<Collider> ();
        // Depth first: the object's own collider, then child 0's whole subtree before child 1.
        for (int i = 0; found == null && i < t.childCount; i++)
        {
            found = Trigger (t.GetChild (i));
        }
        return found;
    }

    static void Show (GameObject o)
    {
        // activeSelf, so a child of a hidden parent still shows as active.
        Console.WriteLine (o.name + (o.activeSelf ? ": active" : ": inactive"));
        foreach (Component c in o.GetComponents<Component> ())
        {
            Console.WriteLine ("  " + c.GetType ().Name + State (c));
        }
    }

    static string State (Component c)
    {
        // Order matters: the camera controller is a Behaviour and must match before the Behaviour
        // case; Collider and MeshRenderer are not Behaviours and need their own cases.
        switch (c)
        {
            case Transform t:
                return $" position {t.position}, rotation {t.rotation.eulerAngles}";
            case EVP.VehicleCameraController camera:
                return $" {camera.mode}, target {camera.target?.name}, follow {camera.smoothFollowSettings.distance} at {camera.smoothFollowSettings.height}, orbit {camera.orbitSettings.distance}";
            case Behaviour behaviour:
                return behaviour.enabled ? " enabled" : " disabled";
            case Collider collider:
                return collider.enabled ? " enabled" : " disabled";
            case MeshRenderer renderer:
                return (renderer.enabled ? " enabled" : " disabled") + ", material " + renderer.material?.name;
            case Text text:
                return " \"" + text.text + "\"";
            case Slider slider:
                return " value " + slider.value;
            case Rigidbody body:
                return body.isKinematic ? " kinematic" : " not kinematic";
        }
        return "";
    }
}
