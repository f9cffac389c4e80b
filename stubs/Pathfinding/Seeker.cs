// Stand-in for the A* Pathfinding Project: its graph has no obstacles, so a path is the straight
// segment from start to end. As in the package, the callback comes on a later frame, and the path
// counts as returned (IsDone) only after the callback.
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    public delegate void OnPathDelegate(Path p);

    public class Path
    {
        public List<Vector3> vectorPath = new List<Vector3>();
        public bool error;
    }

    public class Seeker : MonoBehaviour
    {
        private Path pending;
        private OnPathDelegate callback;

        public bool IsDone()
        {
            return pending == null;
        }

        public Path StartPath(Vector3 start, Vector3 end, OnPathDelegate callback)
        {
            pending = new Path();
            pending.vectorPath.Add(start);
            pending.vectorPath.Add(end);
            this.callback = callback;
            return pending;
        }

        void Update()
        {
            if (pending != null)
            {
                Path done = pending;
                callback?.Invoke(done);
                if (pending == done)
                {
                    pending = null;
                }
            }
        }
    }
}
