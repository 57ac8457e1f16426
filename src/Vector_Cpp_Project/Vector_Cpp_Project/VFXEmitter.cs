/*
 * Simulates one particle effect emitter in Unity. Initialize reads a VFXEmitterDesc, works out the
 * emit interval, the constant particle life and size and an optional attractor, and gets a
 * particle container from VFXEffectManager.Instance. Each UpdateEmitter call first runs down the
 * start delay. It then ages and removes particles, applies the update ops, moves the particles,
 * emits new ones while the emitter's life lasts, and rebuilds the billboard mesh. Particle data
 * lives in the container's parallel arrays, all indexed together; when an optional array is null,
 * the code falls back to descriptor or constant values. In Emitters mode each particle is a child
 * emitter, and its owner link keeps it alive until its own particles are gone.
 */
using UnityEngine;

public class VFXEmitter
{
	///////////////////////////////////////////////////////////////////////////
	// Internal Constant Declarations
    private float mTimePerEmit = 1.0f;	// time per emit
    /// <summary>
    /// Lifetime shared by all particles when the container has no per-particle lifetime array;
    /// Initialize takes it from the last Life emit op.
    /// </summary>
    private float mConstantParticleLifeTime = 1.0f;
	/// <summary>
	/// Size drawn for every particle when the container has no size array; Initialize takes it from
	/// the last Size emit op.
	/// </summary>
	private float mConstantParticleSize = 1.0f;

	///////////////////////////////////////////////////////////////////////////
	// Internal Classe Declarations

	//
	// Internal interface to particles
	//
    public class VFXParticle
    {
        public Vector3 mPos;		// particle position
		public Vector3 mVel;		// particle velocity
		public Vector3 mForce;		// particle force
		public Color mColor;		// particle color
        public float mLife;			// life of the particle
		public float mLifetime;		// lifetime of the particle
        public float mSize;			// scale of the particle
        public VFXEmitter mEmitter;	// emitter if particle is an emitter
        public VFXEmitter.VFXParticle mNext;	// linked list pointer
        /// <summary>
        /// Starts every field at zero or null; mSize is left at the C# default of 0.
        /// </summary>
        public VFXParticle()
        {
            mPos = new Vector3();
            mVel = new Vector3();
            mForce = new Vector3();
            mColor = new Color();
            mLife = 0;
            mLifetime = 0;
            mEmitter = null;
            mNext = null;
        }
    }

	/// <summary>
	/// Selects how UpdateParticles applies the attractor: Attractor adds a unit-direction pull to
	/// velocity, Spring replaces the force with a damped spring force, and None applies neither.
	/// </summary>
	public enum VFXParticleForceType : int
	{
		None = 0,		// Not really an option
		Attractor,		// ignores mass
		Spring,			// Based on object's mass
	};

	///////////////////////////////////////////////////////////////////////////
    	// Member Data Declarations
	public VFXEmitter()
    {
    }
	private float mLife;						// current life of the emitter
	private float mLifeTime;					// life time of emitter
	/// <summary>
	/// Accumulates elapsed time; EmitParticles creates one particle each time it holds at least
	/// mTimePerEmit and keeps the remainder.
	/// </summary>
	private float mEmitTime;					// current emit time
	private VFXEmitter.VFXParticle mParticles;				// particle list for this emitter
	private VFXParticleContainer mParticleContainer;	// list of particles
	private VFXEmitter mNext;									// pointer to this emitter's children
	private string mName;						// name of this emitter
	/// <summary>
	/// Counted up on each emit and down on each removal; BuildMesh sizes the mesh from it.
	/// </summary>
	private int mNumParticles;					// number of particles being emitted
	private VFXMesh mMesh;						// mesh for emitted particles
	private float mDelay;						// emitter delay
	private VFXTransform mTransform;			// transform for this emitter
	private int mId;							// id of this emitter
	private VFXFinishedDelegate mFinishedDelegate;// called when emitter is killed
	private object mDelegateArg;				// argument to delegate
	private VFXEmitterDesc mEmitterDesc;		// descriptor for emitter
    /// <summary>
    /// Set by a parent emitter when this emitter is spawned as one of its particles; while it is
    /// non-null IsAlive stays true, and the parent clears it once this emitter has no particles
    /// left.
    /// </summary>
    private VFXEmitter mOwner;					// owner emitter, to maintain alive
	/// <summary>
	/// Consumed to zero by the first EmitParticles call, so the burst happens once per Initialize.
	/// </summary>
	private int mBurstParticleCount;			// Number of particles to emit during burst
	private VFXAttractor mAttractor;			// attractor for this emitter

	public string EmitterName
	{
		get
		{
			return mName;
		}
		set
		{
			mName = value;
		}
	}

	public VFXTransform EmitterTransform
	{
		get
		{
			return mTransform;
		}
		set
		{
			mTransform = value;
		}
	}

	public VFXMesh EmitterMesh
	{
		get
		{
			return mMesh;
		}
		set
		{
			mMesh = value;
		}
	}

	public VFXEmitter Next
	{
		get
		{
			return mNext;
		}
		set
		{
			mNext = value;
		}
	}

	/// <summary>
	/// Read-only; set only by Initialize and passed into any attractor it creates.
	/// </summary>
	public int Id
	{
		get
		{
			return mId;
		}
	}

	public VFXEmitterDesc EmitterDesc
	{
		get
		{
			return mEmitterDesc;
		}
		set
		{
			mEmitterDesc = value;
		}
	}

	public VFXAttractor Attractor
	{
		get
		{
			return mAttractor;
		}
		set
		{
			mAttractor = value;
		}
	}

