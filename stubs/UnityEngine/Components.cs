// Stand-in for the Unity engine's physics and rendering components: only their switches and
// settings; nothing is simulated or drawn.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class MeshCollider : Collider
    {
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
    }

    public class Material : Object
    {
    }

    public class MeshRenderer : Component
    {
        public bool enabled = true;
        public Material material;

        public Material sharedMaterial
        {
            get { return material; }
        }
    }
}
