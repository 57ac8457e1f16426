/*
 * Support types for the particle system. VFXParticleContainer stores particles as parallel arrays
 * and allocates only the optional arrays its field mask asks for. VFXMesh gathers one quad per
 * particle into vertex arrays and uploads them to a Mesh. The order of calls is Initialize, then
 * PrepareMesh, then one Add call per quad, then FinalizeMesh. VFXUtil builds a flat curved path
 * between two points. VFXTransform and VFXAttractor are single-linked list nodes joined through
 * mNext.
 */
using UnityEngine;

/// <summary>
/// List node; mNext links to the next entry and is null at the end.
/// </summary>
public class VFXTransform{
	public GameObject mGameObject;
	public VFXTransform mNext;
}

public class VFXAttractor{
	public Vector3 mPos = new Vector3 (0.0f, 0.0f, 0.0f);
	public float mStrength = 1.0f;
	public int mId;
	public float mDamping = 0.5f;
	public VFXAttractor mNext;

	public VFXAttractor(){
	}

	public VFXAttractor(Vector3 pos, float strength, float damping, int id){
		this.mPos = pos;
		this.mStrength = strength;
		this.mId = id;
		this.mDamping = damping;
	}
}

/// <summary>
/// Struct-of-arrays particle store: slot i of every array belongs to particle i, and live particles
/// fill slots 0 to mNumParticles - 1 with no gaps.
/// </summary>
public class VFXParticleContainer{
	
	public enum ParticleFields{
		Color = 1,
		LifeTime = 2,
		Size = 4,
		Emitters = 8
	}
	
	public Vector3 [] mPos;
	public Vector3 [] mVel;
	public Vector3 [] mForce;
	public Color [] mColor;
	public float [] mLife;
	public float [] mLifetime;
	public float [] mSize;
	
	public VFXEmitter [] mEmitters;
	
	public int mNumParticles;
	public int mLastParticle;
	public int mFieldMask;
	/// <summary>
	/// Position, life, velocity and force are always allocated; colour, lifetime, size and emitter
	/// arrays exist only when their ParticleFields bit is set in fieldMask, and are null otherwise.
	/// </summary>
	public void Initialize(int maxNumParticles, int fieldMask)
	{
		mFieldMask = fieldMask;
		mNumParticles = 0;
		// mLastParticle is always mNumParticles - 1, so -1 means empty.
		mLastParticle = -1;
		
		mPos = new Vector3[maxNumParticles];
		mLife = new float[maxNumParticles];
		mVel = new Vector3[maxNumParticles];
		mForce = new Vector3[maxNumParticles];
		
		if((fieldMask & (int)ParticleFields.Color) != 0){
			mColor = new Color[maxNumParticles];
		}else{
			mColor = null;
		}
		
		if((fieldMask & (int)ParticleFields.LifeTime) != 0){
			mLifetime = new float[maxNumParticles];
		}else{
			mLifetime = null;
		}
		if((fieldMask & (int)ParticleFields.Size) != 0){
			mSize = new float[maxNumParticles];
		}else{
			mSize = null;
		}
		if((fieldMask & (int)ParticleFields.Emitters) != 0){
			mEmitters = new VFXEmitter[maxNumParticles];
		}else{
			mEmitters = null;
		}
	}
	/// <summary>
	/// Removes by moving the last particle into the freed slot, which keeps the arrays packed but
	/// changes particle order; index must be a live slot, as nothing checks it.
	/// </summary>
	public void RemoveParticle(int index){
		
		// When index is the last slot no move is needed; e.g. with three particles, removing 0
		// copies slot 2 into slot 0 and leaves two.
		if(index < mLastParticle){
			mPos[index] = mPos[mLastParticle];
			mLife[index] = mLife[mLastParticle];
			
			mVel[index] = mVel[mLastParticle];
			mForce[index] = mForce[mLastParticle];
			
			if((mFieldMask & (int)ParticleFields.Color) != 0){
				mColor[index] = mColor[mLastParticle];
			}
			if((mFieldMask & (int)ParticleFields.LifeTime) != 0){
				mLifetime[index] = mLifetime[mLastParticle];
			}
			if((mFieldMask & (int)ParticleFields.Size) != 0){
				mSize[index] = mSize[mLastParticle];
			}
			if((mFieldMask & (int)ParticleFields.Emitters) != 0){
				mEmitters[index] = mEmitters[mLastParticle];
			}
		}
		mLastParticle--;
		mNumParticles--;
	}
	/// <summary>
	/// Appends at the first free slot, setting only position and age 0; velocity, force and the
	/// optional fields keep whatever an earlier particle left there, so the caller sets them. When
	/// the arrays are full, the call does nothing.
	/// </summary>
	public void AddParticle(Vector3 pos)
	{
		if((mPos.Length > mNumParticles) && (mLife.Length > mNumParticles))
		{
			mPos[mNumParticles] = pos;
			mLife[mNumParticles] = 0.0f;
			mNumParticles++;
			mLastParticle ++;
		}
	}
}

