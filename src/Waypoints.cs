/*
 * Holds links to other Waypoints in way, plus an IsFirstOrLast flag.
 */
using UnityEngine;

namespace RalbeTec.SMC
{
    public class Waypoints : MonoBehaviour 
    {
        public Waypoints[] way = new Waypoints[2];
        public bool IsFirstOrLast;
    }
}
