using System;
using UnityEngine;

// The start: stores the level as the menu (scene 0) does, with the progress that lets the menu offer
// it, loads scene 1 and reads the player's commands, one a line.
int level = int.Parse (args[0]);
PlayerPrefs.SetInt ("LevelId", level);
PlayerPrefs.SetInt ("UnlockedLevels", level);
Level.Load ();
string line;
while ((line = Console.ReadLine ()) != null && Level.Run (line))
{
}