/// <summary>
/// Collects quads for one draw into plain arrays and uploads them to a single Mesh owned by its own
/// GameObject.
/// </summary>
public class VFXMesh{
	public VFXMesh mNext;
	
	public GameObject mGameObject;
	public MeshFilter mMeshFilter;
	
	public Vector3 [] mPositions;
	public Vector3 [] mNormals;
	
	public Vector2 [] mUVs;
	public Vector2 [] mUV2s;
	
	public Color32 [] mColors;
	public int [] mIndicies;
	
	public string mLayer;
	
	private int mCurrentVert;
	private int mCurrentIndex;
	
	/// <summary>
	/// Must run before any other method, as it creates the GameObject, the renderer and the mesh
	/// that the others use.
	/// </summary>
	public void Initialize()
	{
		mGameObject = new GameObject("VFXMesh");
		mGameObject.AddComponent<MeshRenderer>();
		mMeshFilter = mGameObject.AddComponent<MeshFilter>();
		mMeshFilter.sharedMesh = new Mesh();
		
		mGameObject.GetComponent<Renderer>().sortingLayerName = "TransparentUIFX";
		mLayer = "Default";
	}
	/// <summary>
	/// A null or empty name is ignored; otherwise the GameObject is moved to the named layer, which
	/// should exist in the project.
	/// </summary>
	public void SetLayer(string layer)
	{
		if(!string.IsNullOrEmpty(layer))
		{
			mLayer = layer;
			mGameObject.layer = LayerMask.NameToLayer(layer);
		}
	}
	/// <summary>
	/// Sizes every array exactly for numQuads quads (four vertices and six indices each) and resets
	/// the write cursors; adding more quads than this throws, and unused index slots stay 0, so
	/// they form degenerate triangles.
	/// </summary>
	public void PrepareMesh(int numQuads, bool hasNormals)
	{
		mGameObject.SetActive(true);
		
		int numVerts = numQuads * 4;
		
		mPositions = new Vector3[numVerts];		
		mUVs = new Vector2[numVerts];
		mUV2s = new Vector2[numVerts];
		mColors = new Color32[numVerts];
		mIndicies = new int[numQuads * 6];
		
		if(hasNormals){
			mNormals = new Vector3[numVerts];
		}else{
			mNormals = null;
		}
		
		mCurrentVert = 0;
		mCurrentIndex = 0;
		
	}
	/// <summary>
	/// Writes one quad whose four vertices all sit at pos; uv gives the texture corner and uv2
	/// holds the corner offset of plus or minus half of size, so the quad's extent is carried in
	/// uv2 rather than in the positions.
	/// </summary>
	public void AddBillBoardPolygon(Vector3 pos,  float size, Color color){

		// Two triangles, corners (0,2,3) and (0,3,1), relative to this quad's first vertex; the
		// second quad, starting at vertex 4, writes 4,6,7,4,7,5.
		mIndicies [mCurrentIndex++] = mCurrentVert;
		mIndicies [mCurrentIndex++] = mCurrentVert + 2;
		mIndicies [mCurrentIndex++] = mCurrentVert + 3;
		
		mIndicies [mCurrentIndex++] = mCurrentVert;
		mIndicies [mCurrentIndex++] = mCurrentVert + 3;
		mIndicies [mCurrentIndex++] = mCurrentVert + 1;
		
		float halfSize = size * 0.5f;
		
		mPositions [mCurrentVert] = pos;
		mUVs [mCurrentVert].x = 0.0f;
		mUVs [mCurrentVert].y = 0.0f;
		mUV2s [mCurrentVert].x = -halfSize;
		mUV2s [mCurrentVert].y = -halfSize;
		mColors [mCurrentVert] = color;
		mCurrentVert++;
		mPositions [mCurrentVert] = pos;
		mUVs [mCurrentVert].x = 1.0f;
		mUVs [mCurrentVert].y = 0.0f;
		mUV2s [mCurrentVert].x = halfSize;
		mUV2s [mCurrentVert].y = -halfSize;
		mColors [mCurrentVert] = color;
		mCurrentVert++;	
		mPositions [mCurrentVert] = pos;
		mUVs [mCurrentVert].x = 0.0f;
		mUVs [mCurrentVert].y = 1.0f;
		mUV2s [mCurrentVert].x = -halfSize;
		mUV2s [mCurrentVert].y = halfSize;
		mColors [mCurrentVert] = color;
		mCurrentVert++;		
		mPositions [mCurrentVert] = pos;
		mUVs [mCurrentVert].x = 1.0f;
		mUVs [mCurrentVert].y = 1.0f;
		mUV2s [mCurrentVert].x = halfSize;
		mUV2s [mCurrentVert].y = halfSize;
		mColors [mCurrentVert] = color;
		mCurrentVert++;	
	}
	/// <summary>
	/// Like AddBillBoardPolygon, but each normal holds the unit direction of dir, which needs
	/// PrepareMesh called with hasNormals true, or mNormals is null and this throws.
	/// </summary>
	public void AddStrechedBillBoardPolygon(Vector3 pos, Vector3 dir, float size, float stretch, Color color){
		float dirMag = dir.magnitude ;
		Vector3 dirVec = dir.normalized;
		
		mIndicies [mCurrentIndex++] = mCurrentVert;
		mIndicies [mCurrentIndex++] = mCurrentVert + 2;
		mIndicies [mCurrentIndex++] = mCurrentVert + 3;
		
		mIndicies [mCurrentIndex++] = mCurrentVert;
		mIndicies [mCurrentIndex++] = mCurrentVert + 3;
		mIndicies [mCurrentIndex++] = mCurrentVert + 1;
		
		float halfSize = size * 0.5f;
		
		
		mPositions [mCurrentVert] = pos;
		mNormals [mCurrentVert] = dirVec;
		
		mUVs [mCurrentVert].x = 0.0f;
		mUVs [mCurrentVert].y = 0.0f;
		mUV2s [mCurrentVert].x = -halfSize;
		mUV2s [mCurrentVert].y = -halfSize;
		mColors [mCurrentVert] = color;
		mCurrentVert++;
		mPositions [mCurrentVert] = pos;
		mNormals [mCurrentVert] = dirVec;
		
		mUVs [mCurrentVert].x = 1.0f;
		mUVs [mCurrentVert].y = 0.0f;
		// The right-hand corners are pushed out by stretch times the length of dir; size 2,
		// stretch 0.5 and a dir of length 4 give x offsets of -1 and 3. A zero dir adds nothing
		// and leaves a zero normal.
		mUV2s [mCurrentVert].x = halfSize + (stretch * dirMag);
		mUV2s [mCurrentVert].y = -halfSize;
		mColors [mCurrentVert] = color;
		mCurrentVert++;	
		mPositions [mCurrentVert] = pos;
		mNormals [mCurrentVert] = dirVec;
		
		mUVs [mCurrentVert].x = 0.0f;
		mUVs [mCurrentVert].y = 1.0f;
		mUV2s [mCurrentVert].x = -halfSize;
		mUV2s [mCurrentVert].y = halfSize;
		mColors [mCurrentVert] = color;
		mCurrentVert++;		
		mPositions [mCurrentVert] = pos;
		mNormals [mCurrentVert] = dirVec;
		mUVs [mCurrentVert].x = 1.0f;
		mUVs [mCurrentVert].y = 1.0f;
		mUV2s [mCurrentVert].x = halfSize + (stretch * dirMag);
		mUV2s [mCurrentVert].y = halfSize;
		mColors [mCurrentVert] = color;
		mCurrentVert++;	
	}
	/// <summary>
	/// Clearing first drops the old triangles, so new vertex arrays of a different size can be
	/// assigned; vertices must be set before SetTriangles, whose indices refer to them.
	/// </summary>
	public void FinalizeMesh()
	{
		mMeshFilter.sharedMesh.Clear();
		mMeshFilter.sharedMesh.vertices = mPositions;
		
		mMeshFilter.sharedMesh.uv = mUVs;
		mMeshFilter.sharedMesh.uv2 = mUV2s;
		mMeshFilter.sharedMesh.colors32 = mColors;
		
		mMeshFilter.sharedMesh.normals = mNormals;
		mMeshFilter.sharedMesh.SetTriangles(mIndicies, 0);		
	}
	/// <summary>
	/// The local pose is zeroed before the new parent is assigned, and the parent setter keeps the
	/// current world pose, so the mesh is not moved onto the new parent's origin.
	/// </summary>
	public void ParentMeshToTransfrom(Transform transform)
	{
		mGameObject.transform.localPosition = Vector3.zero;
		mGameObject.transform.localRotation = Quaternion.identity;
		mGameObject.transform.parent = transform;
	}
}

