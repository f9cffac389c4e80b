/*
 * Contract for objects that react when something comes into or goes out of range and that expose
 * their GameObject.
 */
using UnityEngine;

namespace RalbeTec.SMC
{
    public interface IProximity
    {
        void InRangeAction();
        void OutOfRangeAction();
        GameObject GetGameObject();
    }
}
