/*
 * Holds a public SpawnManager reference in the Spawner field.
 */
using UnityEngine;

namespace RalbeTec.SMC
{
    public class SpawnableObj : MonoBehaviour
    {
        public SpawnManager Spawner;
    }
}