	///////////////////////////////////////////////////////////////////////////
	// Public API methods
	public void Initialize( VFXEmitterDesc desc, int id, float delay, VFXFinishedDelegate finishedDelegate, object delegateArg )
	{
		// Must run before UpdateEmitter: it resets timers and counters and replaces the container
		// and attractor, so calling it again restarts the emitter.
		mEmitterDesc = desc;
		mId = id;
		mDelay = delay;
		mFinishedDelegate = finishedDelegate;
		mDelegateArg = delegateArg;

		mEmitTime = 0;
		mLife = 0;
        // A negative LifeTime means the emitter emits forever, since IsEmitting and UpdateEmitter
        // treat any negative value as unlimited.
        mLifeTime = desc.LifeTime;

		// calculate emit time
		if( mEmitterDesc.EmitRate <= 0.00001f )
		{
			// Rates at or below 0.00001 per second disable continuous emission; burst particles
			// still come out.
			mTimePerEmit = 1.0e10f;		// Don't ever emit
			mEmitTime = 0;
		}
		else
		{
            mTimePerEmit = 1.0f / mEmitterDesc.EmitRate;
			// Starting the accumulator at one full interval makes the first update emit at once;
			// e.g. EmitRate 20 gives mTimePerEmit 0.05, and a first dtime of 0.016 brings
			// mEmitTime to 0.066, which emits one particle and leaves 0.016.
			mEmitTime = mTimePerEmit;
		}

		mNumParticles = 0;
		mBurstParticleCount = mEmitterDesc.BurstParticleCount;
		mParticles = null;

        // The container supplies the parallel per-particle arrays; which optional arrays exist
        // decides the null-checked branches throughout.
        mParticleContainer = VFXEffectManager.Instance.GetParticleContainer( desc );

		mAttractor = null;

		// default particle life time and size
        mConstantParticleLifeTime = 1.0f;
		mConstantParticleSize = 1.0f;
        // Scans all emit ops; if several Life or Size ops are present, the last one wins.
        for (int i = 0; i < mEmitterDesc.EmitOps.Length; i++)
        {
            if (mEmitterDesc.EmitOps[i].mType == VFXEmitterDesc.VFXOpType.Life)
			{
                mConstantParticleLifeTime = mEmitterDesc.EmitOps[i].mArg0;
			}
            if (mEmitterDesc.EmitOps[i].mType == VFXEmitterDesc.VFXOpType.Size)
			{
                mConstantParticleSize = mEmitterDesc.EmitOps[i].mArg0;
			}
        }

		// create attractors and black holes
        for (int i = 0; i < mEmitterDesc.UpdateOps.Length; i++)
        {
            // Attractor and BlackHole ops both build the single mAttractor, so only the last such
            // op takes effect; arg1..arg3 give the position and arg0 the strength.
            if (mEmitterDesc.UpdateOps[i].mType == VFXEmitterDesc.VFXOpType.Attractor)
            {
                mAttractor = new VFXAttractor(new Vector3(mEmitterDesc.UpdateOps[i].mArg1, mEmitterDesc.UpdateOps[i].mArg2, mEmitterDesc.UpdateOps[i].mArg3), mEmitterDesc.UpdateOps[i].mArg0, -1, id);
            }
            else if (mEmitterDesc.UpdateOps[i].mType == VFXEmitterDesc.VFXOpType.BlackHole)
            {
                // BlackHole passes arg4 squared where Attractor passes -1, e.g. arg4 3 gives 9.
                mAttractor = new VFXAttractor(new Vector3(mEmitterDesc.UpdateOps[i].mArg1, mEmitterDesc.UpdateOps[i].mArg2, mEmitterDesc.UpdateOps[i].mArg3), mEmitterDesc.UpdateOps[i].mArg0,
                    mEmitterDesc.UpdateOps[i].mArg4 * mEmitterDesc.UpdateOps[i].mArg4, id);
            }
        }
    }

    /// <summary>
    /// Per-frame entry point. Existing particles age and move before new ones are emitted, so new
    /// particles get only their own leftover time this frame, and the mesh is built last from the
    /// final state.
    /// </summary>
    public void UpdateEmitter(float dtime)
    {
		if( mDelay > 0 )
		{
			mDelay -= dtime;
			if( mDelay <= 0 )
			{
				// Only the part of the frame past the delay counts, e.g. mDelay 0.1 and dtime 0.15
				// leave mDelay -0.05 and dtime 0.05.
				dtime = -1.0f * mDelay;
			}
		}
        if (mDelay <= 0)
        {
			mLife += dtime;
            UpdateParticles(0, dtime);
            // Emission stops once mLife reaches mLifeTime, but existing particles keep updating
            // and drawing until they die.
            if (mLifeTime < 0 || mLife < mLifeTime)
            {
                EmitParticles(dtime);
            }
            BuildMesh();
        }
    }

	/// <summary>
	/// True while there are linked particles, container particles, a pending delay or an owning
	/// parent emitter.
	/// </summary>
	public bool IsAlive()
	{
        return (mParticles != null || mParticleContainer.mNumParticles != 0 || mDelay > 0 || mOwner != null);
    }

	/// <summary>
	/// A negative mLifeTime counts as emitting forever.
	/// </summary>
	public bool IsEmitting()
	{
		return ( mLifeTime < 0 || mLife < mLifeTime );
    }

	/// <summary>
	/// Stops emission by clamping mLifeTime to the current life and cancelling any delay; existing
	/// particles are shortened only when immediate is set or the emitter spawns emitters.
	/// </summary>
	public void Kill( bool immediate )
	{
		mDelay = 0;
		mLifeTime = mLife;
		if( immediate || mEmitterDesc.EmitType == VFXEmitterDesc.VFXEmitterType.Emitters )
		{
			if( mEmitterDesc.EmitType == VFXEmitterDesc.VFXEmitterType.Emitters )
			{
				// Remove the emitters immmediately
	            VFXEmitter.VFXParticle particle = mParticles;
				// Walks the mParticles linked list and sets each life to its lifetime, so the next
				// age check treats it as expired.
				while( particle != null )
				{
					particle.mLife = particle.mLifetime;
					particle = particle.mNext;
				}
			}
			else
			{
				// Uses the last FadeOut op's duration; with none, the fade is 0 and particles are
				// cut to end at once.
				float fade_out_time = 0.0f;
				for( int i = 0; i < mEmitterDesc.UpdateOps.Length; i++ )
				{
					if( mEmitterDesc.UpdateOps[i].mType == VFXEmitterDesc.VFXOpType.FadeOut )
					{
						fade_out_time = mEmitterDesc.UpdateOps[i].mArg0;
					}
				}
	            VFXEmitter.VFXParticle particle = mParticles;
				while( particle != null )
				{
					// Only particles with more than the fade time left are shortened. E.g.
					// lifetime 2, life 0.3 and fade 0.5 leave 1.7 remaining, so life becomes 1.5
					// and the particle fades over its last 0.5 seconds.
					if( particle.mLifetime - particle.mLife > fade_out_time )
					{
						particle.mLife = particle.mLifetime - fade_out_time;
					}
					particle = particle.mNext;
				}
			}
		}
	}

