// Stand-in for UnityEngine.Renderer, SpriteRenderer, MeshRenderer, ParticleSystemRenderer, MeshFilter, Mesh (values only, no drawing).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material mShared;

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        /// <summary>
        /// Only the renderer's enabled flag and its object's active state count here, whereas
        /// Unity's isVisible reports whether any camera actually renders it.
        /// </summary>
        public bool isVisible { get { return enabled && gameObject != null && gameObject.activeInHierarchy; } }

        public Material sharedMaterial { get { return mShared; } set { mShared = value; } }

        // As Unity: reading material gives this renderer its own copy of the shared material, made once (a copied
        // renderer makes its own again).
        public Material material
        {
            get
            {
                if (mShared == null || !ReferenceEquals(mShared.mOwner, this))
                {
                    mShared = mShared != null ? new Material(mShared) : new Material((Shader)null) { name = "Default-Material" };
                    mShared.name += " (Instance)";
                    mShared.mOwner = this;
                }
                return mShared;
            }
            set { mShared = value; if (value != null) value.mOwner = this; }
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
    }

    public class MeshRenderer : Renderer
    {
    }

    public sealed class ParticleSystemRenderer : Renderer
    {
    }

    public sealed class MeshFilter : Component
    {
        Mesh mShared;

        public Mesh sharedMesh { get { return mShared; } set { mShared = value; } }

        // As Unity: reading mesh gives this filter its own copy of the shared mesh (or a new empty one), made once.
        public Mesh mesh
        {
            get
            {
                if (mShared == null || !ReferenceEquals(mShared.mOwner, this))
                {
                    mShared = mShared != null ? mShared.Copy() : new Mesh();
                    mShared.mOwner = this;
                }
                return mShared;
            }
            set { mShared = value; if (value != null) value.mOwner = this; }
        }
    }

    public enum MeshTopology { Triangles = 0, Quads = 2, Lines = 3, LineStrip = 4, Points = 5 }

    public enum PrimitiveType { Sphere = 0, Capsule = 1, Cylinder = 2, Cube = 3, Plane = 4, Quad = 5 }

    public sealed class Mesh : Object
    {
        internal MeshFilter mOwner;
        List<int[]> mIndices = new List<int[]>();
        List<MeshTopology> mTopology = new List<MeshTopology>();

        Vector3[] mVertices = new Vector3[0], mNormals = new Vector3[0];
        Vector2[] mUv = new Vector2[0], mUv2 = new Vector2[0];
        Color32[] mColors32 = new Color32[0];

        // Assigning null clears a channel, as Unity does.
        public Vector3[] vertices { get { return mVertices; } set { mVertices = value ?? new Vector3[0]; } }
        /// <summary>
        /// These getters return the stored array itself, whereas Unity returns a new copy on every
        /// read, so writing into a returned array changes this mesh here but not in Unity.
        /// </summary>
        public Vector3[] normals { get { return mNormals; } set { mNormals = value ?? new Vector3[0]; } }
        public Vector2[] uv { get { return mUv; } set { mUv = value ?? new Vector2[0]; } }
        public Vector2[] uv2 { get { return mUv2; } set { mUv2 = value ?? new Vector2[0]; } }
        public Color32[] colors32 { get { return mColors32; } set { mColors32 = value ?? new Color32[0]; } }
        public int vertexCount { get { return vertices.Length; } }
        public int subMeshCount { get { return mIndices.Count; } set { while (mIndices.Count < value) { mIndices.Add(new int[0]); mTopology.Add(MeshTopology.Triangles); } while (mIndices.Count > value) { mIndices.RemoveAt(mIndices.Count - 1); mTopology.RemoveAt(mTopology.Count - 1); } } }

        public int[] triangles
        {
            get { List<int> all = new List<int>(); foreach (int[] s in mIndices) all.AddRange(s); return all.ToArray(); }
            set { subMeshCount = 0; SetTriangles(value, 0); }
        }

        public void Clear()
        {
            vertices = new Vector3[0]; normals = new Vector3[0]; uv = new Vector2[0]; uv2 = new Vector2[0]; colors32 = new Color32[0];
            subMeshCount = 0;
        }

        public void SetVertices(List<Vector3> inVertices) { vertices = inVertices.ToArray(); }

        public void SetUVs(int channel, List<Vector2> uvs)
        {
            // Only channels 0 and 1 are stored, and any other channel is silently ignored, whereas
            // Unity accepts further UV channels.
            if (channel == 0) uv = uvs.ToArray();
            else if (channel == 1) uv2 = uvs.ToArray();
        }

        public void SetTriangles(int[] triangles, int submesh) { SetIndices(triangles, MeshTopology.Triangles, submesh); }

        public void SetIndices(int[] indices, MeshTopology topology, int submesh)
        {
            foreach (int i in indices)
                if (i < 0 || i >= vertices.Length) { Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices. IndexCount: " + indices.Length + ", VertexCount: " + vertices.Length); return; }
            // A submesh index past the end grows subMeshCount here, whereas Unity logs an
            // out-of-bounds error and sets nothing.
            if (subMeshCount <= submesh) subMeshCount = submesh + 1;
            mIndices[submesh] = (int[])indices.Clone();
            mTopology[submesh] = topology;
        }

        internal Mesh Copy()
        {
            Mesh m = new Mesh();
            m.name = name + " Instance";
            m.vertices = (Vector3[])vertices.Clone(); m.normals = (Vector3[])normals.Clone();
            m.uv = (Vector2[])uv.Clone(); m.uv2 = (Vector2[])uv2.Clone(); m.colors32 = (Color32[])colors32.Clone();
            for (int i = 0; i < mIndices.Count; i++) { m.mIndices.Add((int[])mIndices[i].Clone()); m.mTopology.Add(mTopology[i]); }
            return m;
        }
    }
}
