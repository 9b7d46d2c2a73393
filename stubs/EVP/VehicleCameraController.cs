// Stand-in for the vehicle camera asset: the mode, target and distances that GamePlay sets; it moves
// no camera.
using UnityEngine;

namespace EVP
{
    public class VehicleCameraController : MonoBehaviour
    {
        public enum Mode
        {
            SmoothFollow,
            MouseOrbit
        }

        public class SmoothFollowSettings
        {
            public float distance;
            public float height;
        }

        public class OrbitSettings
        {
            public float distance;
        }

        public Mode                 mode;
        public Transform            target;
        public SmoothFollowSettings smoothFollowSettings = new SmoothFollowSettings ();
        public OrbitSettings        orbitSettings = new OrbitSettings ();
    }
}
