// Stand-in for Unity's engine (Animation): the legacy Animation component, held only (the project
// keeps a field of it and calls nothing on it).
namespace UnityEngine
{
    public class Animation : Behaviour
    {
    }
}
