/*
 * A physics-driven projectile that pushes its rigidbody along _dir every frame and explodes on its
 * first collision. It removes itself after lifeTime seconds without a hit, or 4 s after exploding.
 * The explosion spawns explSource and broadcasts "OnMissileExplosion" with the damage data from
 * LevelRoot. It also plays a random explosion clip and hides the mesh, particles and collider
 * while the timer runs out. Awake also creates a ground marker holding an OTR_BombTarget linked to
 * this missile. SetDir, SetInitialVel and Acc must be set before Start runs, as the launcher's
 * caller does right after Instantiate.
 */
using UnityEngine;


public class Missile : MonoBehaviour
{
	public GameObject explSource;			
	
	private	Rigidbody	_rb;
	private float startTime;
	public float lifeTime = 10f;
	private Vector3 _dir;
	
	private GameObject _shooterRef;
	
	public float damage = 5f;
	public float damageRadius = 10f;
	
	public float acc = 10000;
	
	public float Damage{ get{ return damage;} set { damage = value; } }
	public float DamageRadius { get{ return damageRadius;} set { damageRadius = value; } }
	
	
	public Vector3 Dir { get { return _dir; } set { _dir = value; }}	
	public float Acc { get { return acc; } set { acc = value; }}
	
	public Rigidbody Rb { get { return _rb; } }		
	
	public GameObject Shooter{ get{ return _shooterRef;} set { _shooterRef = value; } }
	
	private	Vector3 	_initialVel = new Vector3(0,0,0);

	public void SetDir(Vector3 dir) 
	{
		_dir = dir;
	}
	public void SetShooter(GameObject shooter)
	{
		_shooterRef = shooter;
	}
	public void SetInitialVel(Vector3 initialVel)
	{
		_initialVel = initialVel;
	}
	
	
	void Awake()
	{
		_rb = gameObject.GetComponent<Rigidbody>();
		
		Debug.Log("Missile _rb " + _rb);
		
		CreateTarget();
	}
		
	// Use this for initialization
	void Start () 
	{
		startTime = TimeManager.Instance.MasterSource.TotalTime;
		
		// Initial velocity is applied only here, so a later SetInitialVel has no effect.
		_rb.velocity = _initialVel;
		
		
		
		
		// -1 means not exploded; OnCollisionEnter sets it, so only the first collision explodes.
		explTime = -1;
		if(audio != null)
		{
			SoundsManager.Instance.PlaySource(audio);
		}
	}
	
	float explTime;
	
	void OnCollisionEnter(Collision collision) {
		
		if (explTime != -1)
		{
			return;
		}
				
		float time = TimeManager.Instance.MasterSource.TotalTime;

		GameObject source = (GameObject)Instantiate(explSource, collision.contacts[0].point , Quaternion.identity);
		Destroy(source, 5);
		
		
		
		MissileExplosionData expl_data;
		expl_data = new MissileExplosionData();
		expl_data.damage = Damage;
		expl_data.damageRadius = DamageRadius;
		expl_data.explPos = transform.position;
		expl_data.dir = _dir;

		LevelRoot.Instance.BroadcastMessage ("OnMissileExplosion",expl_data);

		
		AudioSource explosionAudio = source.AddComponent<AudioSource>();
		
		OTR_SoundsManager soundsManager = GameObject.Find("OTR_SoundsManager").GetComponent<OTR_SoundsManager>();
		
		explosionAudio.clip = soundsManager.GetRandomExplosion();
		explosionAudio.minDistance = 0;
		explosionAudio.maxDistance = 200;
		explosionAudio.rolloffMode = AudioRolloffMode.Linear;
		
		SoundsManager.Instance.PlaySource(explosionAudio);
		
		explTime = time;
		
		MeshRenderer mesh = gameObject.GetComponent<MeshRenderer>();
		mesh.enabled = false;
		
		gameObject.GetComponent<ParticleSystem>().Stop();
		collider.enabled = false;
		
		if(audio !=null)
		{
			audio.Stop();
		}
	}
		
	// Update is called once per frame
	void Update () 
	{
		float time = TimeManager.Instance.MasterSource.TotalTime;
		if (explTime == -1)
		{
			// Example: with Acc 2.5 and a 0.02 frame, the force is 2.5 × 500 × 0.02 = 25 along a
			// unit _dir.
			_rb.AddForce(_dir*acc*500*TimeManager.Instance.MasterSource.DeltaTime);
			gameObject.transform.LookAt(gameObject.transform.position + _dir);
			if (time - startTime > lifeTime )
			{
				gameObject.SetActiveRecursively(false);	
				Destroy(gameObject);
			}
		}
		else
		{
	
			if (time - explTime > 4.0f)
			{
				gameObject.SetActiveRecursively(false);	
				Destroy(gameObject);
			}
		}
	}
	
	
	private void CreateTarget()
	{
		// Without OTR_WeaponsGraphicsSelection, a red half-transparent cylinder is used as the
		// marker instead.
		OTR_WeaponsGraphicsSelection graphicsSelection = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<OTR_WeaponsGraphicsSelection>();
		if (null == graphicsSelection)
		{
			// are we running the game directly and not through the front end, we won't have the graphic selection.
			CreateTargetPlaceHolder();
			return;
		}
		
		// Copies the prefab's own position raised by 0.1 and scales it 10 × 1 × 10.
		GameObject gobj = (GameObject)Instantiate(graphicsSelection.GetGameObjectById("bullseye"));
		Vector3 pos = gobj.transform.position;
		pos.y+= 0.1f;
		gobj.transform.localPosition = pos;
		gobj.transform.localScale = new Vector3(10,1,10);
		
		OTR_BombTarget bombTarget = gobj.AddComponent<OTR_BombTarget>();
		bombTarget.Missile =gameObject;
	}
	
	private void CreateTargetPlaceHolder()
	{
		GameObject gobj = GameObject.CreatePrimitive(PrimitiveType.Cylinder);
		// The collider is removed so the marker cannot collide with anything.
		Object.DestroyImmediate(gobj.collider);
		gobj.transform.localScale = new Vector3(1,0.1f,1);
		
		Shader shader = Shader.Find("Transparent/Diffuse");
		gobj.renderer.material.shader = shader;
		
		Color col = Color.red;
		col.a = 0.5f;
		gobj.renderer.material.color = col;
		
		OTR_BombTarget bombTarget = gobj.AddComponent<OTR_BombTarget>();
		bombTarget.Missile = gameObject;
	}
	
	public struct MissileExplosionData
	{
		public	Vector3 explPos;
		public 	Vector3 dir;
		public	float	damage;
		public	float	damageRadius;
	}
}