	/// <summary>
	/// Invokes the completion delegate with the argument stored by Initialize; does nothing when no
	/// delegate was given.
	/// </summary>
	public void Finish()
	{
		if( mFinishedDelegate != null )
		{
			mFinishedDelegate( mDelegateArg );
		}
	}

	///////////////////////////////////////////////////////////////////////////
	// Internal Methods:
	private void EmitParticles( float dtime )
	{
		// start marks where this call's burst particles begin, so the emit ops can be applied to
		// just those.
		int start = mParticleContainer.mNumParticles;

		mEmitTime += dtime;
		// Burst loop: it runs only while mBurstParticleCount is positive, and the count never
		// refills, so all burst particles come out on the first call.
		while( mBurstParticleCount > 0 )
		{
			// Position
			mParticleContainer.AddParticle( GetNewParticlePosition() );
			// The container's mLastParticle is read as the index of the particle AddParticle just
			// placed.
			int new_particle_index = mParticleContainer.mLastParticle;

			// Velocity
			mParticleContainer.mVel[new_particle_index] = GetNewParticleVelocity( mParticleContainer.mPos[new_particle_index] );

			// Forces
			if( mParticleContainer.mForce != null )
			{
				// Forces start at zero; RandomForce ops and the spring model then build on this.
				mParticleContainer.mForce[new_particle_index] = Vector3.zero;
			}

			// Color
			if( mParticleContainer.mColor != null )
			{
				mParticleContainer.mColor[new_particle_index] = mEmitterDesc.EmitColor;
			}

			// Size
			if( mParticleContainer.mSize != null )
			{
				// Size starts at 1 before emit ops may overwrite it.
				mParticleContainer.mSize[new_particle_index] = 1.0f;
			}

			// Emitter
			if( mEmitterDesc.EmitType == VFXEmitterDesc.VFXEmitterType.Emitters )
			{
				// In Emitters mode each particle gets a child effect from the manager, played with
				// this emitter's mesh layer and game object and no delay; a null result leaves the
				// slot empty.
				mParticleContainer.mEmitters[new_particle_index] = VFXEffectManager.Instance.PlayEmitterEffect(
					mEmitterDesc.MaterialName, VFXEffectManager.Instance.GetInternalEmitterId(),
					mMesh.mLayer, mTransform.mGameObject, 0.0f, null, null );
				if( mParticleContainer.mEmitters[new_particle_index] != null )
				{
	                // The owner link keeps the child alive through IsAlive until RemoveParticle
	                // clears it.
	                mParticleContainer.mEmitters[new_particle_index].mOwner = this;
				}
			}

            // Move on to the next particle
            mNumParticles++;
			mBurstParticleCount--;
        }

		if( mParticleContainer.mNumParticles > start )
        {
			// Burst particles get the emit ops once as a block; unlike continuous particles, they
			// get no update ops or life offset here.
			ApplyOpsToParticles( start, mParticleContainer.mLastParticle, mEmitterDesc.EmitOps, 0 );
        }


        // Continuous loop: it emits one particle per whole interval held in mEmitTime, so a long
        // frame can emit several, e.g. interval 0.05 and mEmitTime 0.12 emit two and leave 0.02.
        while (mEmitTime >= mTimePerEmit)
        {
			// Position
			mParticleContainer.AddParticle( GetNewParticlePosition() );
			// Each particle's life is set to the time left after its interval, so particles born
			// earlier in a long frame start older. With interval 0.05 and mEmitTime 0.12, the
			// first gets life 0.07 and the second 0.02, and the update ops run with those same
			// times.
			int new_particle_index = mParticleContainer.mLastParticle;

			// Velocity
			mParticleContainer.mVel[new_particle_index] = GetNewParticleVelocity( mParticleContainer.mPos[new_particle_index] );

			// Forces
			if( mParticleContainer.mForce != null )
			{
				mParticleContainer.mForce[new_particle_index] = Vector3.zero;
			}

			// Color
			if( mParticleContainer.mColor != null )
			{
				mParticleContainer.mColor[new_particle_index] = mEmitterDesc.EmitColor;
			}

			// Size
			if( mParticleContainer.mSize != null )
			{
				mParticleContainer.mSize[new_particle_index] = 1.0f;
			}

			// Emitter
			if( mEmitterDesc.EmitType == VFXEmitterDesc.VFXEmitterType.Emitters )
			{
				mParticleContainer.mEmitters[new_particle_index] = VFXEffectManager.Instance.PlayEmitterEffect(
					mEmitterDesc.MaterialName, VFXEffectManager.Instance.GetInternalEmitterId(),
					mMesh.mLayer, mTransform.mGameObject, 0.0f, null, null );
				if( mParticleContainer.mEmitters[new_particle_index] != null )
				{
	                mParticleContainer.mEmitters[new_particle_index].mOwner = this;
				}
			}

			// Apply the emit ops
			ApplyOpsToParticles( new_particle_index, new_particle_index, mEmitterDesc.EmitOps, 0 );

            // Set the life back
            mParticleContainer.mLife[new_particle_index] = mEmitTime - mTimePerEmit;

			// Apply update ops to it as well
			ApplyOpsToParticles( new_particle_index, new_particle_index, mEmitterDesc.UpdateOps, mEmitTime - mTimePerEmit );

            // Move on to the next particle
            mEmitTime -= mTimePerEmit;
            mNumParticles++;
        }
	}

