/*
 * Holds one particle emitter's settings as a saved asset: material, simulation space, emit rate,
 * burst size, emit shape and velocity, colour, blend mode, and two lists of ops, one applied when
 * a particle is emitted and one applied on update. CalculateMaxParticleCountAndFieldMask reads
 * both op lists to work out how many particles can be alive at once and which optional
 * per-particle arrays a VFXParticleContainer needs. Those two results live in private fields
 * without SerializeField, so the engine does not save them. They stay 0 after load or Copy until
 * the calculation is run again.
 */
using UnityEngine;
using System;

[Serializable]
public class VFXEmitterDesc : ScriptableObject {

		/// <summary>
		/// One op entry: mType picks the behaviour and the six floats are its arguments, read
		/// according to that type; of the op types the mask calculation reads, Life takes its age
		/// from mArg0 and RandomLife takes it from mArg1.
		/// </summary>
		[Serializable]
		public class VFXOp {
				public VFXOpType mType = VFXOpType.RandomLife;

				[SerializeField]
				public float mArg0;
				[SerializeField]
				public float mArg1;
				[SerializeField]
				public float mArg2;
				[SerializeField]
				public float mArg3;
				[SerializeField]
				public float mArg4;
				[SerializeField]
				public float mArg5;
		}

		/// <summary>
		/// Saved assets store these enum values as integers, so changing a number remaps every
		/// existing op of that type; the values run in steps of ten with gaps, and FadeIn and
		/// FadeOut work out to 560 and 570.
		/// </summary>
		public enum VFXOpType {
				// Update or Emit //

				// set // 
				Size = 10,
				Color = 20,
				Life = 30,
				Speed = 40,

				// random
				RandomOffset = 110,
				RandomLife = 120,
				RandomSpeed = 130,
				RandomVelocity = 140,
				RandomSize = 150,
				RandomForce = 160,

				IncreaseSize = 210,
				DecreaseSize = 220,

				Attractor = 310,
				BlackHole = 320,

				FadeIn = (200 + 360),
				FadeOut = (200 + 370),
		}

		public enum VFXEmitterType {
				Particles = 10,
				Emitters = 20,
		}

		public enum VFXBlendType {
				Blend = 0,
				Additive = 1,
		}

		/// <summary>
		/// Each value is built from the one before, giving Point 10, Box 20, Circle 40,
		/// CircleSurface 50, Sphere 60 and SphereSurface 70, and these integers are what saved
		/// assets hold.
		/// </summary>
		public enum VFXEmitShape {
				Point = 10,
				Box = (VFXEmitShape.Point + 10),
				Circle = (VFXEmitShape.Box + 20),
				CircleSurface = (VFXEmitShape.Circle + 10),
				Sphere = (VFXEmitShape.CircleSurface + 10),
				SphereSurface = (VFXEmitShape.Sphere + 10)
		}

		public enum VFXEmitVelType {
				Zero = 10,
				Random = 20,
				RandomRange = 30,
				Normal = 40,
				InvNormal = 50,
				Tangent = 60,
				InvTangent = 70
		}

		[SerializeField]
		private string mMaterialName;
		[SerializeField]
		private VFXSpace mEmitSpace = VFXSpace.World;
	
		[SerializeField]
		private float mLifetime = -1.0f;
		[SerializeField]
		private float mEmitRate = 0.0f;
		[SerializeField]
		private float mVelStretch = 0.0f;
		/// <summary>
		/// Ops run when a particle is created; CalculateMaxParticleCountAndFieldMask walks this
		/// array first and needs it to be non-null.
		/// </summary>
		[SerializeField]
		private VFXOp[] mEmitOps;
		/// <summary>
		/// Ops run on later updates; they are walked second in the mask calculation and must also
		/// be non-null there.
		/// </summary>
		[SerializeField]
		private VFXOp[] mUpdateOps;

		[SerializeField]
		private VFXEmitterType mEmitType = VFXEmitterType.Particles;
		[SerializeField]
		private int mBurstParticleCount = 0;

		[SerializeField]
		private VFXEmitShape mEmitShape = VFXEmitShape.Point;
		[SerializeField]
		private float mEmitShapeArg0 = 0.0f;
		[SerializeField]
		private float mEmitShapeArg1 = 0.0f;
		[SerializeField]
		private float mEmitShapeArg2 = 0.0f;

		[SerializeField]
		private VFXEmitVelType mEmitVelType = VFXEmitVelType.Zero;
		[SerializeField]
		private float mEmitVelArg0 = 0.0f;
		[SerializeField]
		private float mEmitVelArg1 = 0.0f;
		[SerializeField]
		private float mEmitVelArg2 = 0.0f;
		[SerializeField]
		private float mEmitVelArg3 = 0.0f;
		[SerializeField]
		private float mEmitVelArg4 = 0.0f;
		[SerializeField]
		private float mEmitVelArg5 = 0.0f;

