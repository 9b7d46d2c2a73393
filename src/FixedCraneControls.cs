using UnityEngine;

/// <summary>
/// The controls of one fixed crane. GamePlay.FixedCraneMode switches them on for the crane in use
/// and off for the one it leaves.
/// </summary>
public class FixedCraneControls : MonoBehaviour
{
}