	/// <summary>
	/// Picks a start position from the descriptor's shape, in world space when EmitSpace is World
	/// and in local space otherwise; unknown shapes give the origin.
	/// </summary>
	private Vector3 GetNewParticlePosition()
	{
		switch( mEmitterDesc.EmitShape )
		{
		case VFXEmitterDesc.VFXEmitShape.Point:
			if( mEmitterDesc.EmitSpace == VFXSpace.World )
			{
				// Point uses the transform's world position directly.
				return mTransform.mGameObject.transform.position;
			}
			else
			{
				return Vector3.zero;	// Already local
			}
		case VFXEmitterDesc.VFXEmitShape.Box:
			{	Vector3 pos;
				// Box spans EmitShapeArg0/1/2 as full widths centred on the origin, e.g. arg0 4
				// gives x in -2..2; TransformPoint then applies the object's position, rotation
				// and scale.
				pos.x = Random.Range( mEmitterDesc.EmitShapeArg0 * -0.5f, mEmitterDesc.EmitShapeArg0 * 0.5f );
				pos.y = Random.Range( mEmitterDesc.EmitShapeArg1 * -0.5f, mEmitterDesc.EmitShapeArg1 * 0.5f );
				pos.z = Random.Range( mEmitterDesc.EmitShapeArg2 * -0.5f, mEmitterDesc.EmitShapeArg2 * 0.5f );
				if( mEmitterDesc.EmitSpace == VFXSpace.World )
				{
					return mTransform.mGameObject.transform.TransformPoint( pos );
				}
				else
				{
					return pos;
				}
			}
		case VFXEmitterDesc.VFXEmitShape.Circle:
			{	float mag;
				Vector3 pos = new Vector3();
				// Rejection sampling in the XZ square keeps only points inside the unit disc,
				// which gives an even spread over the disc; points too near zero are rejected as
				// well.
				do
				{
					pos.x = Random.value * 2.0f - 1.0f;
					pos.z = Random.value * 2.0f - 1.0f;
					mag = pos.x * pos.x + pos.z * pos.z;
				} while( mag > 1.0f || mag <= 0.000001f );
				pos.y = 0;
				// EmitShapeArg0 is the radius.
				pos *= mEmitterDesc.EmitShapeArg0;
				if( mEmitterDesc.EmitSpace == VFXSpace.World )
				{
					return mTransform.mGameObject.transform.TransformPoint( pos );
				}
				else
				{
					return pos;
				}
			}
		case VFXEmitterDesc.VFXEmitShape.CircleSurface:
			{	float mag;
				Vector3 pos = new Vector3();
				do
				{
					pos.x = Random.value * 2.0f - 1.0f;
					pos.z = Random.value * 2.0f - 1.0f;
					mag = pos.x * pos.x + pos.z * pos.z;
				} while( mag > 1.0f || mag <= 0.000001f );
				pos.y = 0;
				// Dividing by the length moves the point onto the circle's rim; the near-zero
				// rejection above keeps this division finite.
				mag = 1.0f / Mathf.Sqrt( mag );
				pos.x *= mag;
				pos.z *= mag;
				pos *= mEmitterDesc.EmitShapeArg0;
				if( mEmitterDesc.EmitSpace == VFXSpace.World )
				{
					return mTransform.mGameObject.transform.TransformPoint( pos );
				}
				else
				{
					return pos;
				}
			}
		case VFXEmitterDesc.VFXEmitShape.Sphere:
			{
				float mag = 0;
				Vector3 pos = new Vector3();
				// The same rejection sampling in the unit cube keeps points inside the unit ball.
				do
				{
					pos.x = Random.value * 2.0f - 1.0f;
					pos.y = Random.value * 2.0f - 1.0f;
					pos.z = Random.value * 2.0f - 1.0f;
					mag = pos.x * pos.x + pos.y * pos.y + pos.z * pos.z;
				} while( mag > 1.0f || mag <= 0.000001f );
				pos *= mEmitterDesc.EmitShapeArg0;
				if( mEmitterDesc.EmitSpace == VFXSpace.World )
				{
					// Sphere shapes in world space add only the world position, so the object's
					// rotation and scale don't affect them, unlike Box and Circle.
					return pos + mTransform.mGameObject.transform.position;
				}
				else
				{
					return pos;
				}
			}
		case VFXEmitterDesc.VFXEmitShape.SphereSurface:
			{
				float mag = 0;
				Vector3 pos = new Vector3();
				do
				{
					pos.x = Random.value * 2.0f - 1.0f;
					pos.y = Random.value * 2.0f - 1.0f;
					pos.z = Random.value * 2.0f - 1.0f;
					mag = pos.x * pos.x + pos.y * pos.y + pos.z * pos.z;
				} while( mag > 1.0f || mag <= 0.000001f );
				// Normalizing puts the point on the sphere's surface; a uniform ball sample gives
				// uniform directions.
				mag = 1.0f / Mathf.Sqrt(mag);
				pos.x *= mag;
				pos.y *= mag;
				pos.z *= mag;
				pos *= mEmitterDesc.EmitShapeArg0;
				if( mEmitterDesc.EmitSpace == VFXSpace.World )
				{
					return pos + mTransform.mGameObject.transform.position;
				}
				else
				{
					return pos;
				}
			}
		}
		return Vector3.zero;
	}

