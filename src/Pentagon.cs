/*
 * Drives a patrolling enemy over a graph of Waypoints without path planning. Each Waypoints lists
 * its neighbours in way, and at each arrival the enemy picks the neighbour closest to a goal held
 * in m_Target. Awake collects the active waypoints in child order and starts at the nearest one.
 * FixedUpdate turns the body toward m_Target and dispatches on m_CurBehaviour. Sight or two
 * trigger activations start Attack. Giving up, a wall hit, or a shield block from PentagonCollider
 * leads to GoBackToLair, which steps down the list to index 0. AttackCoolDown pauses every
 * behaviour except the retreat.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace RalbeTec.SMC
{

    /// <summary>
    /// Classe Pentagon que herda de TriggerableObject, de forma que possa ser utilizada pelos botões e plates.
    /// Responsavél pela mecânica do inimigo Pentagon x3.
    /// </summary>
    /// 
    public class Pentagon : TriggerableObject
    {
        /// <summary>
        /// Variaveis responsaveis por armazenar a velocidade padrão do Pentagon. 
        /// </summary>
        [SerializeField]
        private float m_DefaultSpeed = 1;
        /// <summary>
        /// Speed used by every MoveTowards call. The behaviours set it to the default, the default
        /// + 3, or the default + 4.
        /// </summary>
        private float speed = 1;
        /// <summary>
        /// Step through the waypoints list, +1 or -1. Patrol flips it at the ends of the list, and
        /// the retreat methods fix it at -1.
        /// </summary>
        private int directionValue = 1;

        [Header("Status Pentagon")]
        [SerializeField]
        private Animator m_Pentagon;
        /// <summary>
        /// Set on entering Attack. ResetTriggers, GoToDefaultState and PentagonCollider clear it.
        /// LineOfSight gives up on a wall hit only while it is set.
        /// </summary>
        public bool isAttacking;
       

        /// <summary>
        /// Variaveis responsaveis pelo caminho do Pentagon.
        /// </summary>
       
        [Header("Path")]
        [SerializeField]
        private Transform m_Target;
        /// <summary>
        /// Parent whose active children form the route. Each active child needs a Waypoints
        /// component for Awake to read it.
        /// </summary>
        [SerializeField]
        private GameObject m_Path;
        /// <summary>
        /// Variavel responsaveis por definir a distancia minima do waypoint para passar para o proximo.
        /// </summary>
        [SerializeField]
        private float m_MinDistanceToNextPoint = 0.5f;

        /// <summary>
        /// Variaveis que definem o caminho e aonde o Pentagon deve ficar.
        /// </summary>
        [SerializeField]
        private List<Waypoints> waypoints;
        /// <summary>
        /// Waypoint the body walks to or last reached. Awake picks it by nearest distance, and the
        /// behaviours pick it by neighbour search afterward.
        /// </summary>
        [SerializeField]
        private Waypoints curWaypoint;
        /// <summary>
        /// Index of curWaypoint in waypoints, refreshed on arrival. Asleep and Ambush stay still
        /// while it is 0, the first waypoint.
        /// </summary>
        [SerializeField]
        private int curWaypointID;


        

        /// <summary>
        /// Variaveis do Ai do Pentagon.
        /// </summary>
        [Header("Pentagon AI")]
        [SerializeField]
        private EnemiesBehaviour m_DefaultBehaviour;
        /// <summary>
        /// Sole state that FixedUpdate dispatches on. Awake overwrites it with m_DefaultBehaviour.
        /// </summary>
        [SerializeField]
        private EnemiesBehaviour m_CurBehaviour;

        /// <summary>
        /// Variavel que ser os Triggers associados ao Pentagon, que são responsaveis por enviar as informações para o Ai do Pentagon.
        /// </summary>
        [SerializeField]
        private List<Trigger> m_Triggers = new List<Trigger>(2);

        
        /// <summary>
        /// Variaveis do trigger usado para detetcar o player.
        /// </summary>
        [SerializeField]
        private int timesTriggered;
        
        [SerializeField]
        private LayerMask PlayerLayer;
        
        [SerializeField]
        private bool playerInSight;

        private RaycastHit2D lineOfSight;

        private float DefaultTimeToStopAttack = 1;

        private float timeToStopAttack;

        public bool AttackCoolDown;
        private bool coolingDown;

        /// <summary>
        /// Set by PentagonCollider after a block, so that GoBackToLair picks the previous waypoint
        /// at once instead of first reaching the current target.
        /// </summary>
        public bool BeginToGoBack;
        /// <summary>
        /// Set when LineOfSight or PentagonCollider starts a retreat, and cleared when GoBackToLair
        /// reaches the first waypoint.
        /// </summary>
        public bool IsGoingBackToLair;
        /// <summary>
        /// metodo responsavel por ativar os varias rotinas do Pentagon.
        /// </summary>
        void Awake()
        {
            timeToStopAttack = DefaultTimeToStopAttack;

            float shortestDistance = Mathf.Infinity;

            // Children are added in hierarchy order, so list index is route order. The nearest
            // child becomes curWaypoint: with distances 4, 1.5 and 3, the second child is chosen.
            foreach (Transform obj in m_Path.transform)
            {
                if (obj.gameObject.activeInHierarchy)
                {
                    Waypoints waypoint = obj.GetComponent<Waypoints>();
                    float distance = Vector2.Distance(m_Pentagon.transform.position, waypoint.transform.position);
                    waypoints.Add(waypoint);
                    if (distance < shortestDistance)
                    {
                        curWaypoint = waypoint;
                        shortestDistance = distance;

                    }
                }
            }

            // Runs before m_CurBehaviour takes the default, so it tests the serialized value, and
            // after the waypoints are read, as ResetTriggers needs curWaypoint.
            if (m_CurBehaviour == EnemiesBehaviour.Asleep)
            {
                ResetTriggers();
            }

            m_CurBehaviour = m_DefaultBehaviour;
        }

        /// <summary>
        /// metodo responsavél por definir os varios estados do Pentagon.
        /// </summary>
        void FixedUpdate()
        {
            // The body faces along -up, so this points its front at m_Target every step. Only the
            // direction of the vector matters here, not its length.
            m_Pentagon.gameObject.transform.up = (m_Target.transform.position - m_Pentagon.transform.position)*-1;
            // Every behaviour except GoBackToLair ends the step early while AttackCoolDown is set.
            switch (m_CurBehaviour)
            {
                case EnemiesBehaviour.Asleep:
                    if (AttackCoolDown)
                    {
                        return;
                    }
                    Asleep();
                    break;

                case EnemiesBehaviour.Patrol:
                    if (AttackCoolDown)
                    {
                        return;
                    }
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

                case EnemiesBehaviour.GoBackToLair:
                    GoBackToLair();
                    break;
            }
            // One CoolDown per block; it clears the flag after 20 seconds.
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
            
            yield return new WaitForSeconds(20);
                AttackCoolDown = false;
                coolingDown = false;
        }

        /// <summary>
        /// metodo chamado para ativar o ataque do pentagon, por meio do uso do Trigger.
        /// </summary>
        /// <param name="trigger"> trigger usado para obter os seus dados.</param>
        public override void OnTriggerActivated(GameObject trigger)
        {
            if (AttackCoolDown)
            {
                return;
            }

            // Only a sleeping or ambushing Pentagon reacts to triggers.
            if (m_CurBehaviour == EnemiesBehaviour.Asleep || m_CurBehaviour == EnemiesBehaviour.Ambush)
            {
                base.OnTriggerActivated(trigger);

                // The first activation is only counted and that trigger hidden. The second
                // switches straight to Attack, without waiting for sight.
                if (timesTriggered < 1)
                {
                    timesTriggered++;
                    trigger.SetActive(false);
                    return;
                }
                timesTriggered = 0;
                isAttacking = true;
                m_CurBehaviour = EnemiesBehaviour.Attack;
                trigger.SetActive(false);
            }
        }

        /// <summary>
        /// metodo de estado dormindo, usado em caso de nenhum trigger for ativado.
        /// </summary>
        void Asleep()
        {
            // Walks down the list toward index 0 and stops there. On each arrival the goal becomes
            // the previous index, and the next waypoint is the neighbour closest to that goal.
            // From index 3 it aims at 2, then 1, then 0. While curWaypointID is 0, nothing moves.
            if (curWaypointID >= 1)
            {
                speed = m_DefaultSpeed;

                if (Vector2.Distance(m_Pentagon.transform.position, curWaypoint.transform.position) < m_MinDistanceToNextPoint)
                {
                    curWaypointID = waypoints.IndexOf(curWaypoint);

                    directionValue = -1;

                    if (curWaypointID > 0)
                    {
                        // Skipped at index 0, which leaves m_Target where it was.
                        m_Target.transform.position = waypoints[waypoints.IndexOf(curWaypoint) + directionValue].transform.position;
                    }


                    float shortestDistance = Mathf.Infinity;
                    // Null neighbours are skipped. If every neighbour is null, curWaypoint stays
                    // the same.
                    foreach (Waypoints point in curWaypoint.way.ToArray())
                    {
                        if (point != null)
                        {
                            float distanceToTarget = Vector2.Distance(point.transform.position, m_Target.transform.position);
                            if (distanceToTarget < shortestDistance)
                            {
                                curWaypoint = point;
                                shortestDistance = distanceToTarget;
                            }
                        }
                    }
                }
                // Asleep moves toward the chosen waypoint, whereas Ambush moves straight toward
                // m_Target.
                m_Pentagon.transform.position = Vector2.MoveTowards(m_Pentagon.transform.position, curWaypoint.transform.position, speed * Time.deltaTime);
            }
        }

        /// <summary>
        /// metodo de emboscada.
        /// </summary>
        void Ambush()
        {
            // Makes the same walk toward index 0 as Asleep. The difference is that the body heads
            // directly for m_Target instead of for the chosen neighbour.
            if (curWaypointID >= 1)
            {
                speed = m_DefaultSpeed;

                if (Vector2.Distance(m_Pentagon.transform.position, curWaypoint.transform.position) < m_MinDistanceToNextPoint)
                {
                    curWaypointID = waypoints.IndexOf(curWaypoint);

                    directionValue = -1;

                    if (curWaypointID > 0)
                    {
                        m_Target.transform.position = waypoints[waypoints.IndexOf(curWaypoint) + directionValue].transform.position;
                    }



                    float shortestDistance = Mathf.Infinity;
                    foreach (Waypoints point in curWaypoint.way.ToArray())
                    {
                        if (point != null)
                        {
                            float distanceToTarget = Vector2.Distance(point.transform.position, m_Target.transform.position);
                            if (distanceToTarget < shortestDistance)
                            {
                                curWaypoint = point;
                                shortestDistance = distanceToTarget;
                            }
                        }
                    }
                }
                m_Pentagon.transform.position = Vector2.MoveTowards(m_Pentagon.transform.position, m_Target.transform.position, speed * Time.deltaTime);
            }
        }

        /// <summary>
        /// metodo de volta ao sitio que este deve estar.
        /// </summary>
        void GoBackToLair()
        {
            // Distance to m_Target, not to curWaypoint. The two coincide once a step below has set
            // the target.
            float distance = Vector2.Distance(m_Pentagon.transform.position, m_Target.transform.position);
            curWaypointID =waypoints.IndexOf(curWaypoint);
            // The retreat ends only at index 0, or at -1 when curWaypoint is not in the list,
            // after the target is reached. ResetTriggers sets GoBackToLair, so the default
            // behaviour is assigned after it.
            if (curWaypointID < 1 && distance < m_MinDistanceToNextPoint)
            {
                ResetTriggers();
                IsGoingBackToLair = false;
                m_CurBehaviour = m_DefaultBehaviour;
                
                return;
            }
            Debug.Log("GoBackToLair");
            // Each arrival, or the first step after a block, moves one index down the list, for
            // example from 3 to 2. This path follows list order and does not use the neighbour
            // graph.
            if (BeginToGoBack || distance < m_MinDistanceToNextPoint)
            {
                Debug.Log("Nova Posição");
                BeginToGoBack = false;
                directionValue = -1;
                if (curWaypointID > 0)
                {
                    curWaypoint = waypoints[curWaypointID + directionValue];
                    m_Target.transform.position = curWaypoint.transform.position;
                }

            }
            // Speed is not changed here, so the body keeps whatever speed the previous behaviour
            // left.
            m_Pentagon.transform.position = Vector2.MoveTowards(m_Pentagon.transform.position, m_Target.transform.position, speed * Time.deltaTime);
        }

        /// <summary>
        /// metodo de estado de patrulha.
        /// </summary>
        void Patrol()
        {
            speed = m_DefaultSpeed;

            // On arrival, the direction flips at either end of the list. With 4 waypoints, the
            // goal indices run 0, 1, 2, 3, 2, 1, 0. The route needs at least two waypoints, or the
            // index below falls out of range.
            if (Vector2.Distance(m_Pentagon.transform.position, curWaypoint.transform.position) < m_MinDistanceToNextPoint)
            {
                curWaypointID = waypoints.IndexOf(curWaypoint);
                if(curWaypointID > waypoints.Count - 2)
                {
                    directionValue = -1;
                }

                if (curWaypointID == 0)
                {
                    directionValue = 1;
                }
                m_Target.transform.position = waypoints[waypoints.IndexOf(curWaypoint) + directionValue].transform.position;

                float shortestDistance = Mathf.Infinity;
                // Choosing the neighbour closest to the goal moves the body toward the goal
                // through linked waypoints.
                foreach (Waypoints point in curWaypoint.way.ToArray())
                {
                    if (point != null)
                    {
                        float distanceToTarget = Vector2.Distance(point.transform.position, m_Target.transform.position);
                        if (distanceToTarget < shortestDistance)
                        {
                            curWaypoint = point;
                            shortestDistance = distanceToTarget;
                        }
                    }
                }
            }
            m_Pentagon.transform.position = Vector2.MoveTowards(m_Pentagon.transform.position, curWaypoint.transform.position, speed * Time.deltaTime);
        }


        /// <summary>
        /// metodo para atacar o player.
        /// </summary>
        void Attack()
        {
            if(AttackCoolDown)
            {
                return;
            }
            // Chases through the graph at the default + 3, which is 4 for a default of 1. Within 3
            // units of the player, it leaves the graph and runs straight at the player at the
            // default + 4.
            m_Pentagon.SetBool("isAttacking", true);
            speed = m_DefaultSpeed + 3;
            m_Target.position = curWaypoint.transform.position;
            float distance = Vector2.Distance(m_Pentagon.transform.position, Singleton<Player>.Instance.transform.position);
            if(distance < 3)
            {
                speed = m_DefaultSpeed + 4;
                m_Target.transform.position = Singleton<Player>.Instance.transform.position;
            }

            else if (Vector2.Distance(m_Pentagon.transform.position, curWaypoint.transform.position) < m_MinDistanceToNextPoint)
            {
                // At each waypoint arrival with the player 3 or more units away, the next waypoint
                // is the neighbour closest to the player. Speed drops to the default for this one
                // step.
                speed = m_DefaultSpeed;

                m_Target.transform.position = curWaypoint.transform.position;


                curWaypointID = waypoints.IndexOf(curWaypoint);
                float shortestDistance = Mathf.Infinity;
                foreach (Waypoints point in curWaypoint.way.ToArray())
                {
                    if (point != null)
                    {
                        float distanceToTarget = Vector2.Distance(point.transform.position, Singleton<Player>.Instance.transform.position);
                        if (distanceToTarget < shortestDistance)
                        {
                            curWaypoint = point;
                            shortestDistance = distanceToTarget;
                            m_Target.position = curWaypoint.transform.position;
                        }

                        // Giving up is checked only at waypoint arrivals, once per non-null
                        // neighbour, using the player distance taken before this step's move.
                        // Beyond 7 units, the Pentagon resets and retreats.
                        if (distance > 7f)
                        {
                            speed = m_DefaultSpeed;
                            m_Target.transform.position = curWaypoint.transform.position;
                            isAttacking = false;
                            m_CurBehaviour = EnemiesBehaviour.GoBackToLair;
                            m_Pentagon.SetBool("isAttacking", false);
                            ResetTriggers();

                        }
                    }
                }
            }
            m_Pentagon.transform.position = Vector2.MoveTowards(m_Pentagon.transform.position, m_Target.transform.position, speed * Time.deltaTime);
        }

        /// <summary>
        /// metodo para raycast.
        /// </summary>
        void LineOfSight()
        {
            // Looks only while patrolling. It accepts angles strictly between 150 and 180 degrees
            // from up, which is within 30 degrees of the -up facing. The 7-unit ray starts one
            // unit ahead of the body and hits only PlayerLayer colliders.
            if(m_CurBehaviour == EnemiesBehaviour.Patrol)
            {
                playerInSight = false;
                Vector2 playerDir = (Singleton<Player>.Instance.transform.position - m_Pentagon.transform.position);
                float angleBetweenVectors = Vector2.Angle(playerDir, m_Pentagon.transform.up);

                Debug.DrawRay(m_Pentagon.transform.position + m_Pentagon.gameObject.transform.up * -1, m_Pentagon.gameObject.transform.up * -1, Color.red);
                Debug.DrawRay(m_Pentagon.transform.position + m_Pentagon.gameObject.transform.up * -1, playerDir, Color.red);

                if (angleBetweenVectors < 180.0f && angleBetweenVectors > 150.0f)
                {
                    lineOfSight = Physics2D.Raycast(m_Pentagon.transform.position + m_Pentagon.gameObject.transform.up * -1, playerDir, 7f, PlayerLayer);
                    // Hitting the Player starts the attack. Hitting a Wall ends an attack already
                    // under way and sends the Pentagon home.
                    if (lineOfSight && lineOfSight.collider.gameObject.tag == "Player")
                    {
                        isAttacking = true;
                        m_CurBehaviour = EnemiesBehaviour.Attack;
                        playerInSight = true;
                    }

                    else if (lineOfSight && lineOfSight.collider.gameObject.tag == "Wall" && isAttacking)
                    {
                        Debug.Log("Stopping Atack");
                        isAttacking = false;
                        m_CurBehaviour = EnemiesBehaviour.GoBackToLair;
                        playerInSight = false;
                        IsGoingBackToLair = true;
                        ResetTriggers();
                    }
                }
            }
        }

        /// <summary>
        /// Returns every field an attack changes to its resting value, aims at curWaypoint, and
        /// sets GoBackToLair. Both triggers are cleared and shown again, so m_Triggers needs at
        /// least two entries. Callers that want a different behaviour assign it afterward, as Awake
        /// and GoBackToLair do.
        /// </summary>
        private void ResetTriggers()
        {
            timeToStopAttack = DefaultTimeToStopAttack;
            speed = m_DefaultSpeed;
            m_Target.transform.position = curWaypoint.transform.position;
            isAttacking = false;
            m_CurBehaviour = EnemiesBehaviour.GoBackToLair;
            m_Pentagon.SetBool("isAttacking", false);
            m_Triggers[0].Activate(false);
            m_Triggers[1].Activate(false);
            m_Triggers[0].gameObject.SetActive(true);
            m_Triggers[1].gameObject.SetActive(true);
        }

        /// <summary>
        /// Starts the retreat without resetting the triggers or the speed. PentagonCollider calls
        /// it after a block.
        /// </summary>
        public void GoToDefaultState()
        {
            isAttacking = false;
            m_CurBehaviour = EnemiesBehaviour.GoBackToLair;
        }
    }
}
