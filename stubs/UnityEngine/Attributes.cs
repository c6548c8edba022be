// Stand-in for the engine's inspector attributes (no effect without an editor).
using System;

namespace UnityEngine {
	public sealed class HideInInspector : Attribute {}
	public sealed class SerializeField : Attribute {}
}