		[SerializeField]
		private Color mEmitColor = Color.white;

		/// <summary>
		/// Not serialized; filled only by CalculateMaxParticleCountAndFieldMask, which must run
		/// after loading or copying before these values are used to size a container.
		/// </summary>
		private int mMaxNumParticles;
		private int mParticleFieldMask;

		[SerializeField]
		private VFXBlendType mBlendType;

		public VFXEmitterDesc ()
		{


		}
		public string MaterialName {
				get {
						return mMaterialName;
				}
				set {
						this.mMaterialName = value;
				}
		}
		public VFXSpace EmitSpace {
				get {
						return mEmitSpace;
				}
				set {
						this.mEmitSpace = value;
				}
		}
		public VFXEmitterType EmitType {
				get {
						return mEmitType;
				}
				set {
						this.mEmitType = value;
				}
		}
		public VFXEmitShape EmitShape {
				get {
						return mEmitShape;
				}
				set {
						this.mEmitShape = value;
				}
		}
		public VFXEmitVelType EmitVelocityType {
				get {
						return mEmitVelType;
				}
				set {
						this.mEmitVelType = value;
				}
		}
		public Color EmitColor {
				get {
						return mEmitColor;
				}
				set {
						this.mEmitColor = value;
				}
		}
		public float LifeTime {
				get {
						return mLifetime;
				}
				set {
						this.mLifetime = value;
				}
		}
		public float EmitRate {
				get {
						return mEmitRate;
				}
				set {
						this.mEmitRate = value;
				}
		}
		public float VelStretch {
				get {
						return mVelStretch;
				}
				set {
						this.mVelStretch = value;
				}
		}
		public VFXOp[] EmitOps {
				get {
						return mEmitOps;
				}
				set {
						this.mEmitOps = value;
				}
		}
		public VFXOp[] UpdateOps {
				get {
						return mUpdateOps;
				}
				set {
						this.mUpdateOps = value;
				}
		}
		public int BurstParticleCount {
				get {
						return mBurstParticleCount;
				}
				set {
						this.mBurstParticleCount = value;
				}
		}
		public float EmitShapeArg0 {
				get {
						return mEmitShapeArg0;
				}
				set {
						this.mEmitShapeArg0 = value;
				}
		}
		public float EmitShapeArg1 {
				get {
						return mEmitShapeArg1;
				}
				set {
						this.mEmitShapeArg1 = value;
				}
		}
		public float EmitShapeArg2 {
				get {
						return mEmitShapeArg2;
				}
				set {
						this.mEmitShapeArg2 = value;
				}
		}
		public float EmitVelArg0 {
				get {
						return mEmitVelArg0;
				}
				set {
						this.mEmitVelArg0 = value;
				}
		}
		public float EmitVelArg1 {
				get {
						return mEmitVelArg1;
				}
				set {
						this.mEmitVelArg1 = value;
				}
		}
		public float EmitVelArg2 {
				get {
						return mEmitVelArg2;
				}
				set {
						this.mEmitVelArg2 = value;
				}
		}
		public float EmitVelArg3 {
				get {
						return mEmitVelArg3;
				}
				set {
						this.mEmitVelArg3 = value;
				}
		}
		public float EmitVelArg4 {
				get {
						return mEmitVelArg4;
				}
				set {
						this.mEmitVelArg4 = value;
				}
		}
		public float EmitVelArg5 {
				get {
						return mEmitVelArg5;
				}
				set {
						this.mEmitVelArg5 = value;
				}
		}

		/// <summary>
		/// Read-only: the only way to change this value is to call
		/// CalculateMaxParticleCountAndFieldMask.
		/// </summary>
		public int MaxNumParticles {
				get {
						return mMaxNumParticles;
				}
		}

		public int ParticleFieldMask {
				get {
						return mParticleFieldMask;
				}
		}

