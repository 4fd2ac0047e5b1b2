/*
 * Emits DynamicParticle prefabs loaded from Resources for spawningTime seconds after Start, at
 * most one per frame and no more often than every SPAWN_INTERVAL seconds. Each particle gets the
 * configured lifetime and state, a random scale, a random impulse and a random offset around this
 * object, and is parented under particlesParent.
 */
using UnityEngine;

public class ParticleGenerator : MonoBehaviour
{
	float SPAWN_INTERVAL = 0.03f;
	/// <summary>
	/// float.MinValue makes the interval test pass on the first Update, so the first particle
	/// spawns at once.
	/// </summary>
	float lastSpawnTime = float.MinValue;
	bool spawning = true;
	
	float startSpawning;
	public float startParticleScale = 1;
	public float spawningTime = 2;
	public int ParticleLifetime = 3;

	public float particleScaledownRange = 0.2f;
	public float particleForceRange = 1;
	public float particleSpawnRange = 0.5f;
	
	Vector3 particleForce;
	Vector3 particlePosition;

	public DynamicParticle.STATES particlesState; 

	public Transform particlesParent;

	void Start ()
	{
		spawning = true;
		startSpawning = Time.time;
	}

	void Update() 
	{
		if (spawning && lastSpawnTime + SPAWN_INTERVAL < Time.time) 
		{
			GameObject dup = (GameObject) Instantiate(Resources.Load("LiquidPhysics/DynamicParticle"));
			DynamicParticle particle = dup.GetComponent<DynamicParticle>();
			particle.SetLifeTime(ParticleLifetime);
			particle.SetState(particlesState);
            // Scale is drawn from the band just below startParticleScale, e.g. 0.8 to 1 with the
            // defaults.
            particle.SetStartScale(Random.Range(startParticleScale - particleScaledownRange, startParticleScale));
			particleForce = new Vector3(Random.Range(-1 * particleForceRange, 1 * particleForceRange), Random.Range(-1 * particleForceRange, 1 * particleForceRange), 0);
			dup.GetComponent<Rigidbody2D>().AddForce(particleForce, ForceMode2D.Impulse);
			
			particlePosition = new Vector3(Random.Range(-1 * particleSpawnRange, 1 * particleSpawnRange), Random.Range(-1 * particleSpawnRange, 1 * particleSpawnRange), 0) + transform.position;
			dup.transform.position =  particlePosition;
			dup.transform.parent = particlesParent;
			lastSpawnTime = Time.time;
		}
		
		// Checked after the spawn step; with spawningTime 2 and the 0.03 interval, roughly 66
		// particles at most appear, fewer at low frame rates.
		if (startSpawning + spawningTime < Time.time) 
		{
			spawning = false;
		}
	}
}
