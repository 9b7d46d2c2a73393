// Stand-in for the Unity engine's scene loading.
using System;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // Stands for the build's scene list: whoever plays the engine's part builds the scene asked for.
        public static Action<int> loader;

        public static void LoadScene (int sceneBuildIndex)
        {
            Engine.Unload ();
            loader (sceneBuildIndex);
        }
    }
}