	/// <summary>
	/// Returns a start direction, of unit length in each branch that normalizes, so Speed and
	/// RandomSpeed ops scale it to the wanted speed; pos is the value from GetNewParticlePosition.
	/// </summary>
	private Vector3 GetNewParticleVelocity( Vector3 pos )
	{
		switch( mEmitterDesc.EmitVelocityType )
		{
		case VFXEmitterDesc.VFXEmitVelType.Zero:
			return Vector3.zero;
		case VFXEmitterDesc.VFXEmitVelType.Random:
			{
				Vector3 vel;
				// Random is drawn in a cube and then normalized, and it is not transformed into
				// world space.
				vel.x = Random.Range( -1.0f, 1.0f );
				vel.y = Random.Range( -1.0f, 1.0f );
				vel.z = Random.Range( -1.0f, 1.0f );
				vel.Normalize();
				return vel;
			}
		case VFXEmitterDesc.VFXEmitVelType.RandomRange:
			{
				Vector3 vel;
				// Each axis is picked from its own min/max pair and then normalized, so the ranges
				// shape only the direction, e.g. x 0..1 with y and z fixed at 0 always gives
				// (1,0,0).
				vel.x = Random.Range( mEmitterDesc.EmitVelArg0, mEmitterDesc.EmitVelArg1 );
				vel.y = Random.Range( mEmitterDesc.EmitVelArg2, mEmitterDesc.EmitVelArg3 );
				vel.z = Random.Range( mEmitterDesc.EmitVelArg4, mEmitterDesc.EmitVelArg5 );
				vel.Normalize();
				if( mEmitterDesc.EmitSpace == VFXSpace.World )
				{
					// TransformVector applies rotation and scale, so world-space velocities follow
					// the object's orientation.
					return mTransform.mGameObject.transform.TransformVector( vel );
				}
				else
				{
					return vel;
				}
			}
		case VFXEmitterDesc.VFXEmitVelType.Normal:
			{
				Vector3 vel;
				if( mEmitterDesc.EmitSpace == VFXSpace.World )
				{
					// Normal points outward from the transform's localPosition through the spawn
					// point.
					vel = pos - mTransform.mGameObject.transform.localPosition;	// Want to go away
				}
				else
				{
					vel = pos;	// Already local
				}
				float mag = vel.x * vel.x + vel.y * vel.y + vel.z * vel.z;
				// Points within 0.01 of the centre keep their near-zero velocity unnormalized.
				if( mag > 0.0001f )
				{
					mag = 1.0f / Mathf.Sqrt( mag );
					vel.x *= mag;
					vel.y *= mag;
					vel.z *= mag;
				}
				return vel;
			}
		case VFXEmitterDesc.VFXEmitVelType.InvNormal:
			{
				Vector3 vel;
				if( mEmitterDesc.EmitSpace == VFXSpace.World )
				{
					// InvNormal points back toward the centre.
					vel = mTransform.mGameObject.transform.localPosition - pos;	// Want to go to emitter pos
				}
				else
				{
					vel = -pos;	// Already local, we want to go to 0,0,0
				}
				float mag = vel.x * vel.x + vel.y * vel.y + vel.z * vel.z;
				if( mag > 0.0001f )
				{
					mag = 1.0f / Mathf.Sqrt( mag );
					vel.x *= mag;
					vel.y *= mag;
					vel.z *= mag;
				}
				return vel;
			}
		case VFXEmitterDesc.VFXEmitVelType.Tangent:
			{	Vector3 vel = Vector3.up;
				Vector3 dir;
				if( mEmitterDesc.EmitSpace == VFXSpace.World )
				{
					// Tangent is dir × up, which runs horizontally around the vertical axis, e.g.
					// dir (1,0,0) gives (0,0,1).
					dir = pos - mTransform.mGameObject.transform.localPosition;
				}
				else
				{
					dir = pos;	// Local position
				}
				float mag = dir.x * dir.x + dir.y * dir.y + dir.z * dir.z;
				// A spawn point at the centre keeps the default Vector3.up; a dir along the
				// vertical axis gives a zero cross product, which is returned as zero.
				if( mag > 0.0001f )
				{
					// Cross with up to get good tangent
					vel = Vector3.Cross( dir, Vector3.up );
					mag = vel.x * vel.x + vel.y * vel.y + vel.z * vel.z;
					if( mag > 0.0001f )
					{
						mag = 1.0f / Mathf.Sqrt( mag );
						vel.x *= mag;
						vel.y *= mag;
						vel.z *= mag;
					}
				}
				return vel;
			}
		case VFXEmitterDesc.VFXEmitVelType.InvTangent:
			{	Vector3 vel = Vector3.up;
				Vector3 dir;
				if( mEmitterDesc.EmitSpace == VFXSpace.World )
				{
					dir = pos - mTransform.mGameObject.transform.localPosition;
				}
				else
				{
					dir = pos;	// Local position
				}
				float mag = dir.x * dir.x + dir.y * dir.y + dir.z * dir.z;
				if( mag > 0.0001f )
				{
					// Cross with up to get good tangent
					vel = Vector3.Cross( Vector3.up, dir );
					mag = vel.x * vel.x + vel.y * vel.y + vel.z * vel.z;
					if( mag > 0.0001f )
					{
						mag = 1.0f / Mathf.Sqrt( mag );
						vel.x *= mag;
						vel.y *= mag;
						vel.z *= mag;
					}
				}
				return vel;
			}
		}
		return Vector3.zero;
	}

	/// <summary>
	/// Ages particles from index start and removes expired ones, then applies the update ops and
	/// moves the particles; the ops and the movement always cover 0..mLastParticle, whatever start
	/// is.
	/// </summary>
	private void UpdateParticles( int start, float dtime )
	{
		VFXParticleForceType force_type = VFXParticleForceType.None;
		Vector3 attractor_pos = Vector3.zero;
		float attractor_strength = 0;
		float damping = 0;
        // Get the attractor, if applicable
		if( mAttractor != null )
		{
			if( mEmitterDesc.EmitSpace == VFXSpace.World )
			{
				// In world space the attractor offset is rotated and scaled by the transform but
				// not moved to its position.
				attractor_pos = mTransform.mGameObject.transform.TransformVector( mAttractor.mPos );
			}
			else
			{
				attractor_pos = mAttractor.mPos;
			}
			attractor_strength = mAttractor.mStrength;
			force_type = VFXParticleForceType.Attractor;
			// A damping above 0.01 switches to the spring model with that damping; otherwise the
			// pull is a constant-strength attraction.
			if( mAttractor.mDamping > 0.01 )
			{
				damping = mAttractor.mDamping;
				force_type = VFXParticleForceType.Spring;
			}
		}

		// With a per-particle lifetime array each particle dies at its own lifetime; otherwise all
		// particles share mConstantParticleLifeTime.
		if( mParticleContainer.mLifetime != null )
		{
			for( int i = start; i < mParticleContainer.mNumParticles; i++ )
			{
				mParticleContainer.mLife[i] += dtime;
				if( mParticleContainer.mLife[i] >= mParticleContainer.mLifetime[i] )
				{
					// Particle has died
					RemoveParticle(i);
				}
			}
		}
		else
		{
			for( int i = start; i < mParticleContainer.mNumParticles; i++ )
			{
				mParticleContainer.mLife[i] += dtime;
				if( mParticleContainer.mLife[i] >= mConstantParticleLifeTime )
				{
					// Particle has died
					RemoveParticle(i);
				}
			}
		}

		// Update ops run with the frame time, so rate-based ops such as IncreaseSize scale with
		// dtime.
		ApplyOpsToParticles( 0, mParticleContainer.mLastParticle, mEmitterDesc.UpdateOps, dtime );

        // Update position and velocity
        UpdateParticles( mParticleContainer.mPos, mParticleContainer.mVel, mParticleContainer.mForce, mParticleContainer.mEmitters, 0, mParticleContainer.mLastParticle, dtime,
			force_type, attractor_pos, attractor_strength, damping );
	}

