/*
 * Runs an animal's AI as a state machine in FixedUpdate. Wait and Walk roam at random around the
 * spawn point. Aggressive animals switch to Chase and then Attack when the player comes within
 * aggressionDistance, and afraid ones switch to Escape. Navigation comes from the NavMeshAgent's
 * desired velocity, which is passed to ThirdPersonCharacter for movement. Attacks set an animator
 * flag and rely on HitTarget and EndHitting being called to deal damage and end the hit. Death
 * strips the physics and, while a player exists, turns the body into a meat Container.
 */
using UnityEngine;

namespace Survival{
    public class Animal : MonoBehaviour, HitableObject {
        public enum AnimalAIState{
            None,
            Wait,
            Walk,
            Chase,
            Attack,
            Escape,
            Eating,
            Death
        }
        /// <summary>
        /// Changed only through Wait, Walk, Chase, Attack, Escape and Death, which also set the
        /// timers and targets each state needs.
        /// </summary>
        AnimalAIState state;

        public bool IsDead{
            get{
                return state == AnimalAIState.Death;
            }
        }

        public bool aggressive;
        public bool defend;
        public bool afraid;

        Animator m_Animator;

        public float maxHealth;
        float _health;
        
        public float aggressionDistance;
        public float leaveDistance;
        /// <summary>
        /// Negative means an attack is ready. Update counts it down only while it is at least 0, so
        /// it stops just below zero.
        /// </summary>
        float attackDelay = -1;
        /// <summary>
        /// Set in Start from the agent's stopping distance, e.g. 1 gives 1.4 to attack and 1.8 to
        /// resume chasing; the gap stops the animal from switching between the two every step.
        /// </summary>
        float attackDistanceMin;
        float attackDistanceMax;
        public float walkRadius;
        /// <summary>
        /// Roaming targets are picked around this spawn point, not around the current position.
        /// </summary>
        Vector3 startPos;
        Vector3 walkTargetPos;
        /// <summary>
        /// True from TryHit until EndHitting; meanwhile Attack does not re-check distance or start
        /// another hit.
        /// </summary>
        bool isHitting;
        public NavMeshAgent agent { get; private set; }
        public ThirdPersonCharacter character { get; private set; }
        Transform target;
        /// <summary>
        /// Seconds left in the current Wait, Walk or Escape leg.
        /// </summary>
        float waitWalkTimer;

        public float damage;

        public int meatCount = 1;

        public int containerLayer;
        public string containerName;

        /// <summary>
        /// Death runs on every assignment of zero or less, before the value is clamped to
        /// 0..maxHealth. GetHit assigns only while alive.
        /// </summary>
        public float Health{
            get{
                return _health;
            }
            set{
                if(value <= 0){
                    Death();
                }
                _health = Mathf.Clamp(value, 0f, maxHealth);
            }
        }

        public SkinnedMeshRenderer skin;
        
        public bool isHidden{ get; private set; }
        /// <summary>
        /// Requests hiding once Start has run, since Hide needs the animator that Start fetches.
        /// </summary>
        public bool needHide;

        void Start () {
            agent = GetComponentInChildren<NavMeshAgent>();
            character = GetComponent<ThirdPersonCharacter>();
            
            attackDistanceMin = agent.stoppingDistance * 1.4f;
            attackDistanceMax = agent.stoppingDistance * 1.8f;

            // The character component turns the body, so the agent only moves position.
            agent.updateRotation = false;
            agent.updatePosition = true;

            m_Animator = GetComponent<Animator>();
            _health = maxHealth;
            startPos = transform.position;
            Wait();

            if(needHide){
                needHide = false;
                Hide();
            }
        }

        void Update () {
            if(Game.Instance.state == Game.GameState.Game){
                if(attackDelay >= 0){
                    attackDelay -= Time.deltaTime;
                }
            }

            // Anything that falls below y -5000 is destroyed, whatever the game state.
            if(transform.position.y < -5000){
                Destroy(gameObject);
            }
        }

