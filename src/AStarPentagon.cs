/*
 * Drives an enemy that walks A* paths from a Seeker toward a movable target Transform, patrols,
 * attacks the player and returns to its lair. A repeating UpdatePath asks for a path every half
 * second. OnPathComplete keeps the path and, within 2 units of the target, calls GetNewPath, which
 * moves the target by state and behaviour. FixedUpdate dispatches on m_CurState, then
 * m_CurBehaviour, and the movement methods walk path.vectorPath by curPathPoint. A line-of-sight
 * ray or two trigger activations start the attack. A finished bite sets AttackCoolDown, which the
 * CoolDown coroutine clears after 20 seconds.
 */
using Pathfinding;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace RalbeTec.SMC
{

    /// <summary>
    /// Classe Pentagon que herda de TriggerableObject, de forma que possa ser utilizada pelos botões e plates.
    /// Responsavél pela mecânica do inimigo Pentagon x3.
    /// </summary>
    /// 
    public class AStarPentagon : TriggerableObject
    {
        /// <summary>
        /// Variaveis responsaveis por armazenar a velocidade padrão do Pentagon. 
        /// </summary>
        [SerializeField]
        private float m_DefaultSpeed = 1;
        /// <summary>
        /// Current movement speed. Patrol and ResetTriggers set it back to m_DefaultSpeed, and
        /// Attack raises it to m_DefaultSpeed + 3.
        /// </summary>
        public float speed = 1;
        
        [Header("Status Pentagon")]
        [SerializeField]
        private Animator m_Pentagon;


        /// <summary>
        /// Variaveis responsaveis pelo caminho do Pentagon.
        /// </summary>
        [Header("Path")]
        [SerializeField]
        private GameObject m_WayPointsContainer;
        /// <summary>
        /// Filled in Awake with the active children of m_WayPointsContainer, in hierarchy order.
        /// GetNewPath cycles through it by curWaypoint.
        /// </summary>
        [SerializeField]
        private List<Transform> m_WayPointsList;
        /// <summary>
        /// Scene Transform used as the path goal. GetNewPath moves it to a waypoint, the lair or
        /// the player, and UpdatePath plans toward wherever it is at that moment. UpdatePath does
        /// nothing while it is unset.
        /// </summary>
        [SerializeField]
        private Transform target;
        /// <summary>
        /// Index into m_WayPointsList of the waypoint the patrol is currently heading for.
        /// </summary>
        [SerializeField]
        private int curWaypoint;
        /// <summary>
        /// Distance in units under which the walker moves on to the next path corner. For example,
        /// at 0.25 units from corner 3 it targets corner 4.
        /// </summary>
        private float nextWaypointDistance = 0.3f;

       /// <summary>
       /// Return point for GoBackToLair. Coming within 1 unit of it ends the retreat.
       /// </summary>
       [SerializeField]
        private Transform lair;
        /// <summary>
        /// Last path the Seeker returned without error. It is null until the first one completes,
        /// and every movement method stands still while it is null.
        /// </summary>
        private Path path;
        /// <summary>
        /// Index of the next corner in path.vectorPath. It restarts at 0 for each new path and
        /// equals the corner count once the end is passed.
        /// </summary>
        private int curPathPoint;
        [SerializeField]
        private bool reachedEndOfPath;


        /// <summary>
        /// Variaveis do Ai do Pentagon.
        /// </summary>
        [Header("Pentagon AI")]
        [SerializeField]
        private EnemiesBehaviour m_DefaultBehaviour;
        /// <summary>
        /// Behaviour used while m_CurState is idle. Start copies m_DefaultBehaviour into it, and
        /// arrival at the lair restores that default.
        /// </summary>
        [SerializeField]
        private EnemiesBehaviour m_CurBehaviour;
        /// <summary>
        /// Outer state, checked before the behaviour in FixedUpdate and GetNewPath. The attack
        /// state runs Attack every step, whatever the behaviour.
        /// </summary>
        [SerializeField]
        private PentagonState m_CurState;

     
      
        [SerializeField]
        private bool playerInSight;

        /// <summary>
        /// Variavel que ser os Triggers associados ao Pentagon, que são responsaveis por enviar as informações para o Ai do Pentagon.
        /// </summary>
        [SerializeField]
        private List<Trigger> m_Triggers = new List<Trigger>(2);

        /// <summary>
        /// Set when a bite completes. While set, it blocks triggers and the Asleep, Ambush and
        /// Attack behaviours until CoolDown clears it.
        /// </summary>
        public bool AttackCoolDown;
        /// <summary>
        /// Keeps a second CoolDown coroutine from starting while one is still waiting.
        /// </summary>
        private bool coolingDown;
       
       
        private RaycastHit2D hit;

        /// <summary>
        /// Variaveis de forma a por o pentagon de volta a sua posição original.
        /// </summary>
        private Seeker seeker;
        private Rigidbody2D rb;
        
      
        /// <summary>
        /// Variaveis do trigger usado para detetcar o player.
        /// </summary>
        [SerializeField]
        private int timesTriggered;
        [SerializeField]
        private LayerMask PlayerLayer;
        
        /// <summary>
        /// Only active children are added, so a disabled child is not a patrol point.
        /// </summary>
        private void Awake()
        {
            foreach (Transform way in m_WayPointsContainer.transform)
            {
                if (way.gameObject.activeInHierarchy)
                {
                    m_WayPointsList.Add(way);
                }
            }
        }
        

        /// <summary>
        /// Caches the Seeker and Rigidbody2D that UpdatePath uses, then schedules UpdatePath at
        /// once and every 0.5 seconds after that.
        /// </summary>
        void Start()
        {
            seeker = GetComponent<Seeker>();
            rb = GetComponent<Rigidbody2D>();
            m_CurBehaviour = m_DefaultBehaviour; 
            InvokeRepeating("UpdatePath", 0f, .5f);
        }
        /// <summary>
        /// Requests a path from the body to target. The result arrives later, in OnPathComplete.
        /// </summary>
        void UpdatePath()
        {
            if (target != null)
            {
                // Seeker.IsDone is false while a request is in flight; starting another would
                // cancel the pending one. The path is taken only once computed, in OnPathComplete.
                if (seeker.IsDone())
                {
                     seeker.StartPath(rb.position, target.position, OnPathComplete);

                }
               
            }
        }
        /// <summary>
        /// Takes each successful path and restarts walking it from corner 0. A failed result is
        /// dropped and the old path kept. Being within 2 units of target picks the next goal. In
        /// Patrol this means the enemy moves on before it reaches a waypoint exactly: at 1.8 units
        /// from waypoint 2 it heads for waypoint 3.
        /// </summary>
        void OnPathComplete(Path p)
        {
            if (!p.error)
            {
                path = p;
                curPathPoint = 0;
                if (Vector2.Distance(rb.position, target.position) < 2f)
                {
                    GetNewPath();
                }
            }

        }

      
        /// <summary>
        /// metodo responsavél por definir os varios estados do Pentagon.
        /// </summary>
        void FixedUpdate()
        {
            // The attack state ignores both AttackCoolDown and the behaviour. The idle state
            // dispatches on m_CurBehaviour.
            switch (m_CurState)
            {
                case PentagonState.idle:
                    switch (m_CurBehaviour)
                    {
                        // Asleep does no movement and waits for OnTriggerActivated.
                        case EnemiesBehaviour.Asleep:

                            if (AttackCoolDown)
                            {
                                return;
                            }
                            break;

                        // LineOfSight runs first so that Patrol reads a playerInSight value from
                        // this step.
                        case EnemiesBehaviour.Patrol:
                            LineOfSight();
                            Patrol();
                            break;


                        case EnemiesBehaviour.Ambush:
                            if (AttackCoolDown)
                            {
                                return;
                            }
                            LineOfSight();
                            Ambush();
                            break;

                        case EnemiesBehaviour.Attack:
                            if (AttackCoolDown)
                            {
                                return;
                            }
                            Attack();
                            break;

                        // GoBackToLair runs even during cooldown, which is exactly when a finished
                        // bite sends the enemy home.
                        case EnemiesBehaviour.GoBackToLair:
                            GoBackToLair();
                            break;
                    }
                    break;
                case PentagonState.attack:
                    Attack();
                    break;
            }
            // One CoolDown per block or bite; it clears the flag after 20 seconds.
            if (AttackCoolDown && !coolingDown)
            {
                coolingDown = true;
                StartCoroutine("CoolDown");
            }
        }

        /// <summary>
        /// Corotina chamada quando de forma a por o AttackCoolDown a false de forma a não ser possivél executar o ataque por 20s.
        /// </summary>
        /// <returns></returns>
        private IEnumerator CoolDown()
        {
            
            // WaitForSeconds counts scaled game time, so a timeScale of 0 also holds the cooldown.
            yield return new WaitForSeconds(20);
                AttackCoolDown = false;
                coolingDown = false;
        }


        /// <summary>
        /// Restores the resting setup after a retreat: default speed, no attack animation, and both
        /// triggers cleared and shown again after OnTriggerActivated hid them. m_Triggers needs at
        /// least two entries.
        /// </summary>
        private void ResetTriggers()
        {
            speed = m_DefaultSpeed;
            m_Pentagon.SetBool("isAttacking", false);
            m_Triggers[0].Activate(false);
            m_Triggers[1].Activate(false);
            m_Triggers[0].gameObject.SetActive(true);
            m_Triggers[1].gameObject.SetActive(true);
        }
    

        /// <summary>
        /// metodo de volta ao sitio que este deve estar.
        /// </summary>
        void GoBackToLair()
        {
            // Measured from the animated body to the lair, not to the end of the path. Within 1
            // unit, the retreat ends and the default behaviour returns.
            float distance = Vector2.Distance(m_Pentagon.transform.position, lair.position);
            if (distance < 1f)
            {
                ResetTriggers();
                m_CurBehaviour = m_DefaultBehaviour;
                return;
            }
            // With no path yet, or with the path used up, the enemy stands still this step and
            // waits for UpdatePath to deliver one.
            if (path == null)
            {
                return;
            }
            if(curPathPoint >= path.vectorPath.Count)
            {
                reachedEndOfPath = true;
                return;
            }
            else
            {
                reachedEndOfPath = false; 
            }


            // Direction is taken before the move and flipped below, so the body's -up axis turns
            // toward the corner it is walking to.
            Vector2 direction = ((Vector2)path.vectorPath[curPathPoint]- rb.position).normalized;
            // Moves the Transform directly by speed * Time.deltaTime, which inside FixedUpdate is
            // the fixed step. For example, speed 1 with a 0.02 step moves 0.02 units.
            transform.position = Vector2.MoveTowards(transform.position, path.vectorPath[curPathPoint], speed * Time.deltaTime);
            float distanceForNextPoint = Vector2.Distance(rb.position, path.vectorPath[curPathPoint]);
            // Within nextWaypointDistance, the next step aims at the following corner.
            if (distanceForNextPoint < nextWaypointDistance)
            {
                curPathPoint++;
            }

            // Lerping by 10 * deltaTime turns a fraction of the way each step, for example 0.2 at
            // a 0.02 step, which gives a smooth turn.
            transform.up = Vector2.Lerp(transform.up, direction * -1, 10 * Time.deltaTime);

        }

        /// <summary>
        /// metodo de verificação de se o player existe na sua vizinhaça e de forma a atacar de imediato.
        /// </summary>
        void LineOfSight()
        {
            // Cleared first, so the flag holds only when this step's check succeeds.
            playerInSight = false;
            Vector2 direction = (Singleton<Player>.Instance.transform.position - m_Pentagon.transform.position);
            // The enemy faces along -up, so an angle near 180 means the player lies ahead. The
            // test below accepts angles strictly between 160 and 180, a cone 20 degrees either
            // side of the facing direction.
            float angleBetweenVectors = Vector2.Angle(direction, m_Pentagon.transform.up);
                 
            Debug.DrawRay(m_Pentagon.transform.position + m_Pentagon.transform.up * -1, m_Pentagon.transform.up * -1, Color.red);
            Debug.DrawRay(m_Pentagon.transform.position + m_Pentagon.transform.up * -1, direction, Color.red);

            // The ray starts one unit in front of the body along -up, reaches 5 units, and hits
            // only colliders in PlayerLayer.
            hit = Physics2D.Raycast(m_Pentagon.transform.position + m_Pentagon.transform.up * -1, direction, 5f, PlayerLayer);
            
            if (angleBetweenVectors < 180.0f && angleBetweenVectors > 160.0f && hit && hit.collider.gameObject.tag == "Player")
            {
                playerInSight = true;
            }
        }


        /// <summary>
        /// metodo para obter um novo caminho consoante o estado do pentagon.
        /// </summary>
        void GetNewPath()
        {
            
            // Only Patrol, GoBackToLair and the attack state move the target. The other behaviours
            // leave the current path as it is.
            switch (m_CurState)
            {
                case PentagonState.idle:
                    switch (m_CurBehaviour)
                    {
                        case EnemiesBehaviour.Asleep:
                            break;
                        case EnemiesBehaviour.Patrol:

                            // Steps to the next waypoint and wraps after the last one. With 3
                            // waypoints the order is 0, 1, 2, 0. With an empty list, the lookup
                            // below throws.
                            if (curWaypoint >= (m_WayPointsList.Count - 1))
                            {
                                curWaypoint = 0;
                            }

                            else
                            {
                                curWaypoint++;
                            }
                            target.position = m_WayPointsList[curWaypoint].position;
                            // Asks for a new path at once instead of waiting for the next
                            // repeating call. The request is skipped if the Seeker is still busy.
                            UpdatePath();
                            break;
                        case EnemiesBehaviour.Ambush:
                            break;

                        case EnemiesBehaviour.GoBackToLair:
                            target.position = lair.transform.position;
                            UpdatePath();
                            break;

                        case EnemiesBehaviour.Attack:
                            break;
                    }
                    break;

                case PentagonState.attack:
                    // target takes the player's position as it is now. It follows the player again
                    // only when GetNewPath runs next.
                    target.position = Singleton<Player>.Instance.transform.position;
                    UpdatePath();
                    break;

                default:
                    break;
            }
        }

        
        
        
        void Ambush()
        {

        }
  
         void Patrol()
        {
            // Seeing the player switches the outer state to attack and plans a path toward the
            // player. The rest of this step still walks the old path.
            if (playerInSight)
            {
                m_CurState = PentagonState.attack;
                GetNewPath();
            } 

            speed = m_DefaultSpeed;

            if (path == null)
            {
                return;
            }
            if (curPathPoint >= path.vectorPath.Count)
            {
                reachedEndOfPath = true;
                return;
            }
            else
            {
                reachedEndOfPath = false;
            }


            Vector2 direction = ((Vector2)path.vectorPath[curPathPoint] - rb.position).normalized;
            transform.position = Vector2.MoveTowards(transform.position, path.vectorPath[curPathPoint], speed * Time.deltaTime);
            float distanceForNextPoint = Vector2.Distance(rb.position, path.vectorPath[curPathPoint]);
            if (distanceForNextPoint < nextWaypointDistance)
            {
                curPathPoint++;
            }

            transform.up = Vector2.Lerp(transform.up, direction * -1, 10 * Time.deltaTime);
        }

        /// <summary>
        /// metodo para atacar o player.
        /// </summary>
        public void Attack()
        {
            // Starts the attack animation and sets speed 3 above the default, so a default of 1
            // becomes 4.
            m_Pentagon.SetBool("isAttacking", true);
            speed = m_DefaultSpeed + 3;
            // The bite counts only when the player is under 1 unit away and the Bite-tagged
            // animator state on layer 0 has reached normalizedTime 0.95. The enemy then cools
            // down, goes idle with GoBackToLair, and plans a path to the lair. Speed stays raised
            // until ResetTriggers runs at the lair.
            if (Vector2.Distance(Singleton<Player>.Instance.transform.position, m_Pentagon.transform.position) < 1f)
            {
                if (m_Pentagon.GetCurrentAnimatorStateInfo(0).IsTag("Bite"))
                {
                    if (m_Pentagon.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.95f)
                    {
                        AttackCoolDown = true;
                        playerInSight = false;
                        m_Pentagon.SetBool("isAttacking", false);
                        m_CurBehaviour = EnemiesBehaviour.GoBackToLair;
                        m_CurState = PentagonState.idle;
                        GetNewPath();
                    }
                }
                        
            }

             // Follows the current path the same way GoBackToLair and Patrol do.
             if (path == null)
             {
                 return;
             }
             if (curPathPoint >= path.vectorPath.Count)
             {
                 reachedEndOfPath = true;
                 return;
             }
             else
             {
                 reachedEndOfPath = false;
             }


             Vector2 direction = ((Vector2)path.vectorPath[curPathPoint] - rb.position).normalized;
             transform.position = Vector2.MoveTowards(transform.position, path.vectorPath[curPathPoint], speed * Time.deltaTime);
             float distanceForNextPoint = Vector2.Distance(rb.position, path.vectorPath[curPathPoint]);
             if (distanceForNextPoint < nextWaypointDistance)
             {
                 curPathPoint++;
             }

             transform.up = Vector2.Lerp(transform.up, direction * -1, 10 * Time.deltaTime);
        }
            
        
        
        /// <summary>
        /// metodo chamado para ativar o ataque do pentagon, por meio do uso do Trigger.
        /// </summary>
        /// <param name="trigger"> trigger usado para obter os seus dados.</param>
        public override void OnTriggerActivated(GameObject trigger)
        {
            // Triggers are ignored during cooldown and in every behaviour except Asleep and
            // Ambush.
            if (AttackCoolDown)
            {
                return;
            }

            if(m_CurBehaviour == EnemiesBehaviour.Asleep || m_CurBehaviour == EnemiesBehaviour.Ambush)
            {
                base.OnTriggerActivated(trigger);

                // The first activation is only counted and that trigger hidden. The second
                // activation, for example the other trigger of the pair, starts the attack and
                // resets the count.
                if (timesTriggered < 1)
                {
                    timesTriggered++;
                    trigger.SetActive(false);
                    return;
                }
                timesTriggered = 0;
                m_CurState = PentagonState.attack;
                GetNewPath();

                trigger.SetActive(false);
            }
        }
    }
}
