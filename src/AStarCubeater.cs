/*
 * Moves a spawned creature along A* paths toward a target taken from its spawner, and switches to
 * a bite attack when it sees or touches the player. Start repeats UpdatePath every five seconds.
 * OnPathComplete stores each path and, near the target, starts hiding and may schedule SpawnNext
 * on the spawner. Each physics step waits out the spawn animation, refreshes the sight check, then
 * runs Patrol or Attack according to m_CurState. LineOfSight stores its raycast in hit for
 * OnTriggerEnter2D to reuse.
 */
using UnityEngine;
using Pathfinding;

namespace RalbeTec.SMC
{
    public class AStarCubeater : SpawnableObj
    {
        /// <summary>
        /// Parent transform the player's body is moved under during the bite, then snapped to its
        /// local origin.
        /// </summary>
        [SerializeField] 
        private Transform placeholder;

        [Header("Cubeater AI")]
        [SerializeField]
        private CubeaterState m_CurState;
        [SerializeField] 
        LayerMask PlayerLayer;
        [SerializeField]
        private bool playerInSight;
        Seeker seeker;
        Rigidbody2D rb;
        Animator anim;
        /// <summary>
        /// Last raycast from LineOfSight; a trigger contact only counts if this ray also struck a
        /// Player-tagged collider.
        /// </summary>
        RaycastHit2D hit;
        [SerializeField]
        private float m_DefaultSpeed = 1f;
        public float speed = 1f;
        private float fieldOfViewAngle = 180f;
        private float nextWaypointDistance = 1f;
        [Header("Path")]
        [SerializeField]
        Transform target;
        Path path;
        int currentWaypoint = 0;
        [SerializeField]
        bool reachedEndOfPath = false;
        void Start()
        {
            seeker = GetComponent<Seeker>();
            rb = GetComponent<Rigidbody2D>();
            anim = GetComponent<Animator>();
            // Runs from the first frame, but UpdatePath skips the request until OnEnable's delayed
            // call has set target.
            InvokeRepeating("UpdatePath", 0, 5f);
        }
        private void OnEnable()
        {
            Invoke("GetNextLocation", 0.5f);
        }
        void GetNextLocation()
        {
            target = Spawner.GetNextLocation();
        }
        void FixedUpdate()
        {

            // While a Spawn-tagged state on layer 0 is under 95% done, the creature neither looks
            // nor moves; from 0.95 on it acts normally.
            if (anim.GetCurrentAnimatorStateInfo(0).IsTag("Spawn"))
            {
                if (anim.GetCurrentAnimatorStateInfo(0).normalizedTime <= 0.95f)
                {
                    return;
                }
            }
            LineOfSight();
            switch (m_CurState)
            {
                case CubeaterState.idle:
                    Patrol();
                    break;

                case CubeaterState.attack:
                    Attack();
                    break;
            }
        }
        void OnTriggerEnter2D(Collider2D coll)
        {
            if (coll.tag == "Player" && hit && hit.collider.gameObject.tag == "Player")
            {
                if (!anim.GetCurrentAnimatorStateInfo(0).IsTag("Vanish"))
                {
                    if (!anim.GetCurrentAnimatorStateInfo(0).IsTag("Spawn"))
                    {
                        m_CurState = CubeaterState.attack;
                    }
                }

            }
        }
        void Patrol()
        {
            // The switch to attack takes effect from the next physics step; this step still moves
            // along the path.
            if (playerInSight)
            {
                if (!anim.GetCurrentAnimatorStateInfo(0).IsTag("Vanish"))
                {
                    if (!anim.GetCurrentAnimatorStateInfo(0).IsTag("Spawn"))
                    {
                        m_CurState = CubeaterState.attack;
                    }
                }

            }

            speed = m_DefaultSpeed;

            if (path == null)
            {
                return;
            }
            if (currentWaypoint >= path.vectorPath.Count)
            {
                reachedEndOfPath = true;
                return;
            }

            reachedEndOfPath = false;

            //Movement
            Vector2 velocityDirection = ((Vector2)path.vectorPath[currentWaypoint] - rb.position).normalized;

            // Inside FixedUpdate, Time.deltaTime gives the fixed step, so with speed 1 and a 0.02
            // s step the creature moves 0.02 units per step.
            transform.position = Vector2.MoveTowards(transform.position, path.vectorPath[currentWaypoint], speed * Time.deltaTime);


            float distance = Vector2.Distance(rb.position, path.vectorPath[currentWaypoint]);

            if (distance < nextWaypointDistance)
            {
                currentWaypoint++;
            }

            // Turning up toward the reverse heading makes minus up the facing direction that
            // LineOfSight looks along.
            transform.up = Vector2.Lerp(transform.up, velocityDirection * -1, 10 * Time.deltaTime);
        }