	/// <summary>
	/// Child-emitter particles are killed gently and removed only once their own particle count
	/// reaches zero, so their particles can finish; ordinary particles are removed at once.
	/// </summary>
	private void RemoveParticle( int index )
	{
		if( mParticleContainer.mEmitters != null )
		{
			if( mParticleContainer.mEmitters[index] != null )
			{
				if( mParticleContainer.mEmitters[index].IsEmitting() )
				{
					// Kill(false) ends emission but lets the child's existing particles live out
					// or fade.
					mParticleContainer.mEmitters[index].Kill(false);
				}
				if( mParticleContainer.mEmitters[index].mNumParticles == 0 )
				{
	                // Clearing mOwner lets the child's IsAlive turn false.
	                mParticleContainer.mEmitters[index].mOwner = null;
					// Remove emitter particle
					mParticleContainer.mEmitters[index] = null;
					mParticleContainer.RemoveParticle( index );
					mNumParticles--;
				}
			}
			else
			{
				// Removed emitter, not particle
				mParticleContainer.RemoveParticle( index );
				mNumParticles--;
			}
		}
		else
		{
			mParticleContainer.RemoveParticle( index );
			mNumParticles--;
		}
	}

	/// <summary>
	/// Runs each op in the list over the inclusive range start..end, in list order, so later ops
	/// build on earlier ones; a null list does nothing.
	/// </summary>
	private void ApplyOpsToParticles( int start, int end, VFXEmitterDesc.VFXOp[] ops, float dtime )
	{
		if( ops == null )
		{
			return;
		}
		for( int i = 0; i < ops.Length; i++ )
        {
            switch (ops[i].mType)
            {
			case VFXEmitterDesc.VFXOpType.Size:
                {
                    if (mParticleContainer.mSize != null)
                    {
                        ApplySize(mParticleContainer.mSize, start, end, ops[i].mArg0);
                    }
                    break;
                }
			case VFXEmitterDesc.VFXOpType.Color:
				ApplyColor( mParticleContainer.mColor, start, end, ops[i].mArg0, ops[i].mArg1, ops[i].mArg2, ops[i].mArg3 );
                break;
			case VFXEmitterDesc.VFXOpType.Life:
                    // Life has no per-particle effect here; Initialize already folded it into
                    // mConstantParticleLifeTime.
                    break;
			case VFXEmitterDesc.VFXOpType.Speed:
                    ApplySpeed(mParticleContainer.mVel, start, end, ops[i].mArg0);
                    break;
			case VFXEmitterDesc.VFXOpType.RandomOffset:
				ApplyRandomOffset( mParticleContainer.mPos, start, end, ops[i].mArg0, ops[i].mArg1, ops[i].mArg2, ops[i].mArg3, ops[i].mArg4, ops[i].mArg5 );
                break;
			case VFXEmitterDesc.VFXOpType.RandomLife:
					ApplyRandomLifetime( mParticleContainer.mLifetime, start, end, ops[i].mArg0, ops[i].mArg1 );
                    break;
			case VFXEmitterDesc.VFXOpType.RandomSpeed:
                    ApplyRandomSpeed(mParticleContainer.mVel, start, end, ops[i].mArg0, ops[i].mArg1);
                    break;
			case VFXEmitterDesc.VFXOpType.RandomVelocity:
				ApplyRandomVelocity( mParticleContainer.mVel, start, end, ops[i].mArg0, ops[i].mArg1, ops[i].mArg2, ops[i].mArg3, ops[i].mArg4, ops[i].mArg5 );
                break;
			case VFXEmitterDesc.VFXOpType.RandomSize:
                    ApplyRandomSize(mParticleContainer.mSize, start, end, ops[i].mArg0, ops[i].mArg1);
                    break;
			case VFXEmitterDesc.VFXOpType.RandomForce:
					ApplyRandomForce( mParticleContainer.mForce, start, end, ops[i].mArg0 );
                    break;
            case VFXEmitterDesc.VFXOpType.IncreaseSize:
                    ApplyIncreaseSize(mParticleContainer.mSize, start, end, ops[i].mArg0, dtime);
                    break;
            case VFXEmitterDesc.VFXOpType.DecreaseSize:
                    ApplyDecreaseSize(mParticleContainer.mSize, mParticleContainer.mLife, start, end, ops[i].mArg0, dtime);
                    break;
			case VFXEmitterDesc.VFXOpType.FadeIn:
					ApplyFadeIn( mParticleContainer.mColor, mParticleContainer.mLife, start, end, ops[i].mArg0 );
                    break;
			case VFXEmitterDesc.VFXOpType.FadeOut:
					// Picks the FadeOut overload that matches whether lifetimes are per particle
					// or constant.
					if( mParticleContainer.mLifetime != null )
					{
						ApplyFadeOut( mParticleContainer.mColor, mParticleContainer.mLife, mParticleContainer.mLifetime, start, end, ops[i].mArg0 );
					}
					else
					{
						ApplyFadeOut( mParticleContainer.mColor, mParticleContainer.mLife, mConstantParticleLifeTime, start, end, ops[i].mArg0 );
					}
                    break;
            }
        }
	}

    /// <summary>
    /// All these helpers treat end as inclusive.
    /// </summary>
    private void ApplySize(float[] sizes, int start, int end, float size)
    {
        for (int i = start; i <= end; i++)
        {
            sizes[i] = size;
        }
    }

