public class PoliceAI : UnityEngine.MonoBehaviour {
    public float lookAheadCoeff = 0.35f;
    public float lookAheddCoeffSpeed = 0.9f;
    public float spawnTime;
    public float distFromPlayer;
    public PoliceManager.PoliceType policeType;
    public VehiclePhysics playerRef;
    public UnityEngine.GameObject explSource;
    public UnityEngine.Vector3 centerOfMass;
    public bool testing;
    protected OTR_GameManager gameManager;
    protected OTR_SoundsManager soundsManager;
    protected DALTETEC.Racing.IVehiclePhysics vehiclePhysics;
    protected VehiclePhysicsSimple vehPhysicsSimple;
    protected VehicleAIBase aiBase;
    protected VehicleTrackData trackData;
    protected Health healthRef;
    protected ShooterFake shooterFake;
    protected PoliceMissileLauncher missileShooter;
    protected bool shootMissile;
    protected PoliceAI.EvadeDir evadeDir;
    protected float hitPlayerTimer;
    protected float lastHitPlayerTimer;
    protected float lastGenericHitTime;
    protected float lastGenericWallTime;
    protected float speronateTimer;
    protected float forcePoliceBaseBehaviourTimer;
    protected float _inFrontOfPlayerTimer;
    protected float _tooMuchInFrontTimer;
    protected float _frontalAttackTimer;
    protected float _lateralAttackTimer;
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
    protected float kamikazeTime;
    protected float lastKamikazeTime;
    protected float kamikazeTrasv;
    protected float kamikazeTrackPos;
    protected float kamikazeStartTrasv;
    protected float kamikazeStartTrackPos;
    protected bool kamikazeHandbrakeDone;
    protected float maxGripFrontBkp;
    protected float maxGripRearBkp;
    protected float tractionBkp;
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
    /// Lane indices outside 0 to 3 map to the road centre.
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
    /// Returns the closest of the four lane centres. A tie, such as at 0, resolves to the lower
    /// lane, because only a strictly smaller distance replaces the current best.
    /// </summary>
    public static float nearestRoadLine(float trasv) {
        float[] numArray = new float[] {
            -0.75f,
            -0.25f,
            0.25f,
            0.75f
        };
        int index = 0;
        float num1 = 10f;
        for (int index1 = 0; index1 < 4; ++index1) {
            float f = System.Math.Abs(numArray[index1] - trasv);
            if (f < num1) {
                num1 = f;
                index = index1;
            }
        }
        return numArray[index];
    }
    private void Awake() {
        UnityEngine.Transform tr1 = (UnityEngine.Transform) null;
        // The last child whose name starts with "enemy" is used. If there is none, the loop below
        // fails on null.
        foreach (UnityEngine.Transform transform in this.transform) {
            if (transform.name.StartsWith("enemy"))
                tr1 = transform;
        }
        foreach (UnityEngine.Transform tr2 in tr1) {
            if (tr2.name.StartsWith("f_wheels")) {
                this.wheelsFront = tr2;
                PoliceAI policeAi1 = this;
                UnityEngine.Bounds bounds1 = this.wheelsFront.renderer.bounds;
                UnityEngine.Vector3 vector3_1 = bounds1.size;
                // The wheel radius is half the world-space bounds height.
                policeAi1.wheelsFrontRadius = vector3_1.y * 0.5f;
            }
            else if (tr2.name.StartsWith("r_wheels")) {
                this.wheelsBack = tr2;
                PoliceAI policeAi2 = this;
                UnityEngine.Bounds bounds1 = this.wheelsBack.renderer.bounds;
                UnityEngine.Vector3 vector3_1 = bounds1.size;
                policeAi2.wheelsBackRadius = vector3_1.y * 0.5f;
            }
            else if (tr2.name.Contains("chassis"))
                this.chassis = tr2;
        }
    }
    private void Start() {
        // The old centre must be read before the new one is assigned, because the inertia
        // correction below is built from the difference between the two.
        UnityEngine.Vector3 centerOfMass = this.rigidbody.centerOfMass;
        this.rigidbody.centerOfMass = this.centerOfMass;
        UnityEngine.Vector3 vector3_1 = this.rigidbody.centerOfMass - centerOfMass;
        UnityEngine.Vector3 inertiaTensor = this.rigidbody.inertiaTensor;
        // Parallel-axis shift: for an offset d between the old and new centre of mass, each
        // diagonal inertia term gains mass times (|d|² minus d on that axis squared). Example: d =
        // (0, -0.5, 0) and mass 1000 gives +250 on x and z and nothing on y. Only the diagonal is
        // corrected, and the sum is added to the existing tensor.
        UnityEngine.Vector3 vector3_2 = new UnityEngine.Vector3(UnityEngine.Vector3.Dot(vector3_1, vector3_1) - vector3_1.x * vector3_1.x, UnityEngine.Vector3.Dot(vector3_1, vector3_1) - vector3_1.y * vector3_1.y, UnityEngine.Vector3.Dot(vector3_1, vector3_1) - vector3_1.z * vector3_1.z);
        UnityEngine.Vector3 vector3_3 = vector3_2 * this.rigidbody.mass;
        this.rigidbody.inertiaTensor = inertiaTensor + vector3_3;
        VehiclesManager.Instance.AddVehicle(this.gameObject);
        VehiclesManager.Instance.SetWheels(this.gameObject, VehiclesManager.WheelsPosition.FRONT, new VehiclesManager.WheelsDesc(0, 0, 2));
        VehiclesManager.Instance.SetWheels(this.gameObject, VehiclesManager.WheelsPosition.BACK, new VehiclesManager.WheelsDesc(0, 2, 2));
        this.gameObject.SendMessage("ResetPhysics");
        this.gameObject.SendMessage("ResetWheels");
        if (!this.testing)
            return;
        this.Initialize();
        // In testing mode the car is initialized and then frozen with its AI switched off.
        this.enabled = false;
        this.gameObject.SendMessage("SetAIEnabled", (object) false);
    }
    public void Initialize() {
        this.vehiclePhysics = this.gameObject.GetComponent<VehiclePhysics>() as DALTETEC.Racing.IVehiclePhysics;
        if (this.vehiclePhysics == null)
            this.vehiclePhysics = this.gameObject.GetComponent<VehiclePhysicsSimple>() as DALTETEC.Racing.IVehiclePhysics;
        this.vehPhysicsSimple = this.GetComponent<VehiclePhysicsSimple>();
        this.aiBase = this.gameObject.GetComponent<VehicleAIBase>();
        this.trackData = this.gameObject.GetComponent<VehicleTrackData>();
        this.playerTrackData = this.playerRef.GetComponent<VehicleTrackData>();
        if (this.policeType == PoliceManager.PoliceType.SHOOTER) {
            this.shooterFake = this.gameObject.GetComponent<ShooterFake>();
            this.shooterFake.TargetRef = this.playerRef.gameObject;
            this.missileShooter = this.gameObject.GetComponentInChildren<PoliceMissileLauncher>();
            this.missileShooter.TargetRef = this.playerRef.gameObject;
            // The shooter always starts with the fake gun enabled and the missile launcher
            // disabled.
            this.shootMissile = false;
            ((UnityEngine.Behaviour) this.missileShooter).enabled = this.shootMissile;
            ((UnityEngine.Behaviour) this.shooterFake).enabled = !this.shootMissile;
            this.guyAngle = 0.0f;
            for (int index = 0; index < this.transform.childCount; ++index) {
                UnityEngine.Transform child = this.transform.GetChild(index);
                if (child.gameObject.name.StartsWith("enemy") && child.gameObject.name.EndsWith("_gfx")) {
                    for (int n = 0; n < child.childCount; ++n) {
                        UnityEngine.Transform transform = child.GetChild(n);
                        if (transform.gameObject.name.StartsWith("guy_gun")) {
                            this.guyGunRef = transform;
                            this.muzzleRef = this.guyGunRef.GetChild(0).GetComponent<Muzzle>();
                        }
                        else if (transform.gameObject.name.StartsWith("guy_legs"))
                            this.guyLegsRef = transform;
                    }
                }
            }
        }
        this.healthRef = this.gameObject.GetComponent<Health>();
    }
    private void OnCollisionEnter(UnityEngine.Collision collision) {
        if (!collision.collider.name.StartsWith("Wall"))
            return;
        this.lastGenericWallTime = TimeManager.Instance.MasterSource.TotalTime;
    }
    private void OnHitWithDamage(VehicleCollisionsManager.VehicleCollisionHit vehicleCollisionHit) {
        // While the player is ahead of or less than 8 units behind this car, the collision's
        // effect is undone by restoring the velocities from before the hit, and no damage is
        // applied.
        if (this.playerTrackData.TrackPosition > this.trackData.TrackPosition - 8.0f) {
            this.rigidbody.velocity = this.GetComponent<VehicleCollisionHandler>().PrevVel;
            this.rigidbody.angularVelocity = this.GetComponent<VehicleCollisionHandler>().PrevAngVel;
        } else {
            PlayerCollisionHandler component = vehicleCollisionHit.go.GetComponent<PlayerCollisionHandler>();
            bool flag = (UnityEngine.Object) component != (UnityEngine.Object) null;
            float totalTime = TimeManager.Instance.MasterSource.TotalTime;
            if (vehicleCollisionHit.go.collider.name.StartsWith("Wall")) {
                // Wall damage is 5% of the impact force. If the player hit this car within the
                // last 2 s, it is scaled by 100 × clamp(player speed × 0.01, 0, 1). Example:
                // impact 400 gives 20, and at player speed 50 it becomes 20 × 100 × 0.5 = 1000.
                float num = vehicleCollisionHit.collision.impactForceSum.magnitude * 0.05f;
                if (totalTime - this.hitPlayerTimer < 2.0f) {
                    float num1 = System.Math.Max(0.0f, System.Math.Min(1.0f, this.playerRef.CurrentSpeed * 0.01f));
                    num = num * 100.0f * num1;
                }
                this.healthRef.ApplyDamage(num, vehicleCollisionHit.collision.impactForceSum);
            }
            if (flag) {
                if (vehicleCollisionHit.intensity > 0.0f) {
                    this.healthRef.ApplyDamage(vehicleCollisionHit.intensity, new UnityEngine.Vector3());
                    this.rigidbody.AddForce(vehicleCollisionHit.collision.impactForceSum * 0.8f, UnityEngine.ForceMode.VelocityChange);
                    // hitPlayerTimer starts a new hit window only if the previous player contact
                    // was at least 0.5 s ago, so continuous scraping does not keep extending the
                    // window.
                    if (totalTime - this.lastHitPlayerTimer >= 0.5f)
                        this.hitPlayerTimer = totalTime;
                }
                // lastHitPlayerTimer is refreshed on every player contact, even when the intensity
                // is zero.
                this.lastHitPlayerTimer = totalTime;
            }
            this.lastGenericHitTime = totalTime;
        }
    }
    private void ResetKamikazeAttack() {
        this.vehPhysicsSimple.maxGripFront = this.maxGripFrontBkp;
        this.vehPhysicsSimple.maxGripRear = this.maxGripRearBkp;
        this.vehPhysicsSimple.traction = this.tractionBkp;
        this.kamikazeTime = -1f;
        this.kamikazeHandbrakeDone = false;
        UnityEngine.Debug.Log((object)"**ResetKamikazeAttack**");
        UnityEngine.Debug.Log((object)("maxGripFrontBkp " + (object) this.maxGripFrontBkp));
        UnityEngine.Debug.Log((object)("maxGripRearBkp " + (object) this.maxGripRearBkp));
        UnityEngine.Debug.Log((object)("tractionBkp " + (object) this.tractionBkp));
    }
    private void Update() {
        if (this.testing) {
            this.gameObject.SendMessage("SetAIEnabled", (object) false);
            this.enabled = false;
        }
        float totalTime1 = TimeManager.Instance.MasterSource.TotalTime;
        if ((UnityEngine.Object) null == (UnityEngine.Object) this.playerTrackData)
            return;
        this.distFromPlayer = this.playerTrackData.TrackPosition - this.trackData.TrackPosition;
        // A dead car coasts out, losing 20% of its horizontal velocity each frame while keeping
        // its vertical velocity, and any sideways attack is undone so the grip is restored.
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
        float num1 = 1.25f;
        float deltaTime = UnityEngine.Time.deltaTime;
        bool flag1 = false;
        bool flag2 = false;
        UnityEngine.Vector3 forward1 = this.transform.forward;
        forward1.y = 0.0f;
        forward1.Normalize();
        float num3 = UnityEngine.Vector3.Angle(forward1, (UnityEngine.Vector3) this.trackData.TokenTangent);
        if (this.policeType == PoliceManager.PoliceType.KAMIKAZE && this.kamikazeTime > 0.0f) {
            // The attack stops after any damaging hit within the last second, after passing the
            // player (distFromPlayer > 0), or after 5 seconds.
            if (totalTime1 - this.lastGenericHitTime < 1.0f) {
                UnityEngine.Debug.Log((object)"STOP KAMIKAZE ATTACK for generic hit");
                this.kamikazeTime = -1f;
            }
            if (this.kamikazeTime > 0.0f && this.distFromPlayer > 0.0f) {
                this.kamikazeTime = -1f;
                UnityEngine.Debug.Log((object)"STOP KAMIKAZE ATTACK for surpass");
            }
            if (this.kamikazeTime > 0.0f) {
                float num4 = totalTime1 - this.kamikazeTime;
                if (num4 > 5.0f) {
                    UnityEngine.Debug.Log((object)"STOP KAMIKAZE ATTACK for time elapsed");
                    this.kamikazeTime = -1f;
                }
                else {
                    UnityEngine.Vector3 forward2 = this.transform.forward;
                    forward2.y = 0.0f;
                    forward2.Normalize();
                    UnityEngine.Vector3 position = this.transform.position;
                    UnityEngine.Vector3 vector3_1 = (UnityEngine.Vector3) new DALTETEC.Math.DALTETECVector3();
                    UnityEngine.RaycastHit hitInfo;
                    if (UnityEngine.Physics.Raycast(position + UnityEngine.Vector3.up * 1000f, (UnityEngine.Vector3) DALTETEC.Math.DALTETECVector3.down, out hitInfo, 1500f, ~(1 << UnityEngine.LayerMask.NameToLayer("Ignore Raycast"))))
                        vector3_1 = hitInfo.normal;
                    this.vehPhysicsSimple.traction = 100f;
                    if (!this.kamikazeHandbrakeDone) {
                        // First phase of the sideways attack: front grip with zero rear grip and
                        // steering away from the target column swing the tail out until the car
                        // faces at least 90 degrees off the track tangent. After that the
                        // handbrake phase is marked done and does not run again for this attack.
                        if (UnityEngine.Vector3.Angle(forward2, (UnityEngine.Vector3) this.trackData.TokenTangent) >= 90.0f) {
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
                        // Removes 20% per frame of the spin around the ground normal, so the slide
                        // straightens out once the car has turned sideways.
                        this.rigidbody.angularVelocity -= vector3_1 * UnityEngine.Vector3.Dot(this.rigidbody.angularVelocity, vector3_1) * 0.2f;
                        this.kamikazeTrasv = UnityEngine.Mathf.MoveTowards(this.kamikazeTrasv, this.playerTrackData.Trasversal, deltaTime * 8f);
                        // The sign of the cross product's y tells which way the body faces across
                        // the road. The throttle sign is chosen so that driving forward or
                        // backward moves the car toward kamikazeTrasv.
                        if (UnityEngine.Vector3.Cross(forward2, (UnityEngine.Vector3) this.trackData.TokenTangent).y > 0.0f)
                            this.vehPhysicsSimple.Throttle = this.trackData.Trasversal - this.kamikazeTrasv < 0.0f ? -1f : 1f;
                        else
                            this.vehPhysicsSimple.Throttle = this.trackData.Trasversal - this.kamikazeTrasv > 0.0f ? -1f : 1f;
                        this.vehPhysicsSimple.Steering = UnityEngine.Vector3.Dot(forward2, (UnityEngine.Vector3) this.trackData.TokenTangent) > 0.0f ? UnityEngine.Mathf.Sign(this.vehPhysicsSimple.Throttle) : -UnityEngine.Mathf.Sign(this.vehPhysicsSimple.Throttle);
                        // Extra traction grows with the lateral gap on either side and saturates
                        // at a gap of 0.25, since 0.25 × 4 = 1.
                        float num6 = UnityEngine.Mathf.Clamp(UnityEngine.Mathf.Abs(this.kamikazeTrasv - this.trackData.Trasversal) * 4.0f, 0.0f, 1f);
                        float num7 = UnityEngine.Vector3.Dot(this.rigidbody.velocity, forward2);
                        // If the car is already moving in the direction the throttle pushes, the
                        // traction boost drops to 1%. Example: at num6 = 1 the traction is 250
                        // instead of 15100.
                        if (num7 > 0.0f && this.vehPhysicsSimple.Throttle > 0.0f || num7 < 0.0f && this.vehPhysicsSimple.Throttle < 0.0f)
                            num6 *= 0.01f;
                        // The base value of 100 matches the traction set at the top of the attack,
                        // so with no gap the traction is unchanged.
                        this.vehPhysicsSimple.traction = 100.0f + 15000.0f * num6;
                        this.vehPhysicsSimple.maxGripFront = 0.5f;
                        this.vehPhysicsSimple.maxGripRear = 0.5f;
                    }
                    // While an attack is active, all of the lane-keeping and speed logic below is
                    // skipped and aiBase stays disabled.
                    return;
                }
            }
            // Reached on the same frame any stop condition clears kamikazeTime. Grip and traction
            // are restored from the backups and the 5 s cooldown starts from this moment.
            if (this.kamikazeTime < 0.0f) {
                this.ResetKamikazeAttack();
                this.lastKamikazeTime = totalTime1;
                ((UnityEngine.Behaviour) this.aiBase).enabled = true;
            }
        }
        DALTETEC.Racing.TrackBranch trackBranch = this.trackData.TrackBranch;
        Token token = this.trackData.Token;
        if (trackBranch == null || (UnityEngine.Object) null == (UnityEngine.Object) token)
            return;
        float width = this.trackData.Token.width;
        // Look-ahead distance grows with token width and speed. Example: width 12 at speed 30
        // gives 12 × 0.35 + 30 × 0.9 = 31.2.
        float s = width * this.lookAheadCoeff + this.vehiclePhysics.CurrentSpeed * this.lookAheddCoeffSpeed;
        float trasv = 0.0f;
        UnityEngine.GameObject gameObject1 = this.aiBase.sensor.GetNearestNeighbour(VehicleAISensor.Region.FRONT);
        UnityEngine.GameObject gameObject2 = this.aiBase.sensor.GetNearestNeighbour(VehicleAISensor.Region.RIGHT);
        UnityEngine.GameObject gameObject3 = this.aiBase.sensor.GetNearestNeighbour(VehicleAISensor.Region.LEFT);
        // When the car is turned more than 80 degrees from the track direction, front and side
        // neighbours are ignored. At exactly 135 neither branch runs and the sensors are kept.
        if (num3 > 80.0f && num3 < 135.0f) {
            gameObject3 = (UnityEngine.GameObject) null;
            gameObject2 = (UnityEngine.GameObject) null;
            gameObject1 = (UnityEngine.GameObject) null;
        }
        else if (num3 > 135.0f) {
            gameObject3 = (UnityEngine.GameObject) null;
            gameObject2 = (UnityEngine.GameObject) null;
            gameObject1 = (UnityEngine.GameObject) null;
        }
        VehicleTrackData vehicleTrackData1 = (UnityEngine.Object) null == (UnityEngine.Object) gameObject1 ? (VehicleTrackData) null : gameObject1.GetComponent<VehicleTrackData>();
        VehicleTrackData vehicleTrackData2 = (UnityEngine.Object) null == (UnityEngine.Object) gameObject2 ? (VehicleTrackData) null : gameObject2.GetComponent<VehicleTrackData>();
        VehicleTrackData vehicleTrackData3 = (UnityEngine.Object) null == (UnityEngine.Object) gameObject3 ? (VehicleTrackData) null : gameObject3.GetComponent<VehicleTrackData>();
        UnityEngine.GameObject gameObject6 = this.aiBase.sensor.GetNearestNeighbour(VehicleAISensor.Region.RIGHT_BEHIND);
        UnityEngine.GameObject gameObject7 = this.aiBase.sensor.GetNearestNeighbour(VehicleAISensor.Region.LEFT_BEHIND);
        // Past 135 degrees the car faces backward, so the behind-left and behind-right regions are
        // swapped to match the track's sides.
        if (num3 > 135.0f) {
            gameObject6 = this.aiBase.sensor.GetNearestNeighbour(VehicleAISensor.Region.LEFT_BEHIND);
            gameObject7 = this.aiBase.sensor.GetNearestNeighbour(VehicleAISensor.Region.RIGHT_BEHIND);
        }
        VehicleTrackData vehicleTrackData4 = (UnityEngine.Object) null == (UnityEngine.Object) gameObject6 ? (VehicleTrackData) null : gameObject6.GetComponent<VehicleTrackData>();
        VehicleTrackData vehicleTrackData5 = (UnityEngine.Object) null == (UnityEngine.Object) gameObject7 ? (VehicleTrackData) null : gameObject7.GetComponent<VehicleTrackData>();
        bool flag3 = false;
        // A neighbour behind counts as blocking only if it is not the player and the lateral gap
        // is under 0.35 on that side.
        if ((UnityEngine.Object) gameObject6 != (UnityEngine.Object) null && (UnityEngine.Object) gameObject6 != (UnityEngine.Object) this.playerRef.gameObject && vehicleTrackData4.Trasversal - this.trackData.Trasversal < 0.35f)
            flag3 = true;
        bool flag4 = false;
        if ((UnityEngine.Object) gameObject7 != (UnityEngine.Object) null && (UnityEngine.Object) gameObject7 != (UnityEngine.Object) this.playerRef.gameObject && vehicleTrackData5.Trasversal - this.trackData.Trasversal > -0.35f)
            flag4 = true;
        bool flag5 = false;
        bool flag6 = false;
        float f1 = PoliceAI.nearestRoadLine(this.trackData.Trasversal);
        if ((UnityEngine.Object) null != (UnityEngine.Object) gameObject1) {
            float trackPosition1 = vehicleTrackData1.TrackPosition;
            // A missing side neighbour is treated as 150 units ahead of the front car, which makes
            // that side look clear.
            float num5 = (UnityEngine.Object) null == (UnityEngine.Object) vehicleTrackData2 ? trackPosition1 + 150.0f : vehicleTrackData2.TrackPosition;
            float num6 = (UnityEngine.Object) null == (UnityEngine.Object) vehicleTrackData3 ? trackPosition1 + 150.0f : vehicleTrackData3.TrackPosition;
            DALTETEC.Racing.IVehiclePhysics vehPhysics = gameObject1.GetComponent<VehiclePhysics>() as DALTETEC.Racing.IVehiclePhysics;
            if (vehPhysics == null)
                vehPhysics = gameObject1.GetComponent<VehiclePhysicsSimple>() as DALTETEC.Racing.IVehiclePhysics;
            // An overtake is considered only when the car ahead is slower than this car or is
            // facing the opposite way. The right side wins ties, and the car does not move past
            // the outer lane positions of ±0.75.
            if (vehPhysics != null && (vehPhysics.CurrentSpeed < this.vehiclePhysics.CurrentSpeed || UnityEngine.Vector3.Dot(this.transform.forward, gameObject1.gameObject.transform.forward) < 0.0f)) {
                if (num5 > trackPosition1 && num5 >= num6 && f1 < 0.75f && !flag3)
                    flag6 = true;
                else if (num6 > trackPosition1 && !flag4 && f1 > -0.75f)
                    flag5 = true;
            }
            // BASE2 also dodges a front car that is nearly level or ahead, moving toward the road
            // centre from whichever side it is on. At exactly Trasversal 0 it does not dodge.
            if (this.policeType == PoliceManager.PoliceType.BASE2 && !flag6 && !flag5 && vehPhysics != null && vehicleTrackData1.TrackPosition - this.trackData.TrackPosition > -15.0f) {
                flag5 = this.trackData.Trasversal > 0.0f;
                flag6 = this.trackData.Trasversal < 0.0f;
            }
        }
        else if (flag3 && !flag4)
            flag5 = true;
        else if (flag4 && !flag3)
            flag6 = true;
        if ((this.policeType == PoliceManager.PoliceType.BASE1 || this.policeType == PoliceManager.PoliceType.BASE2) && (!flag5 && !flag6)) {
            if (this._lateralAttackTimer > 0.0f && totalTime1 - this.lastHitPlayerTimer < 2.0f)
                this._lateralAttackTimer = -1f;
            // A lateral attack is kept only while this car is between 1 and 3 units ahead of the
            // player and has not touched the player in the last 2 s. It starts once the car has
            // stayed in front for more than 0.75 s during a race.
            if (this._lateralAttackTimer > 0.0f && (this.distFromPlayer >= -1.0f || this.distFromPlayer <= -3.0f))
                this._lateralAttackTimer = -1f;
            if (this._lateralAttackTimer > 0.0f && this._frontalAttackTimer < 0.0f) {
                flag5 = this.playerTrackData.Trasversal - this.trackData.Trasversal < 0.0f;
                flag6 = this.playerTrackData.Trasversal - this.trackData.Trasversal > 0.0f;
                // During a lateral attack the sideways step doubles from 0.22 × 1.25 = 0.275 to
                // 0.44, pushing the car into the player's column.
                num1 = 2f;
                flag2 = true;
            }
            else if (this.distFromPlayer < -1.0f && this.distFromPlayer > -3.0f && this._inFrontOfPlayerTimer > 0.0f && totalTime1 - this._inFrontOfPlayerTimer > 0.75f && this.gameManager.GameState == OTR_GameManager.GameStates.Race)
                this._lateralAttackTimer = totalTime1;
        }
        if (!flag5 && !flag6) {
            // On curves the target line is fixed at ±0.4, on the side opposite curveDir; on
            // straights it is the nearest lane.
            trasv = this.trackData.Token.type != Token.TokenType.CURVE ? f1 : (this.trackData.Token.curveDir != -1.0f ? -0.4f : 0.4f);
            this.evadeDir = PoliceAI.EvadeDir.None;
            // A KAMIKAZE car more than 6 ahead lines up a quarter lane toward the centre from the
            // player. At player Trasversal 0, Sign gives 1, so the offset is +0.25.
            if (this.policeType == PoliceManager.PoliceType.KAMIKAZE && this.distFromPlayer > 6.0f)
                trasv = UnityEngine.Mathf.Abs(this.playerTrackData.Trasversal) >= 0.5f ? this.playerTrackData.Trasversal - UnityEngine.Mathf.Sign(this.playerTrackData.Trasversal) * 0.25f : this.playerTrackData.Trasversal + UnityEngine.Mathf.Sign(this.playerTrackData.Trasversal) * 0.25f;
        }
        else if (flag6) {
            trasv = this.trackData.Trasversal + 0.22f * num1;
            this.evadeDir = PoliceAI.EvadeDir.Right;
            // While evading, the look-ahead shrinks to a third so the car turns toward the side
            // point sooner.
            s *= 0.33f;
            trasv = UnityEngine.Mathf.Clamp(trasv, -1f, 1f);
        }
        else if (flag5) {
            trasv = this.trackData.Trasversal - 0.22f * num1;
            this.evadeDir = PoliceAI.EvadeDir.Left;
            s *= 0.33f;
            trasv = UnityEngine.Mathf.Clamp(trasv, -1f, 1f);
        }
        // When lane changes are disabled, the evade decisions made above are discarded after the
        // fact, which also cancels any frontal attack check below.
        if (!this.changeRoadLineEnabled) {
            flag5 = false;
            flag6 = false;
            s *= 0.7f;
            trasv = PoliceAI.nearestRoadLine(this.trackData.Trasversal);
            this.evadeDir = PoliceAI.EvadeDir.None;
        }
        DALTETEC.Math.DALTETECVector3 position1 = new DALTETEC.Math.DALTETECVector3();
        DALTETEC.Math.DALTETECVector3 tangent1 = new DALTETEC.Math.DALTETECVector3();
        RacingManager.Instance.track.EvaluateAt(trackBranch, this.trackData.TrackPosition + s, trasv, this.trackData.branchesMask, ref position1, ref tangent1);
        this.aiBase.targetSpeed = 140f * VehicleUtils.ToMetersPerSecs;
        this.aiBase.targetPosition = (UnityEngine.Vector3) position1;
        this.aiBase.forceBrake = false;
        // This car brakes to 10 below the speed of a car less than 10 ahead, but only when it is
        // itself less than 7 ahead of the player.
        if ((UnityEngine.Object) gameObject1 != (UnityEngine.Object) null && vehicleTrackData1.TrackPosition - this.trackData.TrackPosition < 10.0f && this.distFromPlayer < 7.0f) {
            DALTETEC.Racing.IVehiclePhysics vehiclePhysics = gameObject1.GetComponent<VehiclePhysics>() as DALTETEC.Racing.IVehiclePhysics;
            if (vehiclePhysics == null)
                vehiclePhysics = gameObject1.GetComponent<VehiclePhysicsSimple>() as DALTETEC.Racing.IVehiclePhysics;
            if (vehiclePhysics != null) {
                this.aiBase.targetSpeed = vehiclePhysics.CurrentSpeed - 10f;
                this.aiBase.forceBrake = true;
            }
        }
        if (this.policeType == PoliceManager.PoliceType.BASE1 || this.policeType == PoliceManager.PoliceType.BASE2) {
            if (this._frontalAttackTimer > 0.0f && totalTime1 - this.lastHitPlayerTimer < 2.0f)
                this._frontalAttackTimer = -1f;
            if (this._frontalAttackTimer > 0.0f && !flag5 && !flag6) {
                this.aiBase.targetSpeed = 300f * VehicleUtils.ToMetersPerSecs;
                this.aiBase.targetPosition = this.playerRef.transform.position;
                flag1 = true;
            }
        }
        // Every 30 s the shooter switches between shooting and base behaviour. The timer is set to
        // -1 at spawn and is not started anywhere here, so this toggle only happens if something
        // else sets the timer.
        if (this.policeType == PoliceManager.PoliceType.SHOOTER && this.forcePoliceBaseBehaviourTimer != -1.0f && totalTime1 - this.forcePoliceBaseBehaviourTimer > 30.0f) {
            this.forcePoliceBaseBehaviourTimer = totalTime1;
            this.forcePoliceBaseBehaviour = !this.forcePoliceBaseBehaviour;
        }
        // Pacing is skipped entirely while the player uses nitro, so targetSpeed keeps its value
        // from the code above.
        if (!this.aiBase.forceBrake && this.playerRef.EngineNitroPower <= 0.0f) {
            float num4 = 0.0f;
            float num5 = -1f;
            if (this.policeType == PoliceManager.PoliceType.SHOOTER && !this.forcePoliceBaseBehaviour)
                num5 = -10f;
            if (this.policeType == PoliceManager.PoliceType.KAMIKAZE)
                num5 = -12f;
            // num5 is the gap ahead of the player that the car aims to hold: 1 by default, 10 for
            // shooters in their own mode, 12 for KAMIKAZE.
            float num6 = this.distFromPlayer - num5;
            if (num6 > 0.0f) {
                if (num6 > 30.0f)
                    num6 = 30f;
                // When behind that gap, the speed factor runs from 1.15 up to 3.65 at 30 or more
                // behind. Example: 15 behind gives 1.15 + 2.5 × 0.5 = 2.4 times the player's
                // speed.
                num4 = 1.15f + 2.5f * (num6 / 30.0f);
                this._inFrontOfPlayerTimer = -1f;
                this._tooMuchInFrontTimer = -1f;
                this._frontalAttackTimer = -1f;
            }
            else {
                if (this._inFrontOfPlayerTimer < 0.0f)
                    this._inFrontOfPlayerTimer = totalTime1;
                // Staying more than 10 past the gap, or the player slowing below 20, for over 1 s
                // arms a frontal attack.
                if (num6 < -10.0f || this.playerRef.CurrentSpeed < 20.0f) {
                    if (this._tooMuchInFrontTimer < 0.0f)
                        this._tooMuchInFrontTimer = totalTime1;
                    else if (totalTime1 - this._tooMuchInFrontTimer > 1.0f)
                        this._frontalAttackTimer = totalTime1;
                }
                else
                    this._tooMuchInFrontTimer = -1f;
                if (num6 < -10.0f)
                    num6 = -10f;
                // When ahead of the gap, the factor drops to as low as 0.1 at 10 or more in front.
                // Example: 5 in front gives 1.1 - 0.5 = 0.6.
                num4 = 1.1f + num6 / 10.0f;
            }
            // Pacing is capped at 400 in the units of VehicleUtils.ToMetersPerSecs.
            this.aiBase.targetSpeed = System.Math.Min(this.playerRef.CurrentSpeed * num4, 400f * VehicleUtils.ToMetersPerSecs);
            if (this.distFromPlayer < 20.0f && (flag1 || flag2 || this.policeType == PoliceManager.PoliceType.KAMIKAZE))
                this.aiBase.targetSpeed = System.Math.Max(this.aiBase.targetSpeed, 80f * VehicleUtils.ToMetersPerSecs);
            if (flag5 || flag6)
                this.aiBase.targetSpeed = System.Math.Max(this.aiBase.targetSpeed, 140f * VehicleUtils.ToMetersPerSecs);
            // An attack starts only when the car is 10 to 14 units ahead of the player, within 0.5
            // of the player's lateral position, both cars are above speed 10, no evade is in
            // progress, and at least 5 s have passed since the last attack.
            if (this.policeType == PoliceManager.PoliceType.KAMIKAZE && !flag5 && !flag6 && this.kamikazeTime < 0.0f && totalTime1 - this.lastKamikazeTime > 5.0f && this.distFromPlayer > -14.0f && this.distFromPlayer < -10.0f && this.playerRef.CurrentSpeed > 10.0f && this.vehiclePhysics.CurrentSpeed > 10.0f && UnityEngine.Mathf.Abs(this.playerTrackData.Trasversal - this.trackData.Trasversal) < 0.5f) {
                this.kamikazeTime = totalTime1;
                this.kamikazeStartTrasv = this.trackData.Trasversal;
                this.kamikazeStartTrackPos = this.trackData.TrackPosition;
                this.kamikazeTrasv = this.playerTrackData.Trasversal;
                this.kamikazeTrackPos = this.trackData.TrackPosition + 10f + this.vehiclePhysics.CurrentSpeed * 0.25f;
                // The physics values are backed up before the attack changes them.
                // ResetKamikazeAttack restores exactly these three values, so this capture must
                // come before any grip or traction change.
                this.maxGripFrontBkp = this.vehPhysicsSimple.maxGripFront;
                this.maxGripRearBkp = this.vehPhysicsSimple.maxGripRear;
                this.tractionBkp = this.vehPhysicsSimple.traction;
                ((UnityEngine.Behaviour) this.aiBase).enabled = false;
            }
            float num7 = this.playerTrackData.Trasversal - this.trackData.Trasversal;
            float num8 = System.Math.Abs(num7);
            if (this.policeType == PoliceManager.PoliceType.SHOOTER) {
                bool enabled = false;
                if (this.distFromPlayer < 0.0f && this.distFromPlayer > -30.0f && this.gameManager.GameState == OTR_GameManager.GameStates.Race && num8 < 0.5f)
                    enabled = true;
                this.shooterFake.ShootEnabled = enabled && !this.shootMissile;
                this.missileShooter.ShootEnabled = enabled && this.shootMissile;
                UnityEngine.Vector3 to = this.playerRef.transform.position - this.guyGunRef.position;
                to.y = 0.0f;
                // The angle is signed by the cross product so the gunner turns toward the correct
                // side, and it is clamped to ±45 degrees. The step of 50 is larger than that
                // range, so the angle effectively snaps to the target each frame.
                float num9 = UnityEngine.Vector3.Angle(to, -this.transform.forward);
                if (UnityEngine.Vector3.Cross(to, -this.transform.forward).y > 0.0f)
                    num9 = -num9;
                float angle = UnityEngine.Mathf.Clamp(num9, -45f, 45f);
                this.guyAngle = UnityEngine.Mathf.MoveTowards(this.guyAngle, angle, 50f);
                this.guyGunRef.transform.localRotation = UnityEngine.Quaternion.identity;
                this.guyGunRef.transform.Rotate(UnityEngine.Vector3.up * this.guyAngle, UnityEngine.Space.Self);
                this.guyLegsRef.transform.localRotation = UnityEngine.Quaternion.identity;
                // The legs turn half as far as the gun.
                this.guyLegsRef.transform.Rotate(UnityEngine.Vector3.up * this.guyAngle * 0.5f, UnityEngine.Space.Self);
            }
        }
        // For 1 s after hitting a wall, a car ahead of the player brakes to a stop. This is
        // applied last so it overrides every speed chosen above.
        if (totalTime1 - this.lastGenericWallTime < 1.0f && this.distFromPlayer < 0.0f) {
            this.aiBase.targetSpeed = 0.0f;
            this.aiBase.forceBrake = true;
        }
    }
    private void OnEnable() {
        UnityEngine.Vector3 centerOfMass = this.rigidbody.centerOfMass;
        this.rigidbody.centerOfMass = this.centerOfMass;
        UnityEngine.Vector3 vector3_1 = this.rigidbody.centerOfMass - centerOfMass;
        UnityEngine.Vector3 inertiaTensor = this.rigidbody.inertiaTensor;
        // This is the same parallel-axis correction as in Start. It runs on every enable, so
        // repeated enable cycles each add the shift again to whatever tensor is current at that
        // moment.
        UnityEngine.Vector3 vector3_2 = new UnityEngine.Vector3(UnityEngine.Vector3.Dot(vector3_1, vector3_1) - vector3_1.x * vector3_1.x, UnityEngine.Vector3.Dot(vector3_1, vector3_1) - vector3_1.y * vector3_1.y, UnityEngine.Vector3.Dot(vector3_1, vector3_1) - vector3_1.z * vector3_1.z);
        UnityEngine.Vector3 vector3_3 = vector3_2 * this.rigidbody.mass;
        this.rigidbody.inertiaTensor = inertiaTensor + vector3_3;
    }
    public void Spawn(PoliceAI.SpawnData data) {
        // Spawn only assigns the centre of mass and does not touch the inertia tensor; the tensor
        // correction lives only in Start and OnEnable.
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
        bool flag1 = false;
        int num1 = 0;
        // Up to 6 tries: lanes rotate 0 to 3, and from the fourth try on, the spawn point also
        // moves 2 units forward. After the sixth failure the last evaluated point is used anyway.
        while (!flag1) {
            // The ray is cast down from 1000 above, ignoring Ignore Raycast and BranchWalls. The
            // car is placed 0.15 above the ground hit, and the tangent is tilted to follow the
            // ground normal.
            if (UnityEngine.Physics.Raycast((UnityEngine.Vector3) (position + DALTETEC.Math.DALTETECVector3.up * 1000f), (UnityEngine.Vector3) DALTETEC.Math.DALTETECVector3.down, out hitInfo, 1500f, ~(1 << UnityEngine.LayerMask.NameToLayer("Ignore Raycast") | 1 << UnityEngine.LayerMask.NameToLayer("BranchWalls")))) {
                position.y = hitInfo.point.y + 0.15f;
                DALTETEC.Math.DALTETECVector3 axis = DALTETEC.Math.DALTETECVector3.Cross(DALTETEC.Math.DALTETECVector3.up, (DALTETEC.Math.DALTETECVector3) hitInfo.normal);
                if (DALTETEC.Math.DALTETECVector3.Dot(axis, axis) > DALTETEC.Math.DALTETECMath.SqrEpsilon)
                    tangent = DALTETEC.Math.DALTETECQuaternion.AngleAxis(DALTETEC.Math.DALTETECVector3.Angle(DALTETEC.Math.DALTETECVector3.up, (DALTETEC.Math.DALTETECVector3) hitInfo.normal), axis) * tangent;
                int num2 = 0;
                flag1 = true;
                UnityEngine.Collider[] colliderArray = UnityEngine.Physics.OverlapSphere((UnityEngine.Vector3) position, this.gameObject.GetComponent<UnityEngine.BoxCollider>().size.magnitude * 2f);
                foreach (UnityEngine.Collider collider in colliderArray) {
                    ++num2;
                    if (collider.isTrigger)
                        continue;
                    if ((UnityEngine.Object) collider.gameObject == (UnityEngine.Object) this.gameObject)
                        continue;
                    TrafficCar component = collider.gameObject.GetComponent<TrafficCar>();
                    // Any physics vehicle in the overlap sphere blocks the spot. Track pieces are
                    // detected by a Token parent or by their names. A traffic car blocks the spot
                    // only if it is within 0.25 of this lane.
                    if ((UnityEngine.Object) collider.gameObject.GetComponent<VehiclePhysicsSimple>() != (UnityEngine.Object) null) {
                        flag1 = false;
                        break;
                    }
                    if ((UnityEngine.Object) null == (UnityEngine.Object) component) {
                        bool flag3 = false;
                        if ((UnityEngine.Object) collider.transform.parent != (UnityEngine.Object) null && collider.transform.parent.name.StartsWith("Token"))
                            flag3 = true;
                        if (!flag3 && !collider.gameObject.name.Contains("Road") && !collider.gameObject.name.Contains("Stright") && !collider.gameObject.name.Contains("Straight") && !collider.gameObject.name.Contains("Rise")) {
                            UnityEngine.Debug.Log((object)("SPACE_check coll.gameObject " + collider.gameObject.name + " colliders " + (object) colliderArray.Length + " this=" + this.gameObject.name + " cips " + (object) num2));
                            flag1 = false;
                            break;
                        }
                    }
                    else if (UnityEngine.Mathf.Abs(component.trackData.Trasversal - trasversalFromLane) < 0.25f) {
                        flag1 = false;
                        break;
                    }
                }
            }
            if (!flag1) {
                if (++num1 == 6) {
                    UnityEngine.Debug.Log((object)"Guarda che ...");
                    break;
                }
                if (num1 > 3)
                    data.trackPos += 2f;
                ++data.roadLane;
                if (data.roadLane > 3)
                    data.roadLane = 0;
                trasversalFromLane = PoliceAI.GetTrasversalFromLane(data.roadLane);
                RacingManager.Instance.track.EvaluateAt(branch, data.trackPos, trasversalFromLane, this.trackData.branchesMask, ref position, ref tangent);
            }
        }
        // An extra 0.85 lift is added on top, so the car drops in instead of spawning inside the
        // ground.
        position += new DALTETEC.Math.DALTETECVector3(0.0f, 0.85f, 0.0f);
        this.rigidbody.position = (UnityEngine.Vector3) position;
        this.rigidbody.rotation = UnityEngine.Quaternion.LookRotation((UnityEngine.Vector3) tangent);
        ((UnityEngine.Behaviour) this.gameObject.GetComponent<VehicleRestore>()).enabled = true;
        // The car starts moving along the track at 50 times the tangent.
        this.gameObject.GetComponent<UnityEngine.Rigidbody>().velocity = (UnityEngine.Vector3) (tangent * 50f);
        this.healthRef.SendMessage("Resurrect");
        if (this.policeType == PoliceManager.PoliceType.SHOOTER) {
            this.shooterFake.ShootEnabled = false;
            this.guyAngle = 0.0f;
            this.forcePoliceBaseBehaviourTimer = -1f;
            this.forcePoliceBaseBehaviour = false;
        }
        UnityEngine.Debug.Log((object)"POLICE ACTIVATED");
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
        // Spawn clears the hit timers, but lastGenericWallTime and lastKamikazeTime carry over
        // unless an attack was active.
        if (this.kamikazeTime > 0.0f) {
            this.ResetKamikazeAttack();
            this.kamikazeTime = -1f;
            this.lastKamikazeTime = -1f;
        }
        ((UnityEngine.Behaviour) this.aiBase).enabled = true;
    }
    private void Die() {
        float totalTime = TimeManager.Instance.MasterSource.TotalTime;
        UnityEngine.Debug.Log((object)"Die");
        if (this.gameManager.GameState == OTR_GameManager.GameStates.Race) {
            // Score is only awarded during a race: 300 for a shooter, 200 for any other type.
            int score = this.policeType != PoliceManager.PoliceType.SHOOTER ? 200 : 300;
            this.gameManager.AddScore(score);
        }
        this.died = true;
        this.diedTimer = totalTime;
        UnityEngine.GameObject gameObject1 = UnityEngine.Object.Instantiate(this.explSource, this.transform.position, UnityEngine.Quaternion.identity) as UnityEngine.GameObject;
        // The explosion is parented to the car so it moves with the wreck, and it is destroyed
        // after 4 s.
        gameObject1.transform.parent = this.transform;
        UnityEngine.GameObject gameObject2 = gameObject1;
        UnityEngine.AudioSource audioSource = gameObject2.AddComponent<UnityEngine.AudioSource>();
        audioSource.clip = this.soundsManager.GetRandomExplosion();
        audioSource.minDistance = 0.0f;
        audioSource.maxDistance = 200f;
        audioSource.rolloffMode = UnityEngine.AudioRolloffMode.Linear;
        SoundsManager.Instance.PlaySource(audioSource);
        UnityEngine.Object.Destroy((UnityEngine.Object) gameObject2, 4f);
        ((UnityEngine.Behaviour) this.gameObject.GetComponent<VehicleRestore>()).enabled = false;
        FollowVehicle component = UnityEngine.Camera.mainCamera.GetComponent<FollowVehicle>();
        if ((UnityEngine.Object) component != (UnityEngine.Object) null)
            component.OnCrash(this.gameObject, totalTime);
        if (this.policeType == PoliceManager.PoliceType.SHOOTER)
            this.shooterFake.ShootEnabled = false;
    }
    public void ChangeRoadLineEnabled(bool value) {
        this.changeRoadLineEnabled = value;
    }
    public void IsPlayerAiEnabled(bool flag) {
        this._aiEnabled = flag;
        UnityEngine.Debug.Log((object)("********* IsPlayerAiEnabled " + (object) this._aiEnabled));
    }
    public enum EvadeDir {
        None,
        Right,
        Left,
    }
    public class SpawnData {
        public float trackPos;
        public int roadLane;
        public SpawnData() {
        }
    }
}