        void FixedUpdate() {
            if(Game.Instance.state != Game.GameState.Game){
                return;
            }
            // Hidden animals skip all AI, including timers.
            if(isHidden){
                return;
            }
            // With no player the distance is -100, which CheckPlayerForAttack rejects.
            float distanceToPlayer = PlayerController.Instance != null ? Vector3.Distance(PlayerController.Instance.transform.position, transform.position) : -100f;
            float distanceToTarget = 0f;

            switch(state){
                case AnimalAIState.None:
                    character.Move(Vector3.zero, false, false);
                break;
                case AnimalAIState.Wait:
                    character.Move(Vector3.zero, false, false);

                    // Aggressive is checked first, so an animal both aggressive and afraid chases.
                    if(aggressive){
                        if(CheckPlayerForAttack(distanceToPlayer)){
                            Chase(PlayerController.Instance.transform);
                        }
                    }else if(afraid){
                        if(CheckPlayerForAttack(distanceToPlayer)){
                            Escape();
                        }
                    }

                    waitWalkTimer -= Time.fixedDeltaTime;
                    // Picks a point up to walkRadius from spawn at a random angle. Example: angle
                    // π/2 and distance 4 give startPos + (4,0,0).
                    if(waitWalkTimer < 0){
                        float angle = Random.Range(0, Mathf.PI * 2);
                        distanceToTarget = Random.Range(0, walkRadius);
                        walkTargetPos = startPos;
                        walkTargetPos += new Vector3( distanceToTarget * Mathf.Sin(angle), 0, distanceToTarget * Mathf.Cos(angle));
                        Walk();
                    }
                break;
                case AnimalAIState.Walk:
                    agent.SetDestination(walkTargetPos);
                    character.Move(agent.desiredVelocity, false, false);

                    if(aggressive){
                        if(CheckPlayerForAttack(distanceToPlayer)){
                            Chase(PlayerController.Instance.transform);
                        }
                    }else if(afraid){
                        if(CheckPlayerForAttack(distanceToPlayer)){
                            Escape();
                        }
                    }
                    waitWalkTimer -= Time.fixedDeltaTime;
                    // Distance on the horizontal plane only, so height differences do not block
                    // arrival.
                    distanceToTarget = Mathf.Sqrt((transform.position.x - walkTargetPos.x) * (transform.position.x - walkTargetPos.x) 
                                            + (transform.position.z - walkTargetPos.z) * (transform.position.z - walkTargetPos.z));
                    // A walk ends only once its timer has run out and the target is within
                    // attackDistanceMin.
                    if(waitWalkTimer < 0 && distanceToTarget < attackDistanceMin){
                        Wait();
                    }
                break;
                case AnimalAIState.Chase:
                    if(target != null){
                        float distance = Vector3.Distance(transform.position, target.position);
                        // Beyond leaveDistance the chase gives up into Walk, which reuses the
                        // previous walk target.
                        if(distance < attackDistanceMin){
                            Attack(target);
                        }else if(distance > leaveDistance){
                            Walk();
                        }
                        // Steers toward the player whatever target was passed, and still moves in
                        // the step that switched state.
                        agent.SetDestination(PlayerController.Instance.transform.position);
                        character.Move(agent.desiredVelocity, false, false);
                    }else{
                        Wait();
                    }
                break;
                case AnimalAIState.Attack:
                    character.Move(Vector3.zero, false, false);
                    if(target != null){
                        // Faces the target on the horizontal plane only.
                        transform.LookAt(new Vector3(target.position.x, transform.position.y, target.position.z));
                    }

                    if(!isHitting){
                        if(target != null){
                            float distance = Vector3.Distance(transform.position, target.position);
                            if(distance > attackDistanceMax){
                                Chase(target);
                            }else{
                                // Hits only when the cooldown has run out; a target without
                                // HitableObject ends the attack into Wait.
                                if(attackDelay < 0){
                                    var hitObj = target.GetComponent<HitableObject>();
                                    if(hitObj != null){
                                        TryHit();
                                    }else{
                                        Wait();
                                    }
                                }
                            }

                            character.Move(Vector3.zero, false, false);
                        }else{
                            Wait();
                        }
                    }
                break;
                case AnimalAIState.Escape:
                    if(PlayerController.Instance != null){
                        agent.SetDestination(walkTargetPos);
                        character.Move(agent.desiredVelocity, false, false);
                        waitWalkTimer -= Time.fixedDeltaTime;
                        distanceToTarget = Mathf.Sqrt((transform.position.x - walkTargetPos.x) * (transform.position.x - walkTargetPos.x) 
                                                + (transform.position.z - walkTargetPos.z) * (transform.position.z - walkTargetPos.z));
                        // When the leg times out or the point is reached, the animal flees again
                        // if the player is still within leaveDistance, otherwise it rests.
                        if(waitWalkTimer < 0 || distanceToTarget < attackDistanceMin){
                            if(distanceToPlayer > leaveDistance){
                                Wait();
                            }else{
                                Escape();
                            }
                        }
                    }else{
                        Walk();
                    }
                break;
                case AnimalAIState.Eating:
                break;
                case AnimalAIState.Death:
                    // The body stays while a player exists and is destroyed only when there is
                    // none.
                    if(PlayerController.Instance != null){
                        
                    }else{
                        Destroy(gameObject);
                    }
                break;
            }
        }

