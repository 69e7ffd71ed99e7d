// Stand-in for Unity's InputField.wasCanceled: Unity sets it when the user leaves the field through the
// touch keyboard's cancel (or Escape). The stand-in has no touch keyboard, so no edit is ever canceled.
namespace UnityEngine.UI
{
    public partial class InputField
    {
        private bool m_WasCanceled;

        public bool wasCanceled { get { return m_WasCanceled; } }
    }
}
