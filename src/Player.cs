/*
 * Drives the player character: each frame it reads keyboard axes or on-screen joysticks into
 * moveVelocity, which FixedUpdate applies through the Rigidbody2D. Shield, boost, slow-down, bomb
 * countdown and death run as coroutines that set animator parameters and shared state in
 * GameManager's GameData, such as health, boost points and stats. Input is gated by allowMovement,
 * which GameManager events toggle through DesableInput and EnableInput once OnEnable subscribes
 * them. Start must run before Update, since it fetches the components and records the base speed
 * that every effect restores on ending.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace RalbeTec.SMC
{
    public class Player : Singleton<Player>
    {
        /// <summary>
        /// Live movement speed: SpeedBoost sets it to 8, SlowDown lowers it by 2, and the movement
        /// code raises anything below 1 back to 1.
        /// </summary>
        [SerializeField] float m_speed = 5f;
        /// <summary>
        /// Captured from m_speed in Start; boost, slow and death all reset the speed to this value.
        /// </summary>
        float defaultSpeed;
        /// <summary>
        /// Starting shield charge. The shield holds while shieldTimer is 1 or more, so the default
        /// of 2 gives about one second of shield per press.
        /// </summary>
        [SerializeField] float shieldCoolDownValue = 2f;

        Vector2 moveVelocity;
        Animator anim;
        Rigidbody2D rigid;
        /// <summary>
        /// Set by Die; while it is true, further Die calls return at once.
        /// </summary>
        public bool Dead { get; private set; }
        CircleCollider2D playerCollider;
        /// <summary>
        /// True for the six seconds of SlowDown; while set, the shield and the boost cannot be
        /// used.
        /// </summary>
        bool inSlowDown;
        /// <summary>
        /// Set by Fall; while it is true, further Fall calls return without starting another move.
        /// </summary>
        bool isFalling;
        /// <summary>
        /// Seconds DieAnimation waits before reporting the death; each Die call overwrites it.
        /// </summary>
        float timeToGameOver = 1f;

        [Header("Sounds")]
        [SerializeField]
        AudioSource audioTicTac;
        [SerializeField] 
        List<AudioClip> audioClips;
        public PlaySound playSound;

        [Header("Stats")]
        [SerializeField]
        bool allowMovement;
        /// <summary>
        /// Starts at shieldCoolDownValue, drops by frame time while the shield is held, and is
        /// restored by ShieldOff.
        /// </summary>
        [SerializeField]
        float shieldTimer;
        /// <summary>
        /// Whole seconds already counted by BombTimer.
        /// </summary>
        [SerializeField]
        float bombTimer;
        [SerializeField]
        bool shieldOn;
        /// <summary>
        /// Whether a boost is available this frame; Update sets or clears it every frame through
        /// ActivateBoost and DeactivateBoost.
        /// </summary>
        [SerializeField]
        bool boostCharged;
        /// <summary>
        /// Blocks repeat boosts from the moment one starts until half a second after it ends.
        /// </summary>
        [SerializeField]
        bool usingBoost;
        public bool ShieldOn 
        {
            get { return shieldOn; }
        }

        public bool EnableJoystickMobile;
        public GameObject JoystickMobileCanvas;
        public Joystick leftJoystick;
        public Joystick rightJoystick;
        public Joystick FixedJoystick;

        public Renderer Body;

        /// <summary>
        /// Shows or hides the joystick canvas only here, so EnableJoystickMobile must be set before
        /// the object wakes. The singleton base's Awake runs first.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            if (EnableJoystickMobile)
            {
                JoystickMobileCanvas.SetActive(true);
            }
            else
            {
                JoystickMobileCanvas.SetActive(false);
            }
        }

        void Start()
        {
            rigid = GetComponent<Rigidbody2D>();
            playerCollider = GetComponent<CircleCollider2D>();
            anim = GetComponent<Animator>();
            shieldTimer = shieldCoolDownValue;
            defaultSpeed = m_speed;
            playSound = GetComponent<PlaySound>();
        }

        /// <summary>
        /// Two input paths share one structure: a keyboard branch and a joystick branch, chosen by
        /// EnableJoystickMobile. Each reads movement and zoom while the shield is down, then
        /// handles the shield and, on keyboard, the boost.
        /// </summary>
        void Update()
        {
            // While the story intro is showing, nothing here runs, not even the boost charge
            // check.
            if (!Singleton<GameManager>.Instance.GameData.ShowStoryIntro)
            {
                // Boost availability is rechecked every frame. For example, with 10 points and a
                // price of 10 the boost charges; using it leaves 0, and the next frame uncharges
                // it.
                if (!Singleton<GameManager>.Instance.inCubicMatrixRoom && allowMovement && Singleton<GameManager>.Instance.GameData.BoostPoints >= Singleton<GameManager>.Instance.GameData.BoostPrice)
                {
                    ActivateBoost();
                }
                else
                {
                    DeactivateBoost();
                }

                if (!EnableJoystickMobile)
                {
                    if (allowMovement)
                    {
                        // While the shield is up, input is not read, so moveVelocity keeps its old
                        // value; FixedUpdate skips it anyway.
                        if (!shieldOn)
                        {


                            // GetAxisRaw returns unsmoothed values, so direction changes are
                            // instant.
                            Vector2 moveInput = new Vector2(Input.GetAxisRaw("Horizontal"), Input.GetAxisRaw("Vertical"));
                            // Keeps the speed from reaching zero or going negative. For example, a
                            // base speed of 2 cut by 2 during SlowDown becomes 1 here.
                            m_speed = m_speed < 1f ? 1f : m_speed;
                            moveVelocity = moveInput * m_speed;
                            anim.SetFloat("Horizontal", moveInput.x);
                            // In the cube room only horizontal animation is driven.
                            if (!Singleton<GameManager>.Instance.inCubicMatrixRoom)
                            {
                                anim.SetFloat("Vertical", moveInput.y);
                            }


                            if (!Singleton<GameManager>.Instance.inCubicMatrixRoom)
                            {
                                if (Input.GetButtonDown("AutomaticZoom"))
                                {
                                    zoomAutomatic = !zoomAutomatic;
                                }

                                // Automatic zoom zooms in while the player is moving.
                                if (zoomAutomatic)
                                {
                                    Singleton<CameraController>.Instance.ZoomIN((moveInput != Vector2.zero));
                                }
                                else if(Singleton<GameManager>.Instance.GameData.GetCurLevel() % 4 != 0)
                                {
                                    // Manual zoom is skipped on levels divisible by 4: level 5
                                    // allows it, level 8 does not.
                                    Singleton<CameraController>.Instance.ZoomControll(Input.GetAxisRaw("VerticalZoom"));
                                }
                                
                            }                  
                        }

                        // Held input calls UseBoost every frame; its usingBoost check keeps one
                        // press from starting several boosts.
                        if (Input.GetButton("Boost"))
                        {
                            UseBoost();
                        }


                        // The shield is unavailable in the cube room, during SlowDown and in the
                        // relaxing game mode.
                        if (Input.GetButton("Jump") && !Singleton<GameManager>.Instance.inCubicMatrixRoom && !inSlowDown && Singleton<GameManager>.Instance.CurGameMode != GameMode.Realixing) //se pulsar o botão de ativar shield            
                        {
                            // The charge is only checked while the button is held. With the
                            // default 2, the shield drops after about one second even if the
                            // button stays down.
                            if (shieldTimer < 1)
                            {
                                shieldOn = false;
                                anim.SetBool("ShieldOn", false);
                            }
                            else
                            {
                                shieldOn = true;
                                anim.SetBool("ShieldOn", true);
                                // The shield also halts the body's velocity so the player stands
                                // still.
                                StopPlayerMovement();
                            }
                            shieldTimer -= Time.deltaTime; //diminui o valor do timer o tempo que o shield estiver ligado
                        }
                        else if (Input.GetButtonUp("Jump") && !Singleton<GameManager>.Instance.inCubicMatrixRoom && !inSlowDown && Singleton<GameManager>.Instance.CurGameMode != GameMode.Realixing) // se largarem o botão ativar shield automatico
                        {
                            // Releasing the button restores the full charge for the next press.
                            ShieldOff();
                        }
                    }
                }
                else
                {
                    if (allowMovement)
                    {
                        if (!shieldOn)
                        {
                            Vector2 moveInput;
                            // In the cube room the fixed joystick moves the player; elsewhere the
                            // left joystick moves and the right joystick's vertical axis drives
                            // manual zoom.
                            if (Singleton<GameManager>.Instance.inCubicMatrixRoom)
                            {
                                moveInput = new Vector2(FixedJoystick.Horizontal, FixedJoystick.Vertical);
                            }
                            else
                            {
                                moveInput = new Vector2(leftJoystick.Horizontal, leftJoystick.Vertical);                            
                            }

                            m_speed = m_speed < 1f ? 1f : m_speed;
                            moveVelocity = moveInput * m_speed;
                            anim.SetFloat("Horizontal", moveInput.x);
                            if (!Singleton<GameManager>.Instance.inCubicMatrixRoom)
                            {
                                anim.SetFloat("Vertical", moveInput.y);
                            }

                            if (!Singleton<GameManager>.Instance.inCubicMatrixRoom)
                            {
                                if (Input.GetButtonDown("AutomaticZoom"))
                                {
                                    zoomAutomatic = !zoomAutomatic;
                                }

                                if (zoomAutomatic)
                                {
                                    Singleton<CameraController>.Instance.ZoomIN((moveInput != Vector2.zero));
                                }
                                else if (Singleton<GameManager>.Instance.GameData.GetCurLevel() % 4 != 0)
                                {
                                    Singleton<CameraController>.Instance.ZoomControll(rightJoystick.Vertical);
                                }
                            }

                        }
                        else // Desativa Sheild
                        {
                            // Here the shield is raised by EnableShield rather than by a button,
                            // then drained by the same timer rule as the keyboard path.
                            if (shieldOn && !Singleton<GameManager>.Instance.inCubicMatrixRoom && !inSlowDown)
                            {
                                if (shieldTimer < 1)
                                {
                                    shieldOn = false;
                                    anim.SetBool("ShieldOn", false);
                                }
                                else
                                {
                                                                             
                                    // shieldOn is already true on this path, so only the animation
                                    // and the stop are repeated.
                                    anim.SetBool("ShieldOn", true);
                                    StopPlayerMovement();
                                                                   
                                }
                                shieldTimer -= Time.deltaTime; //diminui o valor do timer o tempo que o shield estiver ligado
                            }
                            else if (Input.GetButtonUp("Jump") && !Singleton<GameManager>.Instance.inCubicMatrixRoom) // se largarem o botão ativar shield automatico
                            {
                                ShieldOff();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies the velocity computed in Update; inside FixedUpdate, Time.deltaTime is the fixed
        /// step. For example, speed 5 with a 0.02 step moves 0.1 units per step.
        /// </summary>
        void FixedUpdate()
        {
            if (allowMovement)
            {
                if (!shieldOn)
                {
                    rigid.MovePosition(rigid.position + moveVelocity * Time.deltaTime);
                }
            }
        }

        /// <summary>
        /// Adds the given health and bumps both the lifetime and the per-stage life counters by
        /// one, whatever the amount.
        /// </summary>
        public void AddHealth(int healthAmount)
        {
            Singleton<GameManager>.Instance.GameData.PlayerHealth += healthAmount;
            Singleton<GameManager>.Instance.GameData.LivesGain++;
            Singleton<GameManager>.Instance.GameData.Stage_LivesGain++;
            anim.SetTrigger("NewLife");

            // Analytics are sent only while the analytics object is active in the hierarchy.
            if(Singleton<GameManager>.Instance.AnalyticsObjRef.activeInHierarchy)
                Singleton<AnaliticsManager>.Instance.PlayerNewLife((int)Singleton<GameManager>.Instance.CurGameMode, Singleton<GameManager>.Instance.GameData.GetCurLevel());
        }

        /// <summary>
        /// Does nothing if the boost is already charged, so the charged animation is set once per
        /// charge.
        /// </summary>
        public void ActivateBoost()
        {
            if (boostCharged)
                return;
            else
            {
                boostCharged = true;

                // The GameData flag outlives local toggles, so the charge sound plays once per
                // charge even if the local flag flips off and on.
                if (!Singleton<GameManager>.Instance.GameData.boostCharged)
                {
                    Singleton<GameManager>.Instance.GameData.boostCharged = true;
                    playSound.PlayClip(audioClips[0]);
                }

                anim.SetBool("BoostCharged", true);
            }
        }

        public void DeactivateBoost()
        {
            if (boostCharged)
            {
                boostCharged = false;
                anim.SetBool("BoostCharged", false);
            }
            
        }

        /// <summary>
        /// Spends one boost only when it is charged, outside the cube room, not slowed, not in
        /// relaxing mode and not already boosting.
        /// </summary>
        public void UseBoost()
        {
            if (boostCharged)
            {
                if(!Singleton<GameManager>.Instance.inCubicMatrixRoom && !inSlowDown && Singleton<GameManager>.Instance.CurGameMode != GameMode.Realixing && !usingBoost)
                {
                    // Logic to avoid spamming
                    usingBoost = true;
                    if (!inSlowDown)
                    {
                        if (Singleton<GameManager>.Instance.AnalyticsObjRef.activeInHierarchy)                        
                            Singleton<AnaliticsManager>.Instance.PlayerUsedBoost((int)Singleton<GameManager>.Instance.CurGameMode, Singleton<GameManager>.Instance.GameData.GetCurLevel(), transform.position);

                        // Spending drops the points below the price, which makes the next Update
                        // uncharge the boost.
                        Singleton<GameManager>.Instance.GameData.BoostPoints -= Singleton<GameManager>.Instance.GameData.BoostPrice;
                        Singleton<GameManager>.Instance.GameData.Stage_BoostsUsed++;
                        Singleton<GameManager>.Instance.GameData.boostCharged = false;
                        playSound.PlayClip(audioClips[1]);
                        // Started by name so DeactivateSpeedBoost can stop it by the same name.
                        StartCoroutine("SpeedBoost");
                    }
                }          
            }
        }

        public void Angel()
        {
            anim.SetBool("RelaxingMode", true);
        }

        void LowerHealth()
        {
            Singleton<GameManager>.Instance.GameData.PlayerHealth--;
        }

        /// <summary>
        /// Freezes the rigidbody, then moves the transform a fraction 3·deltaTime of the remaining
        /// gap each frame, about 5% at 60 fps. Once within 0.5 units it snaps to the target.
        /// </summary>
        IEnumerator GoToPosition(Vector2 toPosition)
        {
            BlockPlayerMovement();

            while (Vector2.Distance(transform.position, toPosition) > 0.5f)
            {            
                transform.position = Vector2.Lerp(transform.position, toPosition, 3 * Time.deltaTime);
                yield return null;
            }
            transform.position = toPosition;
        }

        /// <summary>
        /// Starts the portal animation and the glide to toPosition.
        /// </summary>
        public void Fall(Vector2 toPosition)
        {
            if (isFalling)
                return;

            isFalling = true;

            anim.SetTrigger("EnterPortal");

            StartCoroutine(GoToPosition(toPosition));
        }

        private DeathType CurDeathType;

        public void Die(DeathType type, string killedBy, float time)
        {
            if (Dead)
                return;

            // Deaths are ignored while layer 0 plays a state tagged Portal, such as during a Fall.
            if (anim.GetCurrentAnimatorStateInfo(0).IsTag("Portal"))
                return;

            // These values are stored before the coroutine starts, because DieAnimation reads the
            // death type and the delay.
            Dead = true;
            timeToGameOver = time;
            CurDeathType = type;
            Singleton<GameManager>.Instance.GameData.Stage_LastKilledBy = killedBy;

            if (Singleton<GameManager>.Instance.AnalyticsObjRef.activeInHierarchy)
                Singleton<AnaliticsManager>.Instance.PlayerDied((int)Singleton<GameManager>.Instance.CurGameMode, Singleton<GameManager>.Instance.GameData.GetCurLevel(), transform.position, killedBy);

            StartCoroutine("DieAnimation");
        }

        /// <summary>
        /// Freezes input and movement and ends the slow, bomb and boost effects. It then records
        /// the death, plays the animation matching CurDeathType, vibrates, waits timeToGameOver,
        /// and finally notifies GameManager.
        /// </summary>
        IEnumerator DieAnimation()
        {
            DesableInput();
            StopPlayerMovement();
            SlowDesable();

            DeactivateBomb();

            DeactivateSpeedBoost();

            // Turning the collider into a trigger stops the body from colliding while the death
            // plays.
            playerCollider.isTrigger = true;
            Singleton<GameManager>.Instance.GameData.Deaths++;
            Singleton<GameManager>.Instance.GameData.Stage_Deaths++;
            // Health stops falling at -1: a death at 0 makes it -1, and later deaths leave it
            // there.
            if (Singleton<GameManager>.Instance.GameData.PlayerHealth > -1)
            {
                LowerHealth();
            }

            // DeathType.None, or any type not listed, changes no animator parameter.
            switch (CurDeathType)
            {
                case DeathType.Shot:
                    anim.SetBool("Death", true);
                    anim.SetTrigger("DeathShot");
                    break;
                case DeathType.Smashed:
                    anim.SetBool("Death", true);
                    anim.SetTrigger("DeathSmashed");
                    break;
                case DeathType.Explode:
                    anim.SetBool("Death", true);
                    anim.SetTrigger("DeathExplode");
                    break;
                case DeathType.Fall:
                    anim.SetBool("Death", true);
                    anim.SetTrigger("DeathFall");
                    break;
                case DeathType.Eated:
                    anim.SetBool("Death", true);
                    anim.SetTrigger("DeathEated");
                    break;
                case DeathType.Sliced:
                    anim.SetBool("Death", true);
                    anim.SetTrigger("DeathSliced");
                    break;
            }

            Singleton<InputManager>.Instance.Vibrate(Vector2.one, 0.5f);
            

            yield return new WaitForSeconds(timeToGameOver);

            Singleton<GameManager>.Instance.InPlayerDeath();
            CurDeathType = DeathType.None;
            // Ends any coroutine still running on this object, such as a bomb countdown, once the
            // death is reported.
            StopAllCoroutines();
        }

        /// <summary>
        /// Slows the player for six seconds, cancelling any boost and shield first;
        /// ApplyBulletEffect restarts it, so a new hit starts the six seconds again.
        /// </summary>
        IEnumerator SlowDown()
        {
            inSlowDown = true;
            DeactivateSpeedBoost();
            ShieldOff();
            anim.SetBool("Slow", true);

            m_speed -= 2;

            yield return new WaitForSeconds(6f);

            anim.SetBool("Slow", false);
            m_speed = defaultSpeed;
            inSlowDown = false;
        }

        /// <summary>
        /// Boosts the speed to 8 for four seconds, then waits another half second before allowing
        /// the next boost.
        /// </summary>
        IEnumerator SpeedBoost()
        {
            anim.SetBool("SpeedBoost", true);
            m_speed = 8f;

            yield return new WaitForSeconds(4f);

            anim.SetBool("SpeedBoost", false);
            m_speed = defaultSpeed;

            yield return new WaitForSeconds(0.5f);
            usingBoost = false;
        }

        /// <summary>
        /// Ticks once per second until bombTimer reaches timer − 1, then stops the bomb effects.
        /// For timer 30 starting from 0, it runs 29 ticks, and the pitch rises at tick 15, since
        /// CeilToInt(15) is 15.
        /// </summary>
        IEnumerator BombTimer(float timer)
        {
            while (bombTimer < (timer -1))
            {
                anim.SetBool("BombEnabled", true);
                yield return new WaitForSeconds(1f);
                bombTimer++;
                // The pitch rises once, at the first second with 15 seconds or fewer left.
                if(bombTimer == Mathf.CeilToInt(timer - 15))
                {
                    Singleton<AudioManager>.Instance.SetTimerPitch(1.2f);
                }
            }
            DeactivateBomb();
        }

        /// <summary>
        /// Ends a running slow at once and restores speed, animation and flag.
        /// </summary>
        private void SlowDesable()
        {

            StopCoroutine("SlowDown");
            anim.SetBool("Slow", false);
            m_speed = defaultSpeed;
            inSlowDown = false;
        }

        /// <summary>
        /// Hands the countdown to GameManager, lowers the timer pitch to 0.9, starts the tick sound
        /// and starts counting seconds locally.
        /// </summary>
        public void ActivateBomb(float timer)
        {
            Singleton<GameManager>.Instance.SetTimer(timer);
            Singleton<AudioManager>.Instance.SetTimerPitch(0.9f);
            BombSoundEnable();
            StartCoroutine(BombTimer(timer));
        }

        public void DeactivateSpeedBoost()
        {
            // Ends a running boost too, so its timer cannot reset the speed later, and frees the
            // next use.
            StopCoroutine("SpeedBoost");
            usingBoost = false;
            anim.SetBool("SpeedBoost", false);
            m_speed = defaultSpeed;
        }

        /// <summary>
        /// Only clears the animation flag and stops the tick sound; it does not reset bombTimer.
        /// </summary>
        public void DeactivateBomb()
        {
            anim.SetBool("BombEnabled", false);
            BombSoundDisable();
        }

        public void BombSoundDisable()
        {
            audioTicTac.Stop();
        }

        public void BombSoundEnable()
        {
            audioTicTac.Play();
        }

        /// <summary>
        /// Lowers the shield and refills its charge to shieldCoolDownValue.
        /// </summary>
        public void ShieldOff()
        {
            shieldOn = false;
            anim.SetBool("ShieldOn", false);
            shieldTimer = shieldCoolDownValue;        
        }

        /// <summary>
        /// Ignored while slowed; otherwise it raises the flag that the joystick path's shield
        /// branch uses.
        /// </summary>
        public void EnableShield()
        {
            if (!inSlowDown)
                shieldOn = true;
        }

        /// <summary>
        /// Input is switched off as the question pose starts; InCubicMatrixIdle only clears the
        /// pose, and input returns through EnableInput.
        /// </summary>
        public void InCubicMatrixQuestion()
        {
            DesableInput();
            anim.SetBool("Question", true);
        }

        public void InCubicMatrixIdle()
        {
            anim.SetBool("Question", false);
        }

        /// <summary>
        /// Zeroing the animator floats returns the character to idle while input is off.
        /// </summary>
        public void DesableInput()
        {
            anim.SetFloat("Horizontal", 0);
            anim.SetFloat("Vertical", 0);
            allowMovement = false;        
        }

        public void EnableInput()
        {
            allowMovement = true;
        }

        /// <summary>
        /// Clears the physics velocity; the MovePosition movement in FixedUpdate is stopped
        /// separately, by allowMovement and shieldOn.
        /// </summary>
        public void StopPlayerMovement()
        {
            rigid.velocity = Vector2.zero;
        }

        /// <summary>
        /// Freezes position and rotation on every axis of the rigidbody.
        /// </summary>
        public void BlockPlayerMovement()
        {
            rigid.constraints = RigidbodyConstraints2D.FreezeAll;
        }

        /// <summary>
        /// Fire kills, with a one-second wait before the game-over notice; Slow restarts SlowDown;
        /// any other bullet type has no effect.
        /// </summary>
        public void ApplyBulletEffect(BulletType bulletType, string killedBy)
        {
            switch (bulletType)
            {
                case BulletType.Fire:
                    Die(DeathType.Shot, killedBy, 1f);
                    break;

                case BulletType.Slow:
                    StopCoroutine("SlowDown");
                    StartCoroutine("SlowDown");
                    break;
            }
        }

        /// <summary>
        /// Ties input to GameManager's state events: pause, transition and death disable it, and
        /// gameplay enables it.
        /// </summary>
        void OnEnable()
        {
            Singleton<GameManager>.Instance.OnPause += DesableInput;
            Singleton<GameManager>.Instance.OnTransitioning += DesableInput;
            Singleton<GameManager>.Instance.OnPlayerDeath += DesableInput;
            Singleton<GameManager>.Instance.OnGamePlay += EnableInput;
        }

        /// <summary>
        /// Toggled by the AutomaticZoom button and read by both input paths to choose automatic or
        /// manual zoom.
        /// </summary>
        public bool zoomAutomatic;
    }
}