        public void Hide(){
            isHidden = true;
            m_Animator.enabled = false;
            skin.enabled = false;
            // The agent is null before Start, so it is skipped then.
            if(agent != null){
                agent.enabled = false;
            }
        }

        public void Unhide(){
            isHidden = false;
            m_Animator.enabled = true;
            skin.enabled = true;
            if(agent != null){
                agent.enabled = true;
            }
        }

        /// <summary>
        /// True only for a positive distance below aggressionDistance, so the -100 used when there
        /// is no player never triggers.
        /// </summary>
        bool CheckPlayerForAttack(float dist){
            return dist > 0 && dist < aggressionDistance;
        }

        /// <summary>
        /// The reaction comes before the damage. Animals that defend or are aggressive chase a
        /// close player; every other case escapes, even if afraid is false. A fatal hit then sets
        /// the state to Death.
        /// </summary>
        public void GetHit(float _damage){
            if(state != AnimalAIState.Death){
                if(PlayerController.Instance != null){
                    float distanceToPlayer = Vector3.Distance(transform.position, PlayerController.Instance.transform.position);

                    if(distanceToPlayer < leaveDistance && (defend || aggressive)){
                        Chase(PlayerController.Instance.transform);
                    }else{
                        Escape();
                    }
                }
                Health -= _damage;
            }
        }

        void TryHit(){
            isHitting = true;
            m_Animator.SetBool("Hitting", true);
        }

        public void HitTarget(){
            if(target != null){
                var hitObj = target.GetComponent<HitableObject>();
                if(hitObj != null){
                    // Damage varies by ±25%, e.g. damage 10 deals 7.5 to 12.5.
                    hitObj.GetHit(damage * Random.Range(0.75f, 1.25f));
                }
            }
        }

        public void EndHitting(){
            isHitting = false;
            m_Animator.SetBool("Hitting", false);
            // Waits 1.5–3.5 s before the next hit is allowed.
            attackDelay = Random.Range(1.5f, 3.5f);
        }

        public void Wait(){
            state = AnimalAIState.Wait;
            // Rests for 2–8 s before choosing a new roaming point.
            waitWalkTimer = Random.Range(2f, 8f);
        }

        public void Walk(){
            state = AnimalAIState.Walk;
            waitWalkTimer = Random.Range(2f, 8f);
        }

        public void Chase(Transform _target){
            target = _target;
            state = AnimalAIState.Chase;
        }

        public void Attack(Transform _target){
            target = _target;
            state = AnimalAIState.Attack;
        }

        public void Escape(){
            // Flees for at most 2 s per leg. Example: animal at origin, player at (0,0,-3) gives
            // dir (0,0,1) and right (1,0,0), so the target is (r,0,5) with r in -5..5.
            waitWalkTimer = 2f;
            Vector3 dir = (transform.position - PlayerController.Instance.transform.position).normalized;
            Vector3 right = Vector3.Cross(Vector3.up, dir).normalized;
            walkTargetPos = transform.position + 5 * dir + Random.Range(-5f, 5f) * right;
            state = AnimalAIState.Escape;
        }

        void Death(){
            m_Animator.SetBool("Death", true);
            // The character is cleared after Kill, so later code does not touch the destroyed
            // controller.
            character.Kill();
            character = null;
            state = AnimalAIState.Death;

            if(PlayerController.Instance != null){
                if (meatCount > 0){
                    // The corpse becomes a lootable container holding meatCount meat. A 0.5 radius
                    // trigger sphere on containerLayer lets it be detected.
                    Container container = gameObject.AddComponent<Container>();
                    container.dictionary = new System.Collections.Generic.Dictionary<Items.ItemType, int>();
                    container.dictionary.Add(Items.ItemType.Meat, meatCount);
                    container.name = containerName;

                    gameObject.layer = containerLayer;
                    SphereCollider collider = gameObject.AddComponent<SphereCollider>();
                    collider.radius = 0.5f;
                    collider.isTrigger = true;
                }
            }
        }
    }
}
