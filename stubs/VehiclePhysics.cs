// Stand-in for the vehicle physics asset: the truck's and the trailer's controllers, which GamePlay
// only switches on and off; nothing is driven.
using UnityEngine;

public class CarController : MonoBehaviour
{
}

public class TrailerController : MonoBehaviour
{
}
