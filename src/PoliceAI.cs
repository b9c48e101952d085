/// <summary>
/// Drives one police car that chases the player along the track. Each frame, Update picks a lateral
/// target (a lane, an evade step or an attack) and a look-ahead point on the track. It then writes
/// a target position, speed and brake flag into the vehicle AI, scaling the speed from the player's
/// speed to hold a gap. Kamikaze cars can switch that AI off for up to five seconds, drive the
/// simple physics directly, then restore the saved grip and traction. Initialize must run before
/// Spawn and Update, and Spawn fetches the game and sound managers that Update and Die read.
/// </summary>
public class PoliceAI : UnityEngine.MonoBehaviour {
    /// <summary>
    /// Fraction of the current track piece width added to the look-ahead distance; with width 20 it
    /// adds 7 units before the speed term.
    /// </summary>
    public float lookAheadCoeff = 0.35f;
    /// <summary>
    /// Multiplies the car's current speed to lengthen the look-ahead; at speed 30 it adds 27 units.
    /// </summary>
    public float lookAheddCoeffSpeed = 0.9f;
    public float spawnTime;
    /// <summary>
    /// Recomputed every Update as player track position minus this car's, so a negative value means
    /// this car is ahead of the player.
    /// </summary>
    public float distFromPlayer;
    public PoliceManager.PoliceType policeType;
    public VehiclePhysics playerRef;
    public UnityEngine.GameObject explSource;
    /// <summary>
    /// Local center of mass written to the rigidbody in Start, OnEnable and Spawn.
    /// </summary>
    public UnityEngine.Vector3 centerOfMass;
    /// <summary>
    /// When set, Start initializes and then switches off this component and the AI, and Update
    /// keeps switching them off.
    /// </summary>
    public bool testing;
    protected OTR_GameManager gameManager;
    protected OTR_SoundsManager soundsManager;
    /// <summary>
    /// Full physics component if one exists, else the simple one; read here only for the car's
    /// current speed.
    /// </summary>
    protected DALTETEC.Racing.IVehiclePhysics vehiclePhysics;
    /// <summary>
    /// Simple physics whose grip, traction, throttle and steering the kamikaze attack overwrites
    /// directly.
    /// </summary>
    protected VehiclePhysicsSimple vehPhysicsSimple;
    protected VehicleAIBase aiBase;
    protected VehicleTrackData trackData;
    protected Health healthRef;
    protected ShooterFake shooterFake;
    protected PoliceMissileLauncher missileShooter;
    /// <summary>
    /// Chooses the missile launcher over the fake shooter; the two are always enabled as opposites.
    /// </summary>
    protected bool shootMissile;
    protected PoliceAI.EvadeDir evadeDir;
    /// <summary>
    /// Start of the latest run of player contacts; it is refreshed only after at least 0.5 s
    /// without contact, and for 2 s after it wall damage is scaled by the player's speed.
    /// </summary>
    protected float hitPlayerTimer;
    /// <summary>
    /// Time of the latest contact from the player, with or without damage; within 2 s of it both
    /// attack timers are cancelled.
    /// </summary>
    protected float lastHitPlayerTimer;
    /// <summary>
    /// Time of the latest hit taken on the damage path; a running kamikaze attack stops within 1 s
    /// of it.
    /// </summary>
    protected float lastGenericHitTime;
    /// <summary>
    /// Time of the latest contact with a collider whose name starts with "Wall"; for 1 s after it,
    /// while ahead of the player, Update forces a full brake.
    /// </summary>
    protected float lastGenericWallTime;
    protected float speronateTimer;
    /// <summary>
    /// While not -1, a shooter flips forcePoliceBaseBehaviour every 30 s.
    /// </summary>
    protected float forcePoliceBaseBehaviourTimer;
    /// <summary>
    /// Time the car first reached or passed its desired gap ahead of the player; set back to -1 as
    /// soon as it falls behind that gap.
    /// </summary>
    protected float _inFrontOfPlayerTimer;
    /// <summary>
    /// Time the car started being more than 10 past its desired gap, or saw the player below speed
    /// 20; after more than 1 s of that a frontal attack starts.
    /// </summary>
    protected float _tooMuchInFrontTimer;
    /// <summary>
    /// Positive while a frontal attack runs, during which a non-evading car aims at the player's
    /// world position.
    /// </summary>
    protected float _frontalAttackTimer;
    /// <summary>
    /// Positive while a lateral attack runs, during which the car steps sideways toward the
    /// player's lateral position.
    /// </summary>
    protected float _lateralAttackTimer;
    /// <summary>
    /// When false, Update ignores all evade and attack choices and holds the nearest lane.
    /// </summary>
    protected bool changeRoadLineEnabled;
    protected VehicleTrackData playerTrackData;
    protected Muzzle muzzleRef;
    protected UnityEngine.Transform guyGunRef;
    protected UnityEngine.Transform guyLegsRef;
    protected float guyAngle;
    protected UnityEngine.Transform chassis;
    protected UnityEngine.Transform wheelsFront;
    protected float wheelsFrontRadius;
    protected UnityEngine.Transform wheelsBack;
    protected float wheelsBackRadius;
    protected float diedTimer;
    protected bool forcePoliceBaseBehaviour;
    protected bool _aiEnabled;
    protected UnityEngine.GameObject shadow;
    protected bool died;
    /// <summary>
    /// Start time of the running kamikaze attack, or -1 when none runs; a positive value makes
    /// Update drive the physics itself and skip the AI path.
    /// </summary>
    protected float kamikazeTime;
    /// <summary>
    /// Time the last attack ended; a new one needs more than 5 s since then.
    /// </summary>
    protected float lastKamikazeTime;
    /// <summary>
    /// Lateral target of the attack; it starts at the player's lateral position and keeps chasing
    /// it.
    /// </summary>
    protected float kamikazeTrasv;
    protected float kamikazeTrackPos;
    protected float kamikazeStartTrasv;
    protected float kamikazeStartTrackPos;
    protected bool kamikazeHandbrakeDone;
    /// <summary>
    /// Grip and traction captured at attack start and written back by ResetKamikazeAttack, so they
    /// hold meaningful values only after an attack has begun.
    /// </summary>
    protected float maxGripFrontBkp;
    protected float maxGripRearBkp;
    protected float tractionBkp;
    /// <summary>
    /// Every timer starts at -1, which the class reads as "not running" through its "&gt; 0" and
    /// "&lt; 0" tests; a timer stamped at exactly time 0 would also read as unset.
    /// </summary>
    public PoliceAI() {
        this.lookAheadCoeff = 0.35f;
        this.lookAheddCoeffSpeed = 0.9f;
        this.centerOfMass = default(UnityEngine.Vector3);
        this.hitPlayerTimer = -1f;
        this.lastHitPlayerTimer = -1f;
        this.lastGenericHitTime = -1f;
        this.lastGenericWallTime = -1f;
        this.speronateTimer = -1f;
        this.forcePoliceBaseBehaviourTimer = -1f;
        this._inFrontOfPlayerTimer = -1f;
        this._tooMuchInFrontTimer = -1f;
        this._frontalAttackTimer = -1f;
        this._lateralAttackTimer = -1f;
        this.changeRoadLineEnabled = true;
        this.diedTimer = -1f;
        this.kamikazeTime = -1f;
        this.lastKamikazeTime = -1f;
    }
    /// <summary>
    /// Maps lanes 0 to 3 onto the centres of four equal quarters of the -1..1 lateral range, -0.75,
    /// -0.25, 0.25 and 0.75; any other number gives the middle, 0.
    /// </summary>
    public static float GetTrasversalFromLane(int roadLane) {
        switch (roadLane) {
        case 0:
            return -0.75f;
        case 1:
            return -0.25f;
        case 2:
            return 0.25f;
        case 3:
            return 0.75f;
        default:
            return 0f;
        }
    }
    /// <summary>
    /// Returns the lane centre closest to trasv; only a strictly smaller distance replaces the
    /// best, so a tie keeps the lower lane, and 0 gives -0.25.
    /// </summary>
    public static float nearestRoadLine(float trasv) {
        float[] lanes = new float[] {
            -0.75f,
            -0.25f,
            0.25f,
            0.75f
        };
        int nearest = 0;
        // The start value exceeds any distance for lateral values within -1..1, so lane 0 is
        // always taken first and replaced only by a closer lane.
        float bestDist = 10f;
        for (int i = 0; i < 4; ++i) {
            float dist = System.Math.Abs(lanes[i] - trasv);
            if (dist < bestDist) {
                bestDist = dist;
                nearest = i;
            }
        }
        return lanes[nearest];
    }
    /// <summary>
    /// Finds the child whose name starts with "enemy" (the last one if there are several). Among
    /// its parts it picks the front wheels, rear wheels and chassis by name.
    /// </summary>
    private void Awake() {
        UnityEngine.Transform gfx = null;
        foreach (UnityEngine.Transform child in this.transform) {
            if (child.name.StartsWith("enemy"))
                gfx = child;
        }
        foreach (UnityEngine.Transform part in gfx) {
            if (part.name.StartsWith("f_wheels")) {
                this.wheelsFront = part;
                // The radius is half the renderer's bounds height; bounds 0.7 high give 0.35.
                this.wheelsFrontRadius = this.wheelsFront.renderer.bounds.size.y * 0.5f;
            }
            else if (part.name.StartsWith("r_wheels")) {
                this.wheelsBack = part;
                this.wheelsBackRadius = this.wheelsBack.renderer.bounds.size.y * 0.5f;
            }
            else if (part.name.Contains("chassis"))
                this.chassis = part;
        }
    }
    /// <summary>
    /// Moves the center of mass and corrects the inertia for the shift, registers the car and its
    /// front and back wheels with the vehicles manager, and resets physics and wheels through
    /// messages.
    /// </summary>
    private void Start() {
        UnityEngine.Vector3 oldCenterOfMass = this.rigidbody.centerOfMass;
        this.rigidbody.centerOfMass = this.centerOfMass;
        UnityEngine.Vector3 shift = this.rigidbody.centerOfMass - oldCenterOfMass;
        UnityEngine.Vector3 inertiaTensor = this.rigidbody.inertiaTensor;
        // Parallel-axis term for each axis: the squared shift length minus that axis' squared
        // component, which is the squared distance of the shift from that axis. A shift of (0,
        // -0.5, 0) gives (0.25, 0, 0.25).
        UnityEngine.Vector3 parallelAxis = new UnityEngine.Vector3(UnityEngine.Vector3.Dot(shift, shift) - shift.x * shift.x, UnityEngine.Vector3.Dot(shift, shift) - shift.y * shift.y, UnityEngine.Vector3.Dot(shift, shift) - shift.z * shift.z);
        UnityEngine.Vector3 inertiaShift = parallelAxis * this.rigidbody.mass;
        // With mass 1000 the example above adds 250 to the x and z inertia and leaves y alone;
        // only the diagonal values change, and the tensor rotation is kept.
        this.rigidbody.inertiaTensor = inertiaTensor + inertiaShift;
        VehiclesManager.Instance.AddVehicle(this.gameObject);
        VehiclesManager.Instance.SetWheels(this.gameObject, VehiclesManager.WheelsPosition.FRONT, new VehiclesManager.WheelsDesc(0, 0, 2));
        VehiclesManager.Instance.SetWheels(this.gameObject, VehiclesManager.WheelsPosition.BACK, new VehiclesManager.WheelsDesc(0, 2, 2));
        // With Unity's default options, SendMessage expects some component on this object to
        // implement the named method.
        this.gameObject.SendMessage("ResetPhysics");
        this.gameObject.SendMessage("ResetWheels");
        if (!this.testing)
            return;
        // Testing cars still get their components cached, then both this script and the AI are
        // switched off.
        this.Initialize();
        this.enabled = false;
        this.gameObject.SendMessage("SetAIEnabled", false);
    }
    /// <summary>
    /// Caches components and needs playerRef set first, since the player's track data comes from
    /// it. For shooters it also aims both weapons at the player and finds the gun and legs parts
    /// under a child named "enemy…_gfx".
    /// </summary>
    public void Initialize() {
        this.vehiclePhysics = this.gameObject.GetComponent<VehiclePhysics>();
        // Both physics classes serve the shared physics interface, so speed reads work with
        // either.
        if (this.vehiclePhysics == null)
            this.vehiclePhysics = this.gameObject.GetComponent<VehiclePhysicsSimple>();
        this.vehPhysicsSimple = this.GetComponent<VehiclePhysicsSimple>();
        this.aiBase = this.gameObject.GetComponent<VehicleAIBase>();
        this.trackData = this.gameObject.GetComponent<VehicleTrackData>();
        this.playerTrackData = this.playerRef.GetComponent<VehicleTrackData>();
        if (this.policeType == PoliceManager.PoliceType.SHOOTER) {
            this.shooterFake = this.gameObject.GetComponent<ShooterFake>();
            this.shooterFake.TargetRef = this.playerRef.gameObject;
            this.missileShooter = this.gameObject.GetComponentInChildren<PoliceMissileLauncher>();
            this.missileShooter.TargetRef = this.playerRef.gameObject;
            // Starting with missiles off enables the fake shooter and disables the launcher.
            this.shootMissile = false;
            this.missileShooter.enabled = this.shootMissile;
            this.shooterFake.enabled = !this.shootMissile;
            this.guyAngle = 0.0f;
            for (int index = 0; index < this.transform.childCount; ++index) {
                UnityEngine.Transform child = this.transform.GetChild(index);
                if (child.gameObject.name.StartsWith("enemy") && child.gameObject.name.EndsWith("_gfx")) {
                    for (int n = 0; n < child.childCount; ++n) {
                        UnityEngine.Transform part = child.GetChild(n);
                        if (part.gameObject.name.StartsWith("guy_gun")) {
                            this.guyGunRef = part;
                            // The muzzle is taken from the gun's first child.
                            this.muzzleRef = this.guyGunRef.GetChild(0).GetComponent<Muzzle>();
                        }
                        else if (part.gameObject.name.StartsWith("guy_legs"))
                            this.guyLegsRef = part;
                    }
                }
            }
        }
        this.healthRef = this.gameObject.GetComponent<Health>();
    }
    /// <summary>
    /// Only wall contacts are stamped; Update reads the stamp to brake.
    /// </summary>
    private void OnCollisionEnter(UnityEngine.Collision collision) {
        if (!collision.collider.name.StartsWith("Wall"))
            return;
        this.lastGenericWallTime = TimeManager.Instance.MasterSource.TotalTime;
    }
    /// <summary>
    /// If the player is less than 8 track units behind this car, or is ahead of it, the hit is
    /// undone by restoring the velocities recorded before it and no damage is taken. Example: car
    /// at 100 and player at 93 gives 93 &gt; 92, so undone; player at 91 takes the damage path.
    /// </summary>
    private void OnHitWithDamage(VehicleCollisionsManager.VehicleCollisionHit vehicleCollisionHit) {
        if (this.playerTrackData.TrackPosition > this.trackData.TrackPosition - 8.0f) {
            this.rigidbody.velocity = this.GetComponent<VehicleCollisionHandler>().PrevVel;
            this.rigidbody.angularVelocity = this.GetComponent<VehicleCollisionHandler>().PrevAngVel;
        } else {
            PlayerCollisionHandler playerHandler = vehicleCollisionHit.go.GetComponent<PlayerCollisionHandler>();
            bool hitByPlayer = playerHandler != null;
            float totalTime = TimeManager.Instance.MasterSource.TotalTime;
            if (vehicleCollisionHit.go.collider.name.StartsWith("Wall")) {
                // Wall damage is 5% of the impact magnitude; an impact of 200 deals 10.
                float wallDamage = vehicleCollisionHit.collision.impactForceSum.magnitude * 0.05f;
                // Within 2 s of a player hit, wall damage is multiplied by 100 times the player's
                // speed divided by 100, clamped to 0..1. At player speed 60 the impact above deals
                // 10 × 100 × 0.6 = 600.
                if (totalTime - this.hitPlayerTimer < 2.0f) {
                    float speedCoef = System.Math.Max(0.0f, System.Math.Min(1.0f, this.playerRef.CurrentSpeed * 0.01f));
                    wallDamage = wallDamage * 100.0f * speedCoef;
                }
                this.healthRef.ApplyDamage(wallDamage, vehicleCollisionHit.collision.impactForceSum);
            }
            // Player contact deals its intensity as damage and adds 80% of the impact as an
            // instant velocity change.
            if (hitByPlayer) {
                if (vehicleCollisionHit.intensity > 0.0f) {
                    this.healthRef.ApplyDamage(vehicleCollisionHit.intensity, new UnityEngine.Vector3());
                    this.rigidbody.AddForce(vehicleCollisionHit.collision.impactForceSum * 0.8f, UnityEngine.ForceMode.VelocityChange);
                    // Contacts less than 0.5 s apart count as one run, so hitPlayerTimer keeps the
                    // run's first time.
                    if (totalTime - this.lastHitPlayerTimer >= 0.5f)
                        this.hitPlayerTimer = totalTime;
                }
                this.lastHitPlayerTimer = totalTime;
            }
            this.lastGenericHitTime = totalTime;
        }
    }
    /// <summary>
    /// Restores the grip and traction saved at attack start and clears the attack state. Callers
    /// must set lastKamikazeTime and re-enable the AI themselves.
    /// </summary>
    private void ResetKamikazeAttack() {
        this.vehPhysicsSimple.maxGripFront = this.maxGripFrontBkp;
        this.vehPhysicsSimple.maxGripRear = this.maxGripRearBkp;
        this.vehPhysicsSimple.traction = this.tractionBkp;
        this.kamikazeTime = -1f;
        this.kamikazeHandbrakeDone = false;
        UnityEngine.Debug.Log("**ResetKamikazeAttack**");
        UnityEngine.Debug.Log("maxGripFrontBkp " + this.maxGripFrontBkp);
        UnityEngine.Debug.Log("maxGripRearBkp " + this.maxGripRearBkp);
        UnityEngine.Debug.Log("tractionBkp " + this.tractionBkp);
    }
    /// <summary>
    /// Per frame: measures the gap to the player and slows a dead car. An active kamikaze attack
    /// takes over and returns early. Otherwise it picks a lateral target from neighbours, evasion
    /// and attacks, evaluates the look-ahead point, then sets the target speed from the gap.
    /// </summary>
    private void Update() {
        if (this.testing) {
            this.gameObject.SendMessage("SetAIEnabled", false);
            this.enabled = false;
        }
        float totalTime = TimeManager.Instance.MasterSource.TotalTime;
        // Until Initialize has run there is no player track data, so nothing happens.
        if (null == this.playerTrackData)
            return;
        this.distFromPlayer = this.playerTrackData.TrackPosition - this.trackData.TrackPosition;
        // A dead car keeps 80% of its horizontal speed each frame, so the decay depends on frame
        // rate; after 10 frames about 11% remains.
        if (this.died) {
            this.aiBase.targetSpeed = 0.0f;
            float y = this.rigidbody.velocity.y;
            this.rigidbody.velocity = new UnityEngine.Vector3(this.rigidbody.velocity.x * 0.8f, y, this.rigidbody.velocity.z * 0.8f);
            if (this.policeType == PoliceManager.PoliceType.KAMIKAZE && this.kamikazeTime > 0.0f) {
                this.ResetKamikazeAttack();
                this.kamikazeTime = -1f;
            }
            return;
        }
        float evadeStepCoef = 1.25f;
        float deltaTime = UnityEngine.Time.deltaTime;
        bool frontalAttack = false;
        bool lateralAttack = false;
        UnityEngine.Vector3 flatForward = this.transform.forward;
        flatForward.y = 0.0f;
        flatForward.Normalize();
        // Angle from 0 to 180 degrees between the flattened heading and the track tangent; it is
        // used below to ignore neighbours when the car is sideways or reversed.
        float angleToTrack = UnityEngine.Vector3.Angle(flatForward, this.trackData.TokenTangent);
        // A running attack stops after a damaging hit within the last second, once the player gets
        // ahead of this car, or after 5 s.
        if (this.policeType == PoliceManager.PoliceType.KAMIKAZE && this.kamikazeTime > 0.0f) {
            if (totalTime - this.lastGenericHitTime < 1.0f) {
                UnityEngine.Debug.Log("STOP KAMIKAZE ATTACK for generic hit");
                this.kamikazeTime = -1f;
            }
            if (this.kamikazeTime > 0.0f && this.distFromPlayer > 0.0f) {
                this.kamikazeTime = -1f;
                UnityEngine.Debug.Log("STOP KAMIKAZE ATTACK for surpass");
            }
            if (this.kamikazeTime > 0.0f) {
                float attackTime = totalTime - this.kamikazeTime;
                if (attackTime > 5.0f) {
                    UnityEngine.Debug.Log("STOP KAMIKAZE ATTACK for time elapsed");
                    this.kamikazeTime = -1f;
                }
                else {
                    UnityEngine.Vector3 attackForward = this.transform.forward;
                    attackForward.y = 0.0f;
                    attackForward.Normalize();
                    UnityEngine.Vector3 position = this.transform.position;
                    // If the ray misses, the normal stays zero and the spin damping below does
                    // nothing.
                    UnityEngine.Vector3 groundNormal = new DALTETEC.Math.DALTETECVector3();
                    UnityEngine.RaycastHit hitInfo;
                    // Casts from 1000 above the car, 1500 down, skipping the "Ignore Raycast"
                    // layer, so it finds ground down to 500 below the car.
                    if (UnityEngine.Physics.Raycast(position + UnityEngine.Vector3.up * 1000f, DALTETEC.Math.DALTETECVector3.down, out hitInfo, 1500f, ~(1 << UnityEngine.LayerMask.NameToLayer("Ignore Raycast"))))
                        groundNormal = hitInfo.normal;
                    this.vehPhysicsSimple.traction = 100f;
                    // First phase: until the nose is at least 90 degrees off the track tangent,
                    // zero rear grip lets the tail slide. Full steering toward the side of the
                    // target swings the car round.
                    if (!this.kamikazeHandbrakeDone) {
                        if (UnityEngine.Vector3.Angle(attackForward, this.trackData.TokenTangent) >= 90.0f) {
                            this.kamikazeHandbrakeDone = true;
                        }
                        else {
                            this.vehPhysicsSimple.maxGripFront = 4f;
                            this.vehPhysicsSimple.maxGripRear = 0.0f;
                            this.vehPhysicsSimple.Throttle = 0.75f;
                            this.vehPhysicsSimple.Steering = this.trackData.Trasversal - this.kamikazeTrasv > 0.0f ? -1f : 1f;
                        }
                    }
                    if (this.kamikazeHandbrakeDone) {
                        // Removes 20% of the spin about the ground normal each frame to stop the
                        // rotation once the car is turned.
                        this.rigidbody.angularVelocity -= groundNormal * UnityEngine.Vector3.Dot(this.rigidbody.angularVelocity, groundNormal) * 0.2f;
                        // The target follows the player at 8 lateral units per second; at 60 fps
                        // that is at most about 0.133 per frame.
                        this.kamikazeTrasv = UnityEngine.Mathf.MoveTowards(this.kamikazeTrasv, this.playerTrackData.Trasversal, deltaTime * 8f);
                        // The sign of the cross product's y tells which way the nose points across
                        // the track. The throttle sign is chosen from that and from which side the
                        // target lies on, so the car may drive in reverse.
                        if (UnityEngine.Vector3.Cross(attackForward, this.trackData.TokenTangent).y > 0.0f)
                            this.vehPhysicsSimple.Throttle = this.trackData.Trasversal - this.kamikazeTrasv < 0.0f ? -1f : 1f;
                        else
                            this.vehPhysicsSimple.Throttle = this.trackData.Trasversal - this.kamikazeTrasv > 0.0f ? -1f : 1f;
                        // Steering follows the throttle sign while the nose has a forward
                        // component along the tangent and is opposite when it points backward.
                        this.vehPhysicsSimple.Steering = UnityEngine.Vector3.Dot(attackForward, this.trackData.TokenTangent) > 0.0f ? UnityEngine.Mathf.Sign(this.vehPhysicsSimple.Throttle) : -UnityEngine.Mathf.Sign(this.vehPhysicsSimple.Throttle);
                        // Extra traction grows with the lateral gap on either side and saturates
                        // at a gap of 0.25, since 0.25 × 4 = 1.
                        float tractionBoost = UnityEngine.Mathf.Clamp(UnityEngine.Mathf.Abs(this.kamikazeTrasv - this.trackData.Trasversal) * 4.0f, 0.0f, 1f);
                        float forwardSpeed = UnityEngine.Vector3.Dot(this.rigidbody.velocity, attackForward);
                        // If the car is already moving in the direction the throttle pushes, the
                        // traction boost drops to 1%. Example: at tractionBoost = 1 the traction is
                        // 250 instead of 15100.
                        if (forwardSpeed > 0.0f && this.vehPhysicsSimple.Throttle > 0.0f || forwardSpeed < 0.0f && this.vehPhysicsSimple.Throttle < 0.0f)
                            tractionBoost *= 0.01f;
                        // Traction ranges from 100 up to 15100, and both grips drop to 0.5 while
                        // the car slides sideways.
                        this.vehPhysicsSimple.traction = 100.0f + 15000.0f * tractionBoost;
                        this.vehPhysicsSimple.maxGripFront = 0.5f;
                        this.vehPhysicsSimple.maxGripRear = 0.5f;
                    }
                    // Returning here skips the normal AI path for the whole attack.
                    return;
                }
            }
            // Reached only in the frame an attack stops: it restores physics, stamps the end time
            // and hands control back to the AI.
            if (this.kamikazeTime < 0.0f) {
                this.ResetKamikazeAttack();
                this.lastKamikazeTime = totalTime;
                this.aiBase.enabled = true;
            }
        }
        DALTETEC.Racing.TrackBranch trackBranch = this.trackData.TrackBranch;
        Token token = this.trackData.Token;
        // Without a branch or token there is no track to evaluate, so the AI keeps its previous
        // targets.
        if (trackBranch == null || null == token)
            return;
        float width = this.trackData.Token.width;
        // Look-ahead grows with piece width and speed; width 20 at speed 30 gives 7 + 27 = 34.
        float lookAhead = width * this.lookAheadCoeff + this.vehiclePhysics.CurrentSpeed * this.lookAheddCoeffSpeed;
        float trasv = 0.0f;
        UnityEngine.GameObject frontCar = this.aiBase.sensor.GetNearestNeighbour(VehicleAISensor.Region.FRONT);
        UnityEngine.GameObject rightCar = this.aiBase.sensor.GetNearestNeighbour(VehicleAISensor.Region.RIGHT);
        UnityEngine.GameObject leftCar = this.aiBase.sensor.GetNearestNeighbour(VehicleAISensor.Region.LEFT);
        // Sideways (between 80 and 135 degrees) or reversed (over 135) cars ignore front and side
        // neighbours; exactly 135 or at most 80 keeps them.
        if (angleToTrack > 80.0f && angleToTrack < 135.0f) {
            leftCar = null;
            rightCar = null;
            frontCar = null;
        }
        else if (angleToTrack > 135.0f) {
            leftCar = null;
            rightCar = null;
            frontCar = null;
        }
        VehicleTrackData frontData = null == frontCar ? null : frontCar.GetComponent<VehicleTrackData>();
        VehicleTrackData rightData = null == rightCar ? null : rightCar.GetComponent<VehicleTrackData>();
        VehicleTrackData leftData = null == leftCar ? null : leftCar.GetComponent<VehicleTrackData>();
        UnityEngine.GameObject rightBehindCar = this.aiBase.sensor.GetNearestNeighbour(VehicleAISensor.Region.RIGHT_BEHIND);
        UnityEngine.GameObject leftBehindCar = this.aiBase.sensor.GetNearestNeighbour(VehicleAISensor.Region.LEFT_BEHIND);
        // With the car facing backwards the two behind regions are swapped before the blocking
        // tests.
        if (angleToTrack > 135.0f) {
            rightBehindCar = this.aiBase.sensor.GetNearestNeighbour(VehicleAISensor.Region.LEFT_BEHIND);
            leftBehindCar = this.aiBase.sensor.GetNearestNeighbour(VehicleAISensor.Region.RIGHT_BEHIND);
        }
        VehicleTrackData rightBehindData = null == rightBehindCar ? null : rightBehindCar.GetComponent<VehicleTrackData>();
        VehicleTrackData leftBehindData = null == leftBehindCar ? null : leftBehindCar.GetComponent<VehicleTrackData>();
        bool rightBehindBlocked = false;
        // A non-player car behind on the right blocks a right move if it is less than 0.35 to the
        // right of this car, or anywhere to its left; this car at 0.1 and the other at 0.4 gives
        // 0.3, so blocked. The player never blocks.
        if (rightBehindCar != null && rightBehindCar != this.playerRef.gameObject && rightBehindData.Trasversal - this.trackData.Trasversal < 0.35f)
            rightBehindBlocked = true;
        bool leftBehindBlocked = false;
        if (leftBehindCar != null && leftBehindCar != this.playerRef.gameObject && leftBehindData.Trasversal - this.trackData.Trasversal > -0.35f)
            leftBehindBlocked = true;
        bool evadeLeft = false;
        bool evadeRight = false;
        float nearestLine = PoliceAI.nearestRoadLine(this.trackData.Trasversal);
        // With a front car the sides are compared below; with none, a side blocked from behind
        // pushes the car to the other side if that side is free.
        if (null != frontCar) {
            float frontTrackPos = frontData.TrackPosition;
            // A missing side neighbour counts as 150 ahead of the front car, so an empty side wins
            // the comparison.
            float rightTrackPos = null == rightData ? frontTrackPos + 150.0f : rightData.TrackPosition;
            float leftTrackPos = null == leftData ? frontTrackPos + 150.0f : leftData.TrackPosition;
            DALTETEC.Racing.IVehiclePhysics frontPhysics = frontCar.GetComponent<VehiclePhysics>();
            if (frontPhysics == null)
                frontPhysics = frontCar.GetComponent<VehiclePhysicsSimple>();
            // The car evades only when the front car is slower or faces the opposite way. Right is
            // taken first if that neighbour is further ahead than the front car and at least as
            // far as the left one, the car is not in the rightmost lane and nothing blocks. Left
            // follows the mirror rules.
            if (frontPhysics != null && (frontPhysics.CurrentSpeed < this.vehiclePhysics.CurrentSpeed || UnityEngine.Vector3.Dot(this.transform.forward, frontCar.gameObject.transform.forward) < 0.0f)) {
                if (rightTrackPos > frontTrackPos && rightTrackPos >= leftTrackPos && nearestLine < 0.75f && !rightBehindBlocked)
                    evadeRight = true;
                else if (leftTrackPos > frontTrackPos && !leftBehindBlocked && nearestLine > -0.75f)
                    evadeLeft = true;
            }
            // BASE2 also sidesteps any front car not more than 15 behind it, moving toward the
            // centre; at a lateral position of exactly 0 neither flag is set.
            if (this.policeType == PoliceManager.PoliceType.BASE2 && !evadeRight && !evadeLeft && frontPhysics != null && frontData.TrackPosition - this.trackData.TrackPosition > -15.0f) {
                evadeLeft = this.trackData.Trasversal > 0.0f;
                evadeRight = this.trackData.Trasversal < 0.0f;
            }
        }
        else if (rightBehindBlocked && !leftBehindBlocked)
            evadeLeft = true;
        else if (leftBehindBlocked && !rightBehindBlocked)
            evadeRight = true;
        // The lateral attack runs only for the two base types and only when no evasion was chosen.
        if ((this.policeType == PoliceManager.PoliceType.BASE1 || this.policeType == PoliceManager.PoliceType.BASE2) && (!evadeLeft && !evadeRight)) {
            // The attack is cancelled within 2 s of player contact, or when the car leaves the
            // band strictly between 1 and 3 ahead of the player.
            if (this._lateralAttackTimer > 0.0f && totalTime - this.lastHitPlayerTimer < 2.0f)
                this._lateralAttackTimer = -1f;
            if (this._lateralAttackTimer > 0.0f && (this.distFromPlayer >= -1.0f || this.distFromPlayer <= -3.0f))
                this._lateralAttackTimer = -1f;
            // The step doubles to 0.44 toward the player's side, and a frontal attack takes
            // priority.
            if (this._lateralAttackTimer > 0.0f && this._frontalAttackTimer < 0.0f) {
                evadeLeft = this.playerTrackData.Trasversal - this.trackData.Trasversal < 0.0f;
                evadeRight = this.playerTrackData.Trasversal - this.trackData.Trasversal > 0.0f;
                evadeStepCoef = 2f;
                lateralAttack = true;
            }
            else if (this.distFromPlayer < -1.0f && this.distFromPlayer > -3.0f && this._inFrontOfPlayerTimer > 0.0f && totalTime - this._inFrontOfPlayerTimer > 0.75f && this.gameManager.GameState == OTR_GameManager.GameStates.Race)
                this._lateralAttackTimer = totalTime;
        }
        if (!evadeLeft && !evadeRight) {
            // On straights the car holds the nearest lane; on curves it holds 0.4, or -0.4 when
            // curveDir is anything but -1.
            trasv = this.trackData.Token.type != Token.TokenType.CURVE ? nearestLine : (this.trackData.Token.curveDir != -1.0f ? -0.4f : 0.4f);
            this.evadeDir = PoliceAI.EvadeDir.None;
            // A kamikaze more than 6 behind the player aims a quarter off the player's lateral
            // position: inward when the player is at 0.5 or beyond, outward otherwise. Player at
            // 0.75 gives 0.5, at 0.2 gives 0.45, and at 0 gives 0.25 because Mathf.Sign(0) is 1.
            if (this.policeType == PoliceManager.PoliceType.KAMIKAZE && this.distFromPlayer > 6.0f)
                trasv = UnityEngine.Mathf.Abs(this.playerTrackData.Trasversal) >= 0.5f ? this.playerTrackData.Trasversal - UnityEngine.Mathf.Sign(this.playerTrackData.Trasversal) * 0.25f : this.playerTrackData.Trasversal + UnityEngine.Mathf.Sign(this.playerTrackData.Trasversal) * 0.25f;
        }
        else if (evadeRight) {
            // An evade step is 0.22 × 1.25 = 0.275, or 0.44 in a lateral attack, clamped to -1..1.
            // The look-ahead drops to a third, so the target point is nearer and the turn sharper.
            trasv = this.trackData.Trasversal + 0.22f * evadeStepCoef;
            this.evadeDir = PoliceAI.EvadeDir.Right;
            lookAhead *= 0.33f;
            trasv = UnityEngine.Mathf.Clamp(trasv, -1f, 1f);
        }
        else if (evadeLeft) {
            trasv = this.trackData.Trasversal - 0.22f * evadeStepCoef;
            this.evadeDir = PoliceAI.EvadeDir.Left;
            lookAhead *= 0.33f;
            trasv = UnityEngine.Mathf.Clamp(trasv, -1f, 1f);
        }
        // Overrides every choice above; set through ChangeRoadLineEnabled.
        if (!this.changeRoadLineEnabled) {
            evadeLeft = false;
            evadeRight = false;
            lookAhead *= 0.7f;
            trasv = PoliceAI.nearestRoadLine(this.trackData.Trasversal);
            this.evadeDir = PoliceAI.EvadeDir.None;
        }
        DALTETEC.Math.DALTETECVector3 lookAheadPos = new DALTETEC.Math.DALTETECVector3();
        DALTETEC.Math.DALTETECVector3 lookAheadTangent = new DALTETEC.Math.DALTETECVector3();
        // Evaluates the track point lookAhead beyond the car's position at lateral position trasv
        // on the current branch.
        RacingManager.Instance.track.EvaluateAt(trackBranch, this.trackData.TrackPosition + lookAhead, trasv, this.trackData.branchesMask, ref lookAheadPos, ref lookAheadTangent);
        // Default speed target, kept whenever the gap logic below is skipped and no front car
        // forces a brake.
        this.aiBase.targetSpeed = 140f * VehicleUtils.ToMetersPerSecs;
        this.aiBase.targetPosition = lookAheadPos;
        this.aiBase.forceBrake = false;
        // If a front car is within 10 ahead and this car is less than 7 behind the player or ahead
        // of them, it aims 10 below the front car's speed and forces a brake.
        if (frontCar != null && frontData.TrackPosition - this.trackData.TrackPosition < 10.0f && this.distFromPlayer < 7.0f) {
            DALTETEC.Racing.IVehiclePhysics frontPhysics = frontCar.GetComponent<VehiclePhysics>();
            if (frontPhysics == null)
                frontPhysics = frontCar.GetComponent<VehiclePhysicsSimple>();
            if (frontPhysics != null) {
                this.aiBase.targetSpeed = frontPhysics.CurrentSpeed - 10f;
                this.aiBase.forceBrake = true;
            }
        }
        if (this.policeType == PoliceManager.PoliceType.BASE1 || this.policeType == PoliceManager.PoliceType.BASE2) {
            // The frontal attack is cancelled within 2 s of player contact. While it runs and the
            // car is not evading, the car aims at the player's position with target speed 300
            // scaled by ToMetersPerSecs.
            if (this._frontalAttackTimer > 0.0f && totalTime - this.lastHitPlayerTimer < 2.0f)
                this._frontalAttackTimer = -1f;
            if (this._frontalAttackTimer > 0.0f && !evadeLeft && !evadeRight) {
                this.aiBase.targetSpeed = 300f * VehicleUtils.ToMetersPerSecs;
                this.aiBase.targetPosition = this.playerRef.transform.position;
                frontalAttack = true;
            }
        }
        // Once the timer is set, shooters switch between their own mode and base behaviour every
        // 30 s.
        if (this.policeType == PoliceManager.PoliceType.SHOOTER && this.forcePoliceBaseBehaviourTimer != -1.0f && totalTime - this.forcePoliceBaseBehaviourTimer > 30.0f) {
            this.forcePoliceBaseBehaviourTimer = totalTime;
            this.forcePoliceBaseBehaviour = !this.forcePoliceBaseBehaviour;
        }
        // Gap keeping is skipped while braking for a front car or while the player's nitro is
        // active.
        if (!this.aiBase.forceBrake && this.playerRef.EngineNitroPower <= 0.0f) {
            float speedFactor = 0.0f;
            float desiredGap = -1f;
            if (this.policeType == PoliceManager.PoliceType.SHOOTER && !this.forcePoliceBaseBehaviour)
                desiredGap = -10f;
            if (this.policeType == PoliceManager.PoliceType.KAMIKAZE)
                desiredGap = -12f;
            // desiredGap is the gap ahead of the player that the car aims to hold: 1 by default, 10
            // for shooters in their own mode, 12 for KAMIKAZE.
            float gapBehind = this.distFromPlayer - desiredGap;
            // Behind the gap the factor rises from 1.15 to 3.65 as the gap goes from 0 to the 30
            // cap; a gap of 12 gives 1.15 + 1.0 = 2.15. Being behind clears all three in-front
            // timers.
            if (gapBehind > 0.0f) {
                if (gapBehind > 30.0f)
                    gapBehind = 30f;
                speedFactor = 1.15f + 2.5f * (gapBehind / 30.0f);
                this._inFrontOfPlayerTimer = -1f;
                this._tooMuchInFrontTimer = -1f;
                this._frontalAttackTimer = -1f;
            }
            else {
                if (this._inFrontOfPlayerTimer < 0.0f)
                    this._inFrontOfPlayerTimer = totalTime;
                // While the player is slow or the car is far ahead, the frontal attack timer is
                // stamped again every frame after the first second.
                if (gapBehind < -10.0f || this.playerRef.CurrentSpeed < 20.0f) {
                    if (this._tooMuchInFrontTimer < 0.0f)
                        this._tooMuchInFrontTimer = totalTime;
                    else if (totalTime - this._tooMuchInFrontTimer > 1.0f)
                        this._frontalAttackTimer = totalTime;
                }
                else
                    this._tooMuchInFrontTimer = -1f;
                if (gapBehind < -10.0f)
                    gapBehind = -10f;
                // At or past the gap the factor falls from 1.1 to 0.1 at 10 past; 5 past gives
                // 0.6.
                speedFactor = 1.1f + gapBehind / 10.0f;
            }
            // The result is capped at 400 scaled by ToMetersPerSecs; with a player at speed 20 and
            // factor 2.15 the target is 43.
            this.aiBase.targetSpeed = System.Math.Min(this.playerRef.CurrentSpeed * speedFactor, 400f * VehicleUtils.ToMetersPerSecs);
            // Attacking cars and kamikazes within 20 behind the player keep a floor speed, and
            // evading cars keep another.
            if (this.distFromPlayer < 20.0f && (frontalAttack || lateralAttack || this.policeType == PoliceManager.PoliceType.KAMIKAZE))
                this.aiBase.targetSpeed = System.Math.Max(this.aiBase.targetSpeed, 80f * VehicleUtils.ToMetersPerSecs);
            if (evadeLeft || evadeRight)
                this.aiBase.targetSpeed = System.Math.Max(this.aiBase.targetSpeed, 140f * VehicleUtils.ToMetersPerSecs);
            // A kamikaze attack starts with no evasion and none running, more than 5 s after the
            // last one, and 10 to 14 ahead of the player. Both cars must be faster than 10 and
            // less than 0.5 apart laterally. Switching the AI off lets the next frame's attack
            // branch drive the physics.
            if (this.policeType == PoliceManager.PoliceType.KAMIKAZE && !evadeLeft && !evadeRight && this.kamikazeTime < 0.0f && totalTime - this.lastKamikazeTime > 5.0f && this.distFromPlayer > -14.0f && this.distFromPlayer < -10.0f && this.playerRef.CurrentSpeed > 10.0f && this.vehiclePhysics.CurrentSpeed > 10.0f && UnityEngine.Mathf.Abs(this.playerTrackData.Trasversal - this.trackData.Trasversal) < 0.5f) {
                this.kamikazeTime = totalTime;
                this.kamikazeStartTrasv = this.trackData.Trasversal;
                this.kamikazeStartTrackPos = this.trackData.TrackPosition;
                this.kamikazeTrasv = this.playerTrackData.Trasversal;
                // At speed 20 this point lies 10 + 5 = 15 beyond the car.
                this.kamikazeTrackPos = this.trackData.TrackPosition + 10f + this.vehiclePhysics.CurrentSpeed * 0.25f;
                this.maxGripFrontBkp = this.vehPhysicsSimple.maxGripFront;
                this.maxGripRearBkp = this.vehPhysicsSimple.maxGripRear;
                this.tractionBkp = this.vehPhysicsSimple.traction;
                this.aiBase.enabled = false;
            }
            float lateralGap = this.playerTrackData.Trasversal - this.trackData.Trasversal;
            float absLateralGap = System.Math.Abs(lateralGap);
            if (this.policeType == PoliceManager.PoliceType.SHOOTER) {
                bool enabled = false;
                // Shooters fire only while 0 to 30 ahead of the player during the race and less
                // than 0.5 apart laterally; shootMissile picks the weapon.
                if (this.distFromPlayer < 0.0f && this.distFromPlayer > -30.0f && this.gameManager.GameState == OTR_GameManager.GameStates.Race && absLateralGap < 0.5f)
                    enabled = true;
                this.shooterFake.ShootEnabled = enabled && !this.shootMissile;
                this.missileShooter.ShootEnabled = enabled && this.shootMissile;
                // The gun angle is the signed angle between the direction to the player and the
                // car's rear, clamped to ±45 degrees. The gun turns at most 50 degrees per frame
                // toward it.
                UnityEngine.Vector3 to = this.playerRef.transform.position - this.guyGunRef.position;
                to.y = 0.0f;
                float gunAngle = UnityEngine.Vector3.Angle(to, -this.transform.forward);
                if (UnityEngine.Vector3.Cross(to, -this.transform.forward).y > 0.0f)
                    gunAngle = -gunAngle;
                float angle = UnityEngine.Mathf.Clamp(gunAngle, -45f, 45f);
                this.guyAngle = UnityEngine.Mathf.MoveTowards(this.guyAngle, angle, 50f);
                // Each frame the rotation is reset and the absolute angle reapplied, so turns
                // never build up. The legs turn half as far: aiming 30 sets the gun to 30 and the
                // legs to 15.
                this.guyGunRef.transform.localRotation = UnityEngine.Quaternion.identity;
                this.guyGunRef.transform.Rotate(UnityEngine.Vector3.up * this.guyAngle, UnityEngine.Space.Self);
                this.guyLegsRef.transform.localRotation = UnityEngine.Quaternion.identity;
                this.guyLegsRef.transform.Rotate(UnityEngine.Vector3.up * this.guyAngle * 0.5f, UnityEngine.Space.Self);
            }
        }
        // A car that touched a wall within the last second while ahead of the player stops,
        // whatever was decided above.
        if (totalTime - this.lastGenericWallTime < 1.0f && this.distFromPlayer < 0.0f) {
            this.aiBase.targetSpeed = 0.0f;
            this.aiBase.forceBrake = true;
        }
    }
    /// <summary>
    /// Repeats Start's center-of-mass and inertia correction; Unity calls OnEnable before Start, so
    /// on first activation the shift is measured here.
    /// </summary>
    private void OnEnable() {
        UnityEngine.Vector3 oldCenterOfMass = this.rigidbody.centerOfMass;
        this.rigidbody.centerOfMass = this.centerOfMass;
        UnityEngine.Vector3 shift = this.rigidbody.centerOfMass - oldCenterOfMass;
        UnityEngine.Vector3 inertiaTensor = this.rigidbody.inertiaTensor;
        UnityEngine.Vector3 parallelAxis = new UnityEngine.Vector3(UnityEngine.Vector3.Dot(shift, shift) - shift.x * shift.x, UnityEngine.Vector3.Dot(shift, shift) - shift.y * shift.y, UnityEngine.Vector3.Dot(shift, shift) - shift.z * shift.z);
        UnityEngine.Vector3 inertiaShift = parallelAxis * this.rigidbody.mass;
        this.rigidbody.inertiaTensor = inertiaTensor + inertiaShift;
    }
    /// <summary>
    /// Needs Initialize to have run. Places the car at data.trackPos on the player's branch, or the
    /// root branch if there is none, in data.roadLane, then checks the spot. After each rejected
    /// spot it moves to the next lane, wrapping 3 to 0, and from the fourth rejection on it also
    /// moves 2 further along the track. After six rejections it keeps the last spot; data is
    /// changed in place.
    /// </summary>
    public void Spawn(PoliceAI.SpawnData data) {
        this.rigidbody.centerOfMass = this.centerOfMass;
        this.gameObject.SendMessage("ResetPhysics");
        this.gameObject.SendMessage("ResetWheels");
        this.aiBase.Reset();
        this.gameManager = UnityEngine.GameObject.FindGameObjectWithTag("GameManagers").GetComponent<OTR_GameManager>();
        this.soundsManager = UnityEngine.GameObject.Find("OTR_SoundsManager").GetComponent<OTR_SoundsManager>();
        float trasversalFromLane = PoliceAI.GetTrasversalFromLane(data.roadLane);
        DALTETEC.Math.DALTETECVector3 position = new DALTETEC.Math.DALTETECVector3();
        DALTETEC.Math.DALTETECVector3 tangent = new DALTETEC.Math.DALTETECVector3();
        DALTETEC.Racing.TrackBranch branch = this.playerTrackData.TrackBranch;
        if (branch == null)
            branch = RacingManager.Instance.track.GetRootBranch();
        RacingManager.Instance.track.EvaluateAt(branch, data.trackPos, trasversalFromLane, this.trackData.branchesMask, ref position, ref tangent);
        UnityEngine.RaycastHit hitInfo;
        bool spotFound = false;
        int tries = 0;
        while (!spotFound) {
            // Casts down from 1000 above the spot, skipping the "Ignore Raycast" and "BranchWalls"
            // layers.
            if (UnityEngine.Physics.Raycast(position + DALTETEC.Math.DALTETECVector3.up * 1000f, DALTETEC.Math.DALTETECVector3.down, out hitInfo, 1500f, ~(1 << UnityEngine.LayerMask.NameToLayer("Ignore Raycast") | 1 << UnityEngine.LayerMask.NameToLayer("BranchWalls")))) {
                // The car is set 0.15 above the hit, and 0.85 more is added later, for 1.0 above
                // the ground.
                position.y = hitInfo.point.y + 0.15f;
                // Tilts the tangent onto the slope by the angle between up and the ground normal;
                // a nearly vertical normal gives an almost zero axis and is skipped.
                DALTETEC.Math.DALTETECVector3 axis = DALTETEC.Math.DALTETECVector3.Cross(DALTETEC.Math.DALTETECVector3.up, hitInfo.normal);
                if (DALTETEC.Math.DALTETECVector3.Dot(axis, axis) > DALTETEC.Math.DALTETECMath.SqrEpsilon)
                    tangent = DALTETEC.Math.DALTETECQuaternion.AngleAxis(DALTETEC.Math.DALTETECVector3.Angle(DALTETEC.Math.DALTETECVector3.up, hitInfo.normal), axis) * tangent;
                int checkedColliders = 0;
                spotFound = true;
                // The search radius is twice the box collider's size diagonal; a size of (2, 1.5,
                // 4.5) gives about 10.3.
                UnityEngine.Collider[] colliders = UnityEngine.Physics.OverlapSphere(position, this.gameObject.GetComponent<UnityEngine.BoxCollider>().size.magnitude * 2f);
                foreach (UnityEngine.Collider collider in colliders) {
                    ++checkedColliders;
                    if (collider.isTrigger)
                        continue;
                    if (collider.gameObject == this.gameObject)
                        continue;
                    TrafficCar trafficCar = collider.gameObject.GetComponent<TrafficCar>();
                    // Any other vehicle with simple physics rejects the spot outright, before the
                    // traffic test.
                    if (collider.gameObject.GetComponent<VehiclePhysicsSimple>() != null) {
                        spotFound = false;
                        break;
                    }
                    // Colliders that are not traffic reject the spot unless their parent's name
                    // starts with "Token" or their own name contains one of the road-piece words.
                    if (null == trafficCar) {
                        bool isTrackPiece = false;
                        if (collider.transform.parent != null && collider.transform.parent.name.StartsWith("Token"))
                            isTrackPiece = true;
                        if (!isTrackPiece && !collider.gameObject.name.Contains("Road") && !collider.gameObject.name.Contains("Stright") && !collider.gameObject.name.Contains("Straight") && !collider.gameObject.name.Contains("Rise")) {
                            UnityEngine.Debug.Log("SPACE_check coll.gameObject " + collider.gameObject.name + " colliders " + colliders.Length + " this=" + this.gameObject.name + " cips " + checkedColliders);
                            spotFound = false;
                            break;
                        }
                    }
                    else if (UnityEngine.Mathf.Abs(trafficCar.trackData.Trasversal - trasversalFromLane) < 0.25f) {
                        // Traffic rejects the spot only within 0.25 of the target lane laterally;
                        // traffic in other lanes is allowed.
                        spotFound = false;
                        break;
                    }
                }
            }
            if (!spotFound) {
                if (++tries == 6) {
                    UnityEngine.Debug.Log("Guarda che ...");
                    break;
                }
                if (tries > 3)
                    data.trackPos += 2f;
                ++data.roadLane;
                if (data.roadLane > 3)
                    data.roadLane = 0;
                trasversalFromLane = PoliceAI.GetTrasversalFromLane(data.roadLane);
                RacingManager.Instance.track.EvaluateAt(branch, data.trackPos, trasversalFromLane, this.trackData.branchesMask, ref position, ref tangent);
            }
        }
        position += new DALTETEC.Math.DALTETECVector3(0.0f, 0.85f, 0.0f);
        this.rigidbody.position = position;
        this.rigidbody.rotation = UnityEngine.Quaternion.LookRotation(tangent);
        this.gameObject.GetComponent<VehicleRestore>().enabled = true;
        // The car starts moving along the track at 50 times the tangent.
        this.gameObject.GetComponent<UnityEngine.Rigidbody>().velocity = tangent * 50f;
        this.healthRef.SendMessage("Resurrect");
        if (this.policeType == PoliceManager.PoliceType.SHOOTER) {
            this.shooterFake.ShootEnabled = false;
            this.guyAngle = 0.0f;
            this.forcePoliceBaseBehaviourTimer = -1f;
            this.forcePoliceBaseBehaviour = false;
        }
        UnityEngine.Debug.Log("POLICE ACTIVATED");
        // Clears the death flag, enables lane changes and clears every timer, so a reused car
        // starts fresh.
        this.died = false;
        this.diedTimer = -1f;
        this.changeRoadLineEnabled = true;
        this._inFrontOfPlayerTimer = -1f;
        this._tooMuchInFrontTimer = -1f;
        this._frontalAttackTimer = -1f;
        this._lateralAttackTimer = -1f;
        this.hitPlayerTimer = -1f;
        this.lastHitPlayerTimer = -1f;
        this.lastGenericHitTime = -1f;
        // A running kamikaze attack is aborted and its grip restored. Clearing lastKamikazeTime
        // lets a new attack start once game time passes 4.
        if (this.kamikazeTime > 0.0f) {
            this.ResetKamikazeAttack();
            this.kamikazeTime = -1f;
            this.lastKamikazeTime = -1f;
        }
        // Turns the AI back on, since an attack can leave it off.
        this.aiBase.enabled = true;
    }
    /// <summary>
    /// Scores 300 for a shooter and 200 otherwise, only during the race. It marks the car dead for
    /// Update and spawns an explosion parented to the car, with a random sound at linear rolloff
    /// out to 200, destroyed after 4 s. It also turns off vehicle restore and tells the camera
    /// follower about the crash.
    /// </summary>
    private void Die() {
        float totalTime = TimeManager.Instance.MasterSource.TotalTime;
        UnityEngine.Debug.Log("Die");
        if (this.gameManager.GameState == OTR_GameManager.GameStates.Race) {
            int score = this.policeType != PoliceManager.PoliceType.SHOOTER ? 200 : 300;
            this.gameManager.AddScore(score);
        }
        this.died = true;
        this.diedTimer = totalTime;
        UnityEngine.GameObject explosion = UnityEngine.Object.Instantiate(this.explSource, this.transform.position, UnityEngine.Quaternion.identity) as UnityEngine.GameObject;
        explosion.transform.parent = this.transform;
        UnityEngine.AudioSource audioSource = explosion.AddComponent<UnityEngine.AudioSource>();
        audioSource.clip = this.soundsManager.GetRandomExplosion();
        audioSource.minDistance = 0.0f;
        audioSource.maxDistance = 200f;
        audioSource.rolloffMode = UnityEngine.AudioRolloffMode.Linear;
        SoundsManager.Instance.PlaySource(audioSource);
        UnityEngine.Object.Destroy(explosion, 4f);
        this.gameObject.GetComponent<VehicleRestore>().enabled = false;
        FollowVehicle followVehicle = UnityEngine.Camera.mainCamera.GetComponent<FollowVehicle>();
        if (followVehicle != null)
            followVehicle.OnCrash(this.gameObject, totalTime);
        if (this.policeType == PoliceManager.PoliceType.SHOOTER)
            this.shooterFake.ShootEnabled = false;
    }
    /// <summary>
    /// Passing false makes Update hold the nearest lane with a shorter look-ahead; Spawn sets it
    /// back to true.
    /// </summary>
    public void ChangeRoadLineEnabled(bool value) {
        this.changeRoadLineEnabled = value;
    }
    /// <summary>
    /// Only records and logs the flag.
    /// </summary>
    public void IsPlayerAiEnabled(bool flag) {
        this._aiEnabled = flag;
        UnityEngine.Debug.Log("********* IsPlayerAiEnabled " + this._aiEnabled);
    }
    /// <summary>
    /// Direction of the evade step Update chose this frame; None while holding a lane or curve
    /// line.
    /// </summary>
    public enum EvadeDir {
        None,
        Right,
        Left,
    }
    /// <summary>
    /// Spawn request; Spawn rewrites both fields while searching for a free spot.
    /// </summary>
    public class SpawnData {
        public float trackPos;
        public int roadLane;
        public SpawnData() {
        }
    }
}