    private void ApplyColor(Color[] colors, int start, int end, float r, float g, float b, float a)
    {
        for (int i = start; i <= end; i++)
        {
            colors[i].r = r;
            colors[i].g = g;
            colors[i].b = b;
            colors[i].a = a;
        }
    }

    private void ApplyLifetime(float[] lifeTimes, int start, int end, float life)
    {
        for (int i = start; i <= end; i++)
        {
            lifeTimes[i] = life;
        }
    }

    /// <summary>
    /// Multiplies the velocity, so on a unit start direction it sets the speed, e.g. speed 5 gives
    /// magnitude 5.
    /// </summary>
    private void ApplySpeed(Vector3[] velocities, int start, int end, float speed)
    {
        for (int i = start; i <= end; i++)
        {
            velocities[i] *= speed;
        }
    }

	/// <summary>
	/// Offsets are added to the existing position; in world space they go through TransformVector,
	/// so rotation and scale apply.
	/// </summary>
	private void ApplyRandomOffset( Vector3[] positions, int start, int end, float xMin, float xMax, float yMin, float yMax, float zMin, float zMax )
    {
		Vector3 random_offset;
		if( mEmitterDesc.EmitSpace == VFXSpace.World )
		{
			for( int i = start; i <= end; i++ )
			{
				random_offset.x = Random.Range(xMin, xMax);
				random_offset.y = Random.Range(yMin, yMax);
				random_offset.z = Random.Range(zMin, zMax);
				positions[i] += mTransform.mGameObject.transform.TransformVector( random_offset );
			}
		}
		else
		{
			for( int i = start; i <= end; i++ )
			{
				random_offset.x = Random.Range(xMin, xMax);
				random_offset.y = Random.Range(yMin, yMax);
				random_offset.z = Random.Range(zMin, zMax);
				positions[i] += random_offset;
			}
		}
    }

    private void ApplyRandomLifetime(float[] lifeTimes, int start, int end, float min, float max)
    {
        for (int i = start; i <= end; i++)
        {
            lifeTimes[i] = Random.Range(min, max);
        }
    }

    private void ApplyRandomSpeed(Vector3[] velocities, int start, int end, float min, float max)
    {
        for (int i = start; i <= end; i++)
        {
            velocities[i] *= Random.Range(min, max);
        }
    }

    /// <summary>
    /// Adds a normalized random vector, so each kick has length 1 in local space and the ranges
    /// only bias its direction.
    /// </summary>
    private void ApplyRandomVelocity(Vector3[] velocities, int start, int end, float xMin, float xMax, float yMin, float yMax, float zMin, float zMax)
    {
		if( mEmitterDesc.EmitSpace == VFXSpace.World )
		{
			Vector3 random_vel;
			for( int i = start; i <= end; i++ )
			{
				random_vel.x = Random.Range(xMin, xMax);
				random_vel.y = Random.Range(yMin, yMax);
				random_vel.z = Random.Range(zMin, zMax);
				random_vel.Normalize();
				velocities[i] += mTransform.mGameObject.transform.TransformVector( random_vel );
			}
		}
		else
		{
			Vector3 random_vel;
			for( int i = start; i <= end; i++ )
			{
				random_vel.x = Random.Range(xMin, xMax);
				random_vel.y = Random.Range(yMin, yMax);
				random_vel.z = Random.Range(zMin, zMax);
				random_vel.Normalize();
				velocities[i] += random_vel;
			}
		}
    }

    private void ApplyRandomSize(float[] sizes, int start, int end, float min, float max)
    {
        for (int i = start; i <= end; i++)
        {
            sizes[i] = Random.Range(min, max);
        }
    }

    /// <summary>
    /// Adds a random unit direction times strength to the stored force; outside the spring model
    /// nothing here resets forces after emission.
    /// </summary>
    private void ApplyRandomForce(Vector3[] forces, int start, int end, float strength)
    {
        Vector3 randomForce;
        for (int i = start; i <= end; i++)
        {
            randomForce.x = Random.Range(-1.0f, 1.0f);
            randomForce.y = Random.Range(-1.0f, 1.0f);
            randomForce.z = Random.Range(-1.0f, 1.0f);

            randomForce.Normalize();
            forces[i] += randomForce * strength;
		}
    }

    /// <summary>
    /// Grows each size by rate per second, e.g. rate 2 and dtime 0.1 add 0.2.
    /// </summary>
    private void ApplyIncreaseSize(float[] sizes, int start, int end, float rate, float dtime)
    {
        for (int i = start; i <= end; i++)
        {
            sizes[i] += rate * dtime;
        }
    }

    private void ApplyDecreaseSize(float[] sizes, float[] life, int start, int end, float rate, float dtime)
    {
        for (int i = start; i <= end; i++)
        {
            // A size below zero is clamped to 0 and its life set to 1e9, so the next age check
            // removes it, e.g. size 0.1, rate 2 and dtime 0.1 give -0.1.
            sizes[i] -= rate * dtime;
            if (sizes[i] < 0)
            {
                sizes[i] = 0;
                life[i] = 1.0e9f;
            }
        }
    }

    /// <summary>
    /// Alpha rises linearly with life until fadeTime, e.g. fadeTime 0.5 and life 0.25 give alpha
    /// 0.5; older particles keep their alpha.
    /// </summary>
    private void ApplyFadeIn(Color[] colors, float[] life, int start, int end, float fadeTime)
    {
        float rate = 1 / fadeTime;
        for (int i = start; i <= end; i++)
        {
            if (life[i] < fadeTime)
            {
                colors[i].a = life[i] * rate;
            }
        }
    }

    /// <summary>
    /// Alpha follows the remaining life over the last fadeTime seconds, e.g. lifetime 2, life 1.8
    /// and fade 0.5 leave 0.2, giving alpha 0.4.
    /// </summary>
    private void ApplyFadeOut(Color[] colors, float[] life, float[] lifetime, int start, int end, float fadeTime)
    {
        float rate = 1 / fadeTime;
        for (int i = start; i <= end; i++)
        {
			float time = lifetime[i] - life[i];

            if (time < fadeTime)
            {
                colors[i].a = time * rate;
            }
        }
    }

