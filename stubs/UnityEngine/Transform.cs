// Stand-in for the Unity engine's Transform: a hierarchy of positions and rotations.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        private readonly List<Transform> children = new List<Transform> ();
        private Transform parentTransform;

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;

        // A new parent keeps the world position and rotation.
        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                Vector3 worldPosition = position;
                Quaternion worldRotation = rotation;
                parentTransform?.children.Remove (this);
                parentTransform = value;
                value?.children.Add (this);
                position = worldPosition;
                rotation = worldRotation;
            }
        }

        public Transform root
        {
            get { return parent == null ? this : parent.root; }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild (int index)
        {
            return children[index];
        }

        public Vector3 position
        {
            // No scale is applied here; in Unity the parents' scale also multiplies localPosition.
            get { return parent == null ? localPosition : parent.position + parent.rotation * localPosition; }
            set { localPosition = parent == null ? value : Quaternion.Inverse (parent.rotation) * (value - parent.position); }
        }

        public Quaternion rotation
        {
            get { return parent == null ? localRotation : parent.rotation * localRotation; }
            set { localRotation = parent == null ? value : Quaternion.Inverse (parent.rotation) * value; }
        }

        // Turns the forward axis (z) to face the target, with no roll.
        public void LookAt (Transform target)
        {
            Vector3 d = target.position - position;
            double yaw = Math.Atan2 (d.x, d.z);
            double pitch = -Math.Atan2 (d.y, Math.Sqrt (d.x * d.x + d.z * d.z));
            rotation = Quaternion.Euler ((float) (pitch * 180 / Math.PI), (float) (yaw * 180 / Math.PI), 0);
        }
    }
}
