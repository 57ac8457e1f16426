// Stand-in for UnityEngine.Animator (keeps its parameters; no state machine is played).
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Animator : Behaviour
    {
        readonly Dictionary<string, bool> mParams = new Dictionary<string, bool>();

        public void SetBool(string name, bool value) { mParams[name] = value; }
        public bool GetBool(string name) { bool v; return mParams.TryGetValue(name, out v) && v; }
    }
}