		public VFXBlendType BlendType {
				get {
						return mBlendType;
				}
				set {
						this.mBlendType = value;
				}
		}
		/// <summary>
		/// Copies the saved settings field by field from source; mBlendType and the two computed
		/// values are not among them, so call CalculateMaxParticleCountAndFieldMask on the copy. A
		/// null material name or op array in source throws here, because Clone is called on it.
		/// </summary>
		public void Copy (VFXEmitterDesc source)
		{
				mMaterialName = (string)source.mMaterialName.Clone ();

				mEmitSpace = source.mEmitSpace;

				mLifetime = source.mLifetime;
				mEmitRate = source.mEmitRate;
				mVelStretch = source.mVelStretch;
				// Array Clone is shallow and VFXOp is a class, so both assets share the same op
				// objects; editing an op's arguments through one changes the other.
				mEmitOps = (VFXOp[])source.mEmitOps.Clone ();
				mUpdateOps = (VFXOp[])source.mUpdateOps.Clone ();

				mEmitType = source.mEmitType;
				mBurstParticleCount = source.mBurstParticleCount;

				mEmitShape = source.mEmitShape;
				mEmitShapeArg0 = source.EmitShapeArg0;
				mEmitShapeArg1 = source.EmitShapeArg1;
				mEmitShapeArg2 = source.EmitShapeArg2;

				mEmitVelType = source.mEmitVelType;
				mEmitVelArg0 = source.mEmitVelArg0;
				mEmitVelArg1 = source.mEmitVelArg1;
				mEmitVelArg2 = source.mEmitVelArg2;
				mEmitVelArg3 = source.mEmitVelArg3;
				mEmitVelArg4 = source.mEmitVelArg4;
				mEmitVelArg5 = source.mEmitVelArg5;

				mEmitColor = source.mEmitColor;
		}
		/// <summary>
		/// Goes through emit ops (phase 0) and then update ops (phase 1), keeping the largest
		/// lifetime any op gives and OR-ing in the ParticleFields bits for the arrays those ops
		/// write, then sizes the pool from burst count, emit rate and that lifetime.
		/// </summary>
		public void CalculateMaxParticleCountAndFieldMask ()
		{
				float maxAge = 0;
				mParticleFieldMask = 0;
				for (int phase = 0; phase < 2; phase++) {
						VFXOp [] ops = mEmitOps;
						if (phase == 1) {
								ops = mUpdateOps;
						}

						for (int i = 0; i < ops.Length; i++) {
								switch (ops [i].mType) {
								// A fixed size or colour set only at emit time needs no
								// per-particle storage, so these bits are added only when the op
								// sits in the update list.
								case VFXOpType.Size:
										if (phase == 1) {
												mParticleFieldMask |= (int)VFXParticleContainer.ParticleFields.Size;
										}
										break;
								case VFXOpType.Color:
										if (phase == 1) {
												mParticleFieldMask |= (int)VFXParticleContainer.ParticleFields.Color;
										}
										break;
								case VFXOpType.Life:
										// Life contributes mArg0 to the lifetime in either list
										// but needs its own lifetime array only when it is an
										// update op.
										maxAge = Mathf.Max (maxAge, ops [i].mArg0);
										if (phase == 1) {
												mParticleFieldMask |= (int)VFXParticleContainer.ParticleFields.LifeTime;
										}
										break;
								case VFXOpType.Speed:
										break;
								case VFXOpType.RandomOffset:
										break;
								case VFXOpType.RandomLife:
										// RandomLife takes its age from mArg1 and always needs the
										// per-particle lifetime array, because each particle gets
										// its own value.
										maxAge = Mathf.Max (maxAge, ops [i].mArg1);
										mParticleFieldMask |= (int)VFXParticleContainer.ParticleFields.LifeTime;
										break;
								case VFXOpType.RandomSpeed:
										break;
								case VFXOpType.RandomVelocity:
										break;

								// Random, growing and shrinking sizes vary per particle in either
								// list, so they always need the size array; FadeIn and FadeOut
								// below do the same for colour.
								case VFXOpType.RandomSize:
										mParticleFieldMask |= (int)VFXParticleContainer.ParticleFields.Size;
										break;
								case VFXOpType.RandomForce:
										break;

								case VFXOpType.IncreaseSize:
										mParticleFieldMask |= (int)VFXParticleContainer.ParticleFields.Size;
										break;
								case VFXOpType.DecreaseSize:
										mParticleFieldMask |= (int)VFXParticleContainer.ParticleFields.Size;
										break;

								case VFXOpType.Attractor:
										break;
								case VFXOpType.BlackHole:
										break;

								case VFXOpType.FadeIn:
										mParticleFieldMask |= (int)VFXParticleContainer.ParticleFields.Color;
										break;
								case VFXOpType.FadeOut:
										mParticleFieldMask |= (int)VFXParticleContainer.ParticleFields.Color;
										break;
								}
						}
				}
				// Emitter-type descriptors also need a per-particle VFXEmitter slot.
				if (mEmitType == VFXEmitterType.Emitters) {
						mParticleFieldMask |= (int)VFXParticleContainer.ParticleFields.Emitters;
				}
				// The burst plus one emit-rate's worth of particles over the longest life plus a
				// 0.1 margin, plus one; for example burst 4, rate 5 and max age 0.4 give 4 +
				// (int)(0.5 * 5 + 1) = 4 + 3 = 7, and a rate of 0 gives burst + 1.
				mMaxNumParticles = mBurstParticleCount + (int)((maxAge + 0.1f) * mEmitRate + 1);
		}
}