        void Attack()
        {
            Vector2 dirToTarget = Singleton<Player>.Instance.transform.position - transform.position;
            float distance = Vector2.Distance(transform.position, Singleton<Player>.Instance.transform.position);
            transform.up = Vector2.Lerp(transform.up, dirToTarget * -1, 10 * Time.deltaTime);

            Singleton<Player>.Instance.BlockPlayerMovement();

            //Bite Animation
            anim.SetFloat("Distance", distance);
            anim.SetBool("bite", true);

            Singleton<Player>.Instance.Die(DeathType.Eated, gameObject.name, 4f);
            // Once the Bite state plays, the body is parented to placeholder; from 10% it is also
            // snapped to the placeholder's origin, and at 95% the creature returns to idle and
            // clears bite.
            if (anim.GetCurrentAnimatorStateInfo(0).IsTag("Bite"))
            {   
                    Singleton<Player>.Instance.Body.transform.parent = placeholder;
                if (anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.1f)
                {
                    Singleton<Player>.Instance.Body.transform.parent = placeholder;

                    Singleton<Player>.Instance.Body.transform.localPosition = Vector2.zero;

                    if (anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.95f)
                    {
                        m_CurState = CubeaterState.idle;
                        anim.SetBool("bite", false);
                    }
                }
            }
        }

        void LineOfSight()
        {

            playerInSight = false;

            Vector2 directionToTarget = (Singleton<Player>.Instance.transform.position - transform.position);

            // An angle between 160 and 180 degrees means the player lies within 20 degrees of
            // minus up, the direction the creature faces.
            float angleToTarget = Vector2.Angle(directionToTarget, transform.up);
            Debug.DrawRay(transform.position + gameObject.transform.up * -1 , gameObject.transform.up * -1, Color.red);
            Debug.DrawRay(transform.position + gameObject.transform.up * -1 , directionToTarget, Color.red);

            // The ray starts one unit ahead of the centre toward the facing, reaches up to 5 units
            // toward the player, and only tests PlayerLayer; a hit on something there not tagged
            // Player does not count.
            hit = Physics2D.Raycast
                (transform.position + gameObject.transform.up * -1 , directionToTarget, 5f, PlayerLayer);
            if ( angleToTarget < 180 && angleToTarget > 160 )
            {
                if (hit && hit.collider.gameObject.tag == "Player")
                {
                    playerInSight = true;
                }

            }
        }

        void UpdatePath()
        {
            

            // A request is only made while the seeker has no search running, so the five-second
            // calls never stack.
            if (target != null && seeker.IsDone())
            {
                seeker.StartPath(rb.position, target.position, OnPathComplete);
            }
        }

        void OnPathComplete(Path p)
        {
            if (!p.error)
            {

                path = p;
                currentWaypoint = 0;

                //if reached end position
                float distance = Vector2.Distance(rb.position, target.position);

                // Within 5 units of the target the hide flag is set, but the spawner is only asked
                // for the next spawn if the Vanish state is already at least 95% done when a path
                // completes.
                if (distance < 5)
                {
                    Debug.Log("reachedEndPosition");
                    anim.SetBool("hide", true);
                    if (anim.GetCurrentAnimatorStateInfo(0).IsTag("Vanish"))
                    {
                        if (anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.95f)
                        {
                            Spawner.Invoke("SpawnNext", 1);
                        }
                    }


                }
            }
        }

    }
}