public static class VFXUtil
{
	/// <summary>
	/// Returns points from start to end flattened to z = 0, bowed sideways by a half sine wave
	/// whose peak offset is radius at the middle point.
	/// </summary>
	public static Vector3 [] Create2DCurve(Vector3 start, Vector3 end, float radius, int numPoints)
	{
		// The count is forced odd and at least 3, so there is always a middle point at f = 0.5
		// where the sine peaks; 2 or 4 become 3 and 5.
		if(numPoints < 2){
			numPoints = 3;
		}
		if((numPoints % 2) == 0){
			numPoints++;
		}
		
		
		start.z = end.z = 0;
		
		Vector3 [] points = new Vector3[numPoints];
		
		
		Vector3 dirVector = end - start;
		
		// Only x and y count; a distance of 0.01 or less takes the branch below, which returns
		// every point equal to end.
		float dirMagSq = dirVector.x * dirVector.x + dirVector.y * dirVector.y ;
		if(dirMagSq > 0.0001f){
		
			float dirMag = Mathf.Sqrt(dirMagSq);
			float invDirMag = 1.0f / dirMag;
			dirVector.x *= invDirMag;
			dirVector.y *= invDirMag;
			
			// Crossing the unit direction with +z gives (dir.y, -dir.x, 0), so a positive radius
			// bends to the right of the travel direction.
			Vector3 perpVector = Vector3.Cross(dirVector, new Vector3(0.0f, 0.0f, 1.0f));
			
			float numSegs = numPoints - 1;
			
			float invNumSegs = 1.0f / numSegs;
			points[0] = start;
			points[(int)numSegs] = end;
			
			for(int i = 1; i < (int)numSegs; i++)
			{
				float f = invNumSegs * i;
				// From (0,0) to (4,0) with radius 1 and five points, the middle point (f = 0.5) is
				// (2,0) plus 1 * (0,-1,0), which is (2,-1).
				points[i] = start + (dirVector * (dirMag * f)) + Mathf.Sin(Mathf.PI * f) * radius * perpVector;
			}
			
		}
		else{
			//if the distance is zero, points must all be equal to end
			for(int i = 0; i < numPoints; i++)
			{
				points[i] = end;
			}
		}
		
		return points;
	}
}
