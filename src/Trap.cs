/*
 * Adds nothing to TriggerableObject; its trigger handlers stay empty.
 */
using UnityEngine;

namespace RalbeTec.SMC
{
    public class Trap : TriggerableObject
    {
    }
}
