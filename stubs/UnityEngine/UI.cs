// Stand-in for the UnityEngine.UI namespace: two scripts name it, none uses a type from it.
namespace UnityEngine.UI
{
}
