/*
 * Runs pooled particle effects: it loads emitter descriptions and materials from Resources on
 * first use and caches them by name, and it takes emitters, meshes, transforms, attractors and
 * particles from singly linked free lists. Initialize has to run first, because it creates the
 * "VFX" root object that pooled meshes and transforms are parented under. Playing an effect wires
 * a pooled emitter, transform and mesh together and pushes the emitter onto the head of the active
 * list. Each Update advances those emitters and unlinks the dead ones, returning their mesh and
 * transform to the pools. Attractors and emitters are paired by sharing the same id.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections.Generic;

public class VFXEffectManager {

    public const int NO_ID = 99999999;

    /// <summary>
    /// Created lazily by Instance; Shutdown nulls it, so the next access builds a fresh manager
    /// whose mInitialized is false.
    /// </summary>
    static private VFXEffectManager s_Instance;

    /// <summary>
    /// Head of the free particle list, chained through mNext; GetParticle pops from it and
    /// ReturnParticle pushes onto it.
    /// </summary>
    private VFXEmitter.VFXParticle mInactiveParticles;
    /// <summary>
    /// Free list of meshes not currently used by an emitter, each parented under the VFX root while
    /// pooled.
    /// </summary>
    private VFXMesh mMeshes;
    /// <summary>
    /// Emitters being updated, newest first, chained through Next; the inactive list below reuses
    /// the same link.
    /// </summary>
    private VFXEmitter mActiveEmitters;
    private VFXEmitter mInactiveEmitters;
    private VFXAttractor mActiveAttractors;
    private VFXAttractor mInactiveAttractors;
    /// <summary>
    /// Filled lazily by GetEmitterDesc, keyed by the name as passed; UnloadEmitters drops entries.
    /// </summary>
    private Dictionary<string, VFXEmitterDesc> mEmitterDescs;
    /// <summary>
    /// Keyed by the source name plus blend and stretch suffixes, so one source material can yield
    /// up to four variants.
    /// </summary>
    private Dictionary<string, Material> mMaterials;
    private Transform mVFXParentObject;
    private VFXTransform mTransforms;
    private bool mInitialized;
    /// <summary>
    /// Post-decremented, so ids handed out run -1, -2, -3 and so on.
    /// </summary>
    private int mInternalEmitterId = -1;
    /// <summary>
    /// Realtime stamp of the previous edit-mode update, used to derive a delta time when the game
    /// is not playing.
    /// </summary>
    private float mEditorTime;
    /// <summary>
    /// Shared by GetEmitterDesc and GetMaterial to build lookup strings; each use first resets
    /// Length to 0.
    /// </summary>
    private StringBuilder mStringBuilder;
    private Shader mBlendShader;
    private Shader mAddShader;
    private Shader mBlendStretchShader;
    private Shader mAddStretchShader;

    public VFXEffectManager() {}

    public static VFXEffectManager Instance
    {
        get {
            if (s_Instance == null) {
                s_Instance = new VFXEffectManager();
            }
            return s_Instance;
        }
    }

    public bool Initialize() {
        try {
            GameObject obj = GameObject.Find("VFX");
            // Rebuilds when never initialized or when the "VFX" object can no longer be found; an
            // initialized manager whose root still exists returns true untouched.
            if (mInitialized == false || obj == null) {
                if (obj != null) {
                    // Outside play mode Unity cannot run a deferred destroy, so the editor path
                    // destroys immediately.
                    if (UnityEngine.Application.isPlaying == false && UnityEngine.Application.isEditor) {
                        UnityEngine.GameObject.DestroyImmediate(obj);
                    }
                    else {
                        UnityEngine.GameObject.DestroyObject(obj);
                    }
                }
                obj = new GameObject("VFX");
                this.mVFXParentObject = obj.transform;
                // Dropping the list heads discards emitters whose objects were children of the
                // root just destroyed.
                this.mActiveEmitters = null;
                this.mInactiveEmitters = null;
                this.mEmitterDescs = new Dictionary<string, VFXEmitterDesc>();
                this.mMaterials = new Dictionary<string, Material>();
                this.mInitialized = true;
                this.mEditorTime = Time.realtimeSinceStartup;
                this.mStringBuilder = new StringBuilder(1024);
                this.mBlendShader = Shader.Find("Red/VFX/Particle");
                this.mAddShader = Shader.Find("Red/VFX/ParticleAdd");
                this.mBlendStretchShader = Shader.Find("Red/VFX/ParticleVelStretch");
                this.mAddStretchShader = Shader.Find("Red/VFX/ParticleVelStretchAdd");
            }
        }
        catch {
            Logger.Log("VFX Manager Failed to Initialize", 3, LogTag.Init);
            return false;
        }
        return true;
    }

    public void Shutdown() {
        GameObject obj = GameObject.Find("VFX");
        if (obj != null) {
            if (UnityEngine.Application.isPlaying == false && UnityEngine.Application.isEditor) {
                UnityEngine.GameObject.DestroyImmediate(obj);
            }
            else {
                UnityEngine.GameObject.DestroyObject(obj);
            }
        }
        // This instance and its pools are abandoned; Instance will construct a new, uninitialized
        // manager.
        VFXEffectManager.s_Instance = null;
    }

    public void Update() {
        if (this.mInitialized) {
            // In play mode the frame delta is used; in the editor the delta is real time since the
            // previous call, e.g. calls at 10.00 and 10.05 give 0.05.
            if (UnityEngine.Application.isPlaying == true) {
                this.UpdateEmitters(Time.deltaTime);
            }
            else {
                float deltaTime = Time.realtimeSinceStartup - this.mEditorTime;
                this.mEditorTime = Time.realtimeSinceStartup;
                this.UpdateEmitters(deltaTime);
            }
        }
    }

    /// <summary>
    /// With no parent, pos becomes the local position under the VFX root.
    /// </summary>
    public VFXEmitter PlayEmitterEffect(string name, int id, string layer, Vector3 pos, float delay = 0f, VFXFinishedDelegate finishedDelegate = null, System.Object delegateArg = null) {
        if (this.mInitialized) {
            return this.PlayEmitterEffect(name, id, layer, null, pos, Vector3.zero, delay, finishedDelegate, delegateArg);
        }
        return null;
    }
    
    public VFXEmitter PlayEmitterEffect(string name, int id, string layer, Vector3 pos, Vector3 eulerAngles, float delay, VFXFinishedDelegate finishedDelegate, System.Object delegateArg) {
        if (this.mInitialized) {
            return this.PlayEmitterEffect(name, id, layer, null, pos, eulerAngles, delay, finishedDelegate, delegateArg);
        }
        return null;
    }

    /// <summary>
    /// Places the effect at parentObj's origin with no extra rotation.
    /// </summary>
    public VFXEmitter PlayEmitterEffect(string name, int id, string layer, GameObject parentObj, float delay, VFXFinishedDelegate finishedDelegate, System.Object delegateArg) {
        if (this.mInitialized) {
            return this.PlayEmitterEffect(name, id, layer, parentObj, Vector3.zero, Vector3.zero, delay, finishedDelegate, delegateArg);
        }
        return null;
    }

    /// <summary>
    /// Every active emitter with this id is told to die, not just the first; it is only unlinked
    /// later, when UpdateEmitters sees IsAlive return false.
    /// </summary>
    public void KillEmitter(int id, bool immediate = false) {
        if (this.mInitialized) {
            VFXEmitter check = this.mActiveEmitters;
            for (check = this.mActiveEmitters; check != null; check = check.Next) {
                if (check.Id == id) {
                    check.Kill(immediate);
                }
            }
        }
    }

    /// <summary>
    /// The next play of this name reloads the description through Resources.Load.
    /// </summary>
    public void UnloadEmitters(string name) {
        if (this.mEmitterDescs.ContainsKey(name)) {
            this.mEmitterDescs.Remove(name);
        }
    }

    /// <summary>
    /// An attractor already active with this id is updated in place. Otherwise one is taken from
    /// the pool, pushed onto the active list and attached to every running emitter with the same
    /// id. Emitters started later pick it up in PlayEmitterEffect.
    /// </summary>
    public void ActivateAttractor(int id, Vector3 pos, float strength, float damping) {
        VFXAttractor attractor = this.GetVFXAttractor(id);
        if (attractor != null) {
            attractor.mPos = pos;
            attractor.mStrength = strength;
            attractor.mDamping = damping;
        }
        else {
            attractor = this.GetVFXAttractor();
            attractor.mId = id;
            attractor.mPos = pos;
            attractor.mStrength = strength;
            attractor.mDamping = damping;
            attractor.mNext = this.mActiveAttractors;
            this.mActiveAttractors = attractor;
            VFXEmitter emitter;
            for (emitter = this.mActiveEmitters; emitter != null; emitter = emitter.Next) {
                if (emitter.Id == id) {
                    emitter.Attractor = attractor;
                }
            }
        }
    }

    /// <summary>
    /// previous trails check by one node so the match can be unlinked. Only the first attractor
    /// with the id is removed, after detaching it from every active emitter with that id.
    /// </summary>
    public void DeactivateAttractor(int id) {
        VFXAttractor check = this.mActiveAttractors;
        VFXAttractor previous = this.mActiveAttractors;
        while (check != null) {
            if (check.mId == id) {
                VFXEmitter emitter;
                for (emitter = this.mActiveEmitters; emitter != null; emitter = emitter.Next) {
                    if (emitter.Id == id) {
                        emitter.Attractor = null;
                    }
                }
                // check differs from previous only past the head, so splice it out of the middle.
                if (check != previous) {
                    previous.mNext = check.mNext;
                    this.ReturnVFXAttractor(check);
                    check = previous.mNext;
                }
                else {
                    // The match is the head, so the list head moves to its successor.
                    previous = check.mNext;
                    this.ReturnVFXAttractor(check);
                    check = previous;
                    this.mActiveAttractors = previous;
                }
                return;
            }
            previous = check;
            check = check.mNext;
        }
    }

    /// <summary>
    /// The pool grows by one node only when empty and never shrinks. The popped particle's mNext
    /// still points into the free list until the caller relinks it.
    /// </summary>
    public VFXEmitter.VFXParticle GetParticle() {
        if (this.mInactiveParticles == null) {
            this.mInactiveParticles = new VFXEmitter.VFXParticle();
            this.mInactiveParticles.mNext = null;
        }
        VFXEmitter.VFXParticle particle = this.mInactiveParticles;
        this.mInactiveParticles = this.mInactiveParticles.mNext;
        return particle;
    }

    public void ReturnParticle(VFXEmitter.VFXParticle particle) {
        particle.mNext = this.mInactiveParticles;
        this.mInactiveParticles = particle;
    }

    public int GetInternalEmitterId() {
        return (this.mInternalEmitterId--);
    }

    /// <summary>
    /// A new container is built on each call, sized by the description's maximum particle count and
    /// field mask.
    /// </summary>
    public VFXParticleContainer GetParticleContainer(VFXEmitterDesc desc) {
        VFXParticleContainer container = new VFXParticleContainer();
        container.Initialize(desc.MaxNumParticles, desc.ParticleFieldMask);
        return container;
    }

    public void ReturnParticleContainer(VFXParticleContainer container) {
    }

    /// <summary>
    /// If no description loads, no emitter is created and finishedDelegate fires at once with
    /// delegateArg, so a caller awaiting completion is not left waiting; null is returned.
    /// </summary>
    private VFXEmitter PlayEmitterEffect(string name, int id, string layer, GameObject parentObj, Vector3 pos, Vector3 eulerAngles, float delay, VFXFinishedDelegate finishedDelegate, System.Object delegateArg) {
        VFXEmitter emitter = null;
        VFXEmitterDesc desc = this.GetEmitterDesc(name);
        
        if(desc != null) {
            
            emitter = this.GetEmitter();
            emitter.Initialize(desc, id, delay, finishedDelegate, delegateArg);
            emitter.EmitterTransform = this.GetVFXTransform();
            emitter.EmitterMesh = this.GetMesh();
            emitter.EmitterMesh.SetLayer(layer);
            // World-space emitters get their mesh parented to the emitter's transform object;
            // other modes leave the mesh under the VFX root, where GetMesh put it.
            if (emitter.EmitterDesc.EmitSpace == VFXSpace.World) {
                emitter.EmitterMesh.ParentMeshToTransfrom(emitter.EmitterTransform.mGameObject.transform);
            }
            // Parenting happens before positioning, so pos below is an offset from parentObj.
            if (parentObj != null) {
                emitter.EmitterTransform.mGameObject.transform.parent = parentObj.transform;
            }
            emitter.EmitterTransform.mGameObject.transform.Rotate(eulerAngles);
            emitter.EmitterTransform.mGameObject.transform.localPosition = pos;
            // The material variant depends on the description's material name, its blend type and
            // whether VelStretch is positive.
            emitter.EmitterMesh.mGameObject.GetComponent<Renderer>().material = GetMaterial(emitter.EmitterDesc.MaterialName, emitter.EmitterDesc.BlendType, emitter.EmitterDesc.VelStretch > 0);
            // Picks up an attractor activated earlier with the same id.
            VFXAttractor attractor = this.GetVFXAttractor(id);
            if(attractor != null) {
                emitter.Attractor = attractor;
            }
            emitter.Next = this.mActiveEmitters;
            this.mActiveEmitters = emitter;
        }
        else if(finishedDelegate != null) {
            finishedDelegate(delegateArg);
        }
        
        return emitter; 
    }

    /// <summary>
    /// Walks the active list with previous trailing emitter. Each dead emitter is finished before
    /// being unlinked and pooled, and the loop continues from its successor.
    /// </summary>
    private void UpdateEmitters(float dtime) {
        VFXEmitter emitter = this.mActiveEmitters;
        VFXEmitter previous = this.mActiveEmitters;
        while (emitter != null) {
            emitter.UpdateEmitter(dtime);
            if (emitter.IsAlive()) {
                previous = emitter;
                emitter = emitter.Next;
            }
            else {
                emitter.Finish();
                // Middle of the list: bypass the dead node through previous.
                if (emitter != previous) {
                    previous.Next = emitter.Next;
                    this.ReturnEmitter(emitter);
                    emitter = previous.Next;
                }
                else {
                    // Head of the list: previous and the head both move to the successor. E.g.
                    // A->B with A dead leaves the head at B, and B is updated next.
                    previous = emitter.Next;
                    this.ReturnEmitter(emitter);
                    emitter = previous;
                    this.mActiveEmitters = previous;
                }
            }
        }
    }

    /// <summary>
    /// For the name "Spark" the load path is "VFX/Emitters/Spark". A failed load is not cached, so
    /// every later call retries it; a null or empty name returns null without loading.
    /// </summary>
    private VFXEmitterDesc GetEmitterDesc(string name) {
        if (!String.IsNullOrEmpty(name)) {
            VFXEmitterDesc desc;
            if (!this.mEmitterDescs.ContainsKey(name)) {
                mStringBuilder.Length = 0;
                mStringBuilder.Append("VFX/Emitters/");
                mStringBuilder.Append(name);
                desc = (VFXEmitterDesc)Resources.Load(mStringBuilder.ToString(), typeof(VFXEmitterDesc));
                // Unity's bool conversion is false for a missing or destroyed object.
                if (desc) {
                    desc.CalculateMaxParticleCountAndFieldMask();
                    this.mEmitterDescs.Add(name, desc);
                }
            }
            if (this.mEmitterDescs.ContainsKey(name)) {
                return this.mEmitterDescs[name];
            }
        }
        return null;
    }

    /// <summary>
    /// Allocates only when the pool is empty; otherwise reuses the most recently returned emitter.
    /// </summary>
    private VFXEmitter GetEmitter() {
        if (this.mInactiveEmitters == null) {
            this.mInactiveEmitters = new VFXEmitter();
            this.mInactiveEmitters.Next = null;
        }
        VFXEmitter emitter = this.mInactiveEmitters;
        this.mInactiveEmitters = this.mInactiveEmitters.Next;
        return emitter;
    }

    /// <summary>
    /// The emitter keeps no mesh or transform while pooled; PlayEmitterEffect assigns fresh ones.
    /// </summary>
    private void ReturnEmitter(VFXEmitter emitter) {
        this.ReturnMesh(emitter.EmitterMesh);
        emitter.EmitterMesh = null;
        this.ReturnVFXTransform(emitter.EmitterTransform);
        emitter.EmitterTransform = null;
        emitter.Next = this.mInactiveEmitters;
        this.mInactiveEmitters = emitter;
    }

    /// <summary>
    /// A new mesh is created and parented under the root only when the pool is empty. Its local
    /// pose is reset on every take.
    /// </summary>
    private VFXMesh GetMesh() {
        if (this.mMeshes == null) {
            this.mMeshes = new VFXMesh();
            this.mMeshes.Initialize();
            this.mMeshes.ParentMeshToTransfrom(this.mVFXParentObject);
            this.mMeshes.mNext = null;
        }
        VFXMesh mesh = this.mMeshes;
        this.mMeshes = this.mMeshes.mNext;
        mesh.mGameObject.transform.localPosition = Vector3.zero;
        mesh.mGameObject.transform.localRotation = Quaternion.identity;
        return mesh;
    }

    /// <summary>
    /// Moved back under the root and deactivated while pooled.
    /// </summary>
    private void ReturnMesh(VFXMesh mesh) {
        mesh.ParentMeshToTransfrom(this.mVFXParentObject);
        mesh.mGameObject.SetActive(false);
        mesh.mNext = this.mMeshes;
        this.mMeshes = mesh;
    }

    /// <summary>
    /// New "VFXTransform" objects start under the root, and each take resets the local pose so no
    /// earlier rotation or offset carries over.
    /// </summary>
    private VFXTransform GetVFXTransform() {
        if (this.mTransforms == null) {
            this.mTransforms = new VFXTransform();
            this.mTransforms.mGameObject = new GameObject("VFXTransform");
            this.mTransforms.mGameObject.transform.parent = this.mVFXParentObject;
            this.mTransforms.mNext = null;
        }
        VFXTransform transform = this.mTransforms;
        this.mTransforms = this.mTransforms.mNext;
        transform.mGameObject.transform.localPosition = Vector3.zero;
        transform.mGameObject.transform.localRotation = Quaternion.identity;
        return transform;
    }

    private void ReturnVFXTransform(VFXTransform transform) {
        // Reparenting detaches it from any parentObj the previous effect used.
        transform.mGameObject.transform.parent = this.mVFXParentObject;
        transform.mNext = this.mTransforms;
        this.mTransforms = transform;
    }

    private VFXAttractor GetVFXAttractor() {
        if (this.mInactiveAttractors == null) {
            this.mInactiveAttractors = new VFXAttractor();
            this.mInactiveAttractors.mNext = null;
        }
        VFXAttractor attractor = this.mInactiveAttractors;
        this.mInactiveAttractors = this.mInactiveAttractors.mNext;
        return attractor;
    }

    /// <summary>
    /// Returns the first active attractor with this id, or null.
    /// </summary>
    private VFXAttractor GetVFXAttractor(int id) {
        VFXAttractor check;
        for (check = this.mActiveAttractors; check != null; check = check.mNext) {
            if (check.mId == id) {
                return check;
            }
        }
        return null;
    }

    private void ReturnVFXAttractor(VFXAttractor attractor) {
        attractor.mNext = this.mInactiveAttractors;
        this.mInactiveAttractors = attractor;
    }

    /// <summary>
    /// Builds a cache key such as "Glow_blend_stretch" for name "Glow" with Blend and stretching
    /// on. A null or empty name yields null.
    /// </summary>
    private Material GetMaterial(string name, VFXEmitterDesc.VFXBlendType blendType, bool velocityStretch) {
        if (!System.String.IsNullOrEmpty( name)) {
            mStringBuilder.Length = 0;
            mStringBuilder.Append(name);
            if (blendType == VFXEmitterDesc.VFXBlendType.Blend) {
                mStringBuilder.Append("_blend");
            }
            else {
                mStringBuilder.Append("_add");
            }
            if(velocityStretch) {
                mStringBuilder.Append("_stretch");
            } else {
                mStringBuilder.Append("_nostretch");
            }
            string s = mStringBuilder.ToString();
            if (!this.mMaterials.ContainsKey(s)) {
                // The source asset is loaded by its bare name, not by the key.
                Material m = (Material)Resources.Load(name, typeof(Material));
                if (m != null) {
                    // The copy gets the shader swapped, so the loaded asset itself is never
                    // altered; four shader choices cover blend/add crossed with stretch/no
                    // stretch.
                    Material mat = new Material(m);
                    mat.name = s;
                    if (blendType == VFXEmitterDesc.VFXBlendType.Blend) {
                        if(velocityStretch) mat.shader = mBlendStretchShader;
                        else mat.shader = mBlendShader;
                    }
                    else {
                        if(velocityStretch) mat.shader = mAddStretchShader;
                        else mat.shader = mAddShader;
                    }
                    this.mMaterials.Add(s, mat);
                }
            }
            // result stays null when the load failed, and that failure is not cached, so it is
            // retried next time.
            Material result;
            this.mMaterials.TryGetValue(s, out result);
            return result;
        }
        return null;
    }
}
