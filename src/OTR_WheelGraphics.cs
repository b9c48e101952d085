/*
 * Draws skid marks and tyre smoke for one wheel. Awake fetches VehiclePhysicsSimple and WheelRay
 * from parentVehicle. Start builds a Polyline mesh under the level root and, if a prefab is set, a
 * smoke instance parented to this wheel. Each Update measures slide as the parent rigidbody's
 * velocity along this wheel's right axis and passes it to the skid-mark and smoke updates. The
 * index field selects this wheel in every WheelRay query.
 */
using UnityEngine;
using DALTETEC.VFX;
using DALTETEC.Math;
using Collider = UnityEngine.Collider;

public class OTR_WheelGraphics : MonoBehaviour {
    public GameObject parentVehicle;
    public VehicleUtils.WheelPos index;
    public Material polylineMaterial;
    public GameObject smokeParticleSystems;
    public float skidMarksThreshold = 0.05f;
    public float smokeThreshold = 0.5f;
    public float polylineWidth = 0.5f;
    public int polylinePoints = 25;
    public float polylineTextureMult = 1;
    public float polylineHeightOffset = .01f;

    protected VehiclePhysicsSimple vehiclePhysicsSimple;

    /// <summary>
    /// True while a skid-mark segment is open and receiving points.
    /// </summary>
    protected bool polylineActive;
    protected Polyline polyline;
    protected WheelRay wheelRay;

    protected GameObject smokeParticle;

    /// <summary>
    /// Does nothing when no smoke prefab was assigned, since smokeParticle is then null.
    /// </summary>
    public void ResetParticles() {
        if (null != smokeParticle) {
            ParticleSystem particleSystem = smokeParticle.GetComponent<ParticleSystem>();
            if (particleSystem.isPlaying) {
                particleSystem.Stop();
            }
        }
    }
    
    void Awake() {
        vehiclePhysicsSimple = parentVehicle.GetComponent<VehiclePhysicsSimple>();
        wheelRay = parentVehicle.GetComponent<WheelRay>();
    }

    void Start() {
        polylineActive = false;
        SetupPolyline();
        SetupSmokeEmitter();
    }

    void Update() {
        if (null == vehiclePhysicsSimple) {
            return;
        }

        // Lateral speed of the car relative to this wheel's facing. For example, 10 m/s at 30
        // degrees off the wheel's forward gives 5, above both default thresholds.
        float slide = Mathf.Abs(Vector3.Dot(parentVehicle.rigidbody.velocity, transform.right));
        UpdatePolyline(slide);
        UpdateSmoke(slide);
    }

    private void SetupPolyline() {
        Polyline.Point startPoint = new Polyline.Point();
        startPoint.point = DALTETECVector3.zero;
        startPoint.tangent = DALTETECVector3.forward;
        startPoint.normal = DALTETECVector3.up;
        startPoint.width = polylineWidth;
        startPoint.u0 = 0;
        startPoint.u1 = 1;
        startPoint.v = 0;

        polyline = new Polyline(name + "_pl", polylinePoints, startPoint, null);
        polyline.minDistBetweenPoints = 1;
        polyline.minTimeBetweenPoints = 0;

        // The mesh object is parented to the level root, not the wheel, so the marks do not move
        // with the car.
        GameObject go = new GameObject(polyline.Mesh.name);
        go.transform.parent = LevelRoot.Instance.Root;
        go.AddComponent<MeshFilter>().sharedMesh = polyline.Mesh;
        Renderer renderer = go.AddComponent<MeshRenderer>();
        renderer.sharedMaterial = polylineMaterial;
    }

    private void SetupSmokeEmitter() {
        if (null == smokeParticleSystems) {
            smokeParticle = null;
        } else {
            Transform trans;
            // The smoke instance becomes a child of this wheel; UpdateSmoke repositions it every
            // frame.
            smokeParticle = Instantiate(smokeParticleSystems) as GameObject;
            trans = smokeParticle.transform;
            trans.position = transform.position;
            trans.parent = this.transform;
        }
    }

    private void UpdatePolyline(float slide) {
        AddNewPoint(slide, FindNewPoint());
    }

    private Polyline.Point FindNewPoint() {
        Polyline.Point newPoint = new Polyline.Point();
        
        newPoint.normal = wheelRay.GetGroundNormal((int)index);
        newPoint.width = polylineWidth;
        newPoint.u0 = 0;
        newPoint.u1 = 1;
        // The texture coordinate v grows with polyline.Length scaled by polylineTextureMult, so
        // the texture runs along the mark.
        newPoint.v = polyline.Length * polylineTextureMult;

        DALTETECVector3 pos = transform.position;
        DALTETECVector3 vel = vehiclePhysicsSimple.rigidbody.GetPointVelocity(pos);
        
        // The point is raised by polylineHeightOffset above the ray's ground hit, and its tangent
        // is the wheel's point velocity.
        newPoint.point = wheelRay.GetGroundPosition((int)index) + DALTETECVector3.up * polylineHeightOffset;
        newPoint.tangent = vel;

        newPoint.width = polylineWidth;
        
        newPoint.isFirst = false;

        return newPoint;
    }

    /// <summary>
    /// First closes an open segment when slide falls below skidMarksThreshold or the wheel leaves
    /// the ground. If no segment is open and both conditions hold, it opens one by adding the point
    /// marked isFirst, and the block below passes the same point to AddPoint again. When AddPoint
    /// returns false, the last point is replaced unless it is the segment's first, so the open end
    /// follows the wheel while the start stays anchored. The mesh is flushed every frame while a
    /// segment is open.
    /// </summary>
    private void AddNewPoint(float slide, Polyline.Point newPoint) {
        if (polylineActive) {
            if (slide < skidMarksThreshold || !wheelRay.GetWheelOnGround((int)index)) {
                polylineActive = false;
            }
        }

        if (!polylineActive) {
            if (slide >= skidMarksThreshold && wheelRay.GetWheelOnGround((int)index)) {
                polylineActive = true;
                newPoint.isFirst = true;
                polyline.AddPoint(newPoint);
            }
        }
        if (polylineActive) {
            if (!polyline.AddPoint(newPoint)) {
                if (!polyline.Back.isFirst) {
                    polyline.Back = newPoint;
                }
            }
            polyline.Flush();
        }
    }
    
    /// <summary>
    /// Places the smoke 0.1 above the ground contact and aims it at the ground point plus the
    /// surface normal minus five times the car's forward, which is behind the car and up off the
    /// surface. Smoke plays only while grounded with slide above smokeThreshold.
    /// </summary>
    private void UpdateSmoke(float slide) {
        if (null != smokeParticleSystems) {
            smokeParticle.transform.position = wheelRay.GetGroundPosition((int)index)+DALTETECVector3.up*0.1f;
            smokeParticle.transform.LookAt(wheelRay.GetGroundPosition((int)index) + wheelRay.GetGroundNormal((int)index) - (DALTETECVector3)parentVehicle.transform.forward * 5, DALTETECVector3.up);
            bool emit = wheelRay.GetWheelOnGround((int)index) && slide > smokeThreshold;
            ParticleSystem particleSystem = smokeParticle.GetComponent<ParticleSystem>();
            if (emit) {
                if (!particleSystem.isPlaying) {
                    particleSystem.Play();
                }
            } else {
                if (particleSystem.isPlaying) {
                    particleSystem.Stop();
                }
            }
        }
    }
}
