// Stand-in for the Unity members that the match needs and the other stand-in files lack: an Animator is
// made with its controller, as the Animator of a prefab comes with the controller that the prefab names
// (a blank one here, since no art exists, with no clips).
namespace UnityEngine
{
    public partial class Animator
    {
        public Animator()
        {
            runtimeAnimatorController = new RuntimeAnimatorController { name = "Controller" };
        }
    }
}
