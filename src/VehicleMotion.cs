/*
 * An empty MonoBehaviour named VehicleMotion in the vtest namespace.
 */
using UnityEngine;

namespace vtest
{
    public class VehicleMotion : MonoBehaviour
    {
    }
}
