/*
 * Steers the particles of the ParticleSystem on this object along curved paths to a finish point.
 * AnimeStart builds ten Bezier paths from the current position and turns steering on. Update then
 * places every live particle on its path each frame, and Stop just ends the steering.
 */
using UnityEngine;
using Random = UnityEngine.Random;

public class SpSkillParticle : MonoBehaviour
{
	// Use this for initialization
	void Start()
	{
	}

	ParticleSystem.Particle[] particles;

	readonly int PathNum			= 10;
	LTBezierPath[]	ltPath;

	[SerializeField]
	float randMax					= 15f;

	bool playOn						= false;
	public void AnimeStart( Vector3 FinishPos )
	{
		var particleSystem	= GetComponent<ParticleSystem>();
		particles 			= new ParticleSystem.Particle[particleSystem.maxParticles];
		ltPath				= new LTBezierPath[PathNum];
		
		// For each path, a control point lies 15 units left of the start and up to randMax off in
		// y; a second point lies 40 ± randMax above the first, and the path ends at FinishPos.
		for( int i = 0; i < PathNum; i++ )
		{
			var one			= transform.position;
			one.x -= 15;
			one.y += Random.Range( -randMax , randMax );
			
			var two			= one;
			two.y += 40f + Random.Range( -randMax , randMax );

			ltPath[ i ]		= new LTBezierPath(new Vector3[]
			{
				transform.position,one,two,FinishPos
			});
		}
		
		playOn				= true;
	}
	
	// 早めに終わらせる
	public void Stop()
	{
		playOn				= false;
	}

	void Update()
	{
		if( playOn )
		{
			var particleSystem 	= GetComponent<ParticleSystem>();
			
			int particleNum 	= particleSystem.GetParticles(particles);
			
			if( particles != null )
			{
				for( int i = 0; i < particleNum; i++ )
				{
					// Particle i follows path i mod 10 at the share of its lifetime already used,
					// since lifetime holds the time left: startLifetime 2 with 0.5 s left gives
					// moveTime 1.5 and t = 0.75. Z is then fixed at 42.
					var moveTime 	= particles[i].startLifetime - particles[i].lifetime;
					var info 		= ltPath[i%PathNum];

					particles[i].position = info.point(moveTime/particles[i].startLifetime);
					particles[i].position = new Vector3(particles[i].position.x,particles[i].position.y,42f );
				}
				particleSystem.SetParticles(particles, particleNum);
			}
		}
	}
}