    /// <summary>
    /// Same as above, with one lifetime shared by all particles.
    /// </summary>
    private void ApplyFadeOut(Color[] colors, float[] life, float lifetime, int start, int end, float fadeTime)
    {
        float rate = 1 / fadeTime;
        for (int i = start; i <= end; i++)
        {
			float time = lifetime - life[i];

            if (time < fadeTime)
            {
                colors[i].a = time * rate;
            }
        }
    }

    /// <summary>
    /// Integrates in this order: position from the current velocity, then the attractor or spring,
    /// then force into velocity, so a velocity change shows in position only on the next frame.
    /// </summary>
    private void UpdateParticles(Vector3[] positions, Vector3[] velocities, Vector3[] forces, VFXEmitter[] emitters, int start, int end, float dtime,
		VFXParticleForceType forceType, Vector3 attractorPos, float attractorStr, float damping )
    {
        for (int i = start; i <= end; i++)
        {
            positions[i] += velocities[i] * dtime;
        }

		switch( forceType )
		{
		case VFXParticleForceType.Attractor:
			for( int i = start; i <= end; i++ )
			{
				// The attractor pull has a constant size whatever the distance; particles within
				// 0.01 of the centre get none.
				Vector3 dir = attractorPos - positions[i];
				float mag = dir.x * dir.x + dir.y * dir.y + dir.z * dir.z;
				if( mag >= 0.0001f )
				{
					mag = 1.0f / Mathf.Sqrt( mag );
					dir.x *= mag;
					dir.y *= mag;
					dir.z *= mag;
					velocities[i] += dir * attractorStr * dtime;
				}
			}
			break;
		case VFXParticleForceType.Spring:
			for( int i = start; i <= end; i++ )
			{
				Vector3 dir = attractorPos - positions[i];
				// The spring force grows with distance and is damped by velocity, e.g. strength 2,
				// offset (1,0,0) and velocity zero give force (2,0,0); it replaces any force from
				// RandomForce.
				forces[i] = attractorStr * dir - damping * velocities[i];
			}
			break;
		}
        for (int i = start; i <= end; i++)
        {
            velocities[i] += forces[i] * dtime;
        }
		if( emitters != null )
        {
			for( int i = start; i <= end; i++ )
			{
				// Child emitters follow their particle by taking its position as their local
				// position.
				emitters[i].EmitterTransform.mGameObject.transform.localPosition = positions[i];
			}
		}
	}

	/// <summary>
	/// Builds one billboard per particle, only in Particles mode. It takes size and color from the
	/// per-particle arrays when they exist and from the constants otherwise, and uses stretched
	/// billboards when VelStretch exceeds 0.0001.
	/// </summary>
	private void BuildMesh()
	{
		if( mNumParticles > 0 && mEmitterDesc.EmitType == VFXEmitterDesc.VFXEmitterType.Particles )
		{
			// The mesh is sized from mNumParticles, while the loops below walk the container's
			// mNumParticles.
			mMesh.PrepareMesh( mNumParticles, true );
			if( mEmitterDesc.VelStretch > 0.0001f )
			{
				if( mParticleContainer.mSize != null )
				{
					if( mParticleContainer.mColor != null )
					{
						for( int i=0; i < mParticleContainer.mNumParticles; i++ )
						{
							mMesh.AddStrechedBillBoardPolygon( mParticleContainer.mPos[i], mParticleContainer.mVel[i], mParticleContainer.mSize[i], mEmitterDesc.VelStretch, mParticleContainer.mColor[i] );
						}
					}
					else
					{
						for( int i=0; i < mParticleContainer.mNumParticles; i++ )
						{
							mMesh.AddStrechedBillBoardPolygon( mParticleContainer.mPos[i], mParticleContainer.mVel[i], mParticleContainer.mSize[i], mEmitterDesc.VelStretch, mEmitterDesc.EmitColor );
						}
					}
				}
				else
				{
					if( mParticleContainer.mColor != null )
					{
						for( int i=0; i < mParticleContainer.mNumParticles; i++ )
						{
							mMesh.AddStrechedBillBoardPolygon( mParticleContainer.mPos[i], mParticleContainer.mVel[i], mConstantParticleSize, mEmitterDesc.VelStretch, mParticleContainer.mColor[i] );
						}
					}
					else
					{
						for( int i=0; i < mParticleContainer.mNumParticles; i++ )
						{
							mMesh.AddStrechedBillBoardPolygon( mParticleContainer.mPos[i], mParticleContainer.mVel[i], mConstantParticleSize, mEmitterDesc.VelStretch, mEmitterDesc.EmitColor );
						}
					}
				}
			}
			else
			{
				if( mParticleContainer.mSize != null )
				{
					if( mParticleContainer.mColor != null )
					{
						for( int i=0; i < mParticleContainer.mNumParticles; i++ )
						{
							mMesh.AddBillBoardPolygon( mParticleContainer.mPos[i], mParticleContainer.mSize[i], mParticleContainer.mColor[i] );
						}
					}
					else
					{
						for( int i=0; i < mParticleContainer.mNumParticles; i++ )
						{
							mMesh.AddBillBoardPolygon( mParticleContainer.mPos[i], mParticleContainer.mSize[i], mEmitterDesc.EmitColor );
						}
					}
				}
				else
				{
					if( mParticleContainer.mColor != null )
					{
						for( int i=0; i < mParticleContainer.mNumParticles; i++ )
						{
							mMesh.AddBillBoardPolygon( mParticleContainer.mPos[i], mConstantParticleSize, mParticleContainer.mColor[i] );
						}
					}
					else
					{
						for( int i=0; i < mParticleContainer.mNumParticles; i++ )
						{
							mMesh.AddBillBoardPolygon( mParticleContainer.mPos[i], mConstantParticleSize, mEmitterDesc.EmitColor );
						}
					}
				}
			}
			// FinalizeMesh closes the PrepareMesh call above; when there are no particles, neither
			// runs.
			mMesh.FinalizeMesh();
		}
	}
}
