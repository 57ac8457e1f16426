// Stand-in for UnityEngine.LayerMask (the project's layer table: Unity's built-in layers, user layers numbered from 8 as first named).
namespace UnityEngine
{
    public struct LayerMask
    {
        static readonly string[] sLayers = new string[32];

        static LayerMask()
        {
            sLayers[0] = "Default"; sLayers[1] = "TransparentFX"; sLayers[2] = "Ignore Raycast"; sLayers[4] = "Water"; sLayers[5] = "UI";
        }

        int mMask;

        public int value { get { return mMask; } set { mMask = value; } }

        public static implicit operator int(LayerMask mask) { return mask.mMask; }
        public static implicit operator LayerMask(int intVal) { LayerMask m; m.mMask = intVal; return m; }

        // The game's project settings named its own layers; a name not seen before takes the next free user slot (8..31), -1 when full.
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            for (int i = 0; i < 32; i++) if (sLayers[i] == layerName) return i;
            for (int i = 8; i < 32; i++) if (sLayers[i] == null) { sLayers[i] = layerName; return i; }
            return -1;
        }

        public static string LayerToName(int layer) { return layer >= 0 && layer < 32 ? sLayers[layer] ?? "" : ""; }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames) { int l = NameToLayer(n); if (l >= 0) mask |= 1 << l; }
            return mask;
        }
    }
}
