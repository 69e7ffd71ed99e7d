// Stand-in for MelriLor's cross-promotion SDK (an ad service showing the maker's other games):
// it shows nothing and only keeps whether the game has suppressed it.
namespace MelriLor.CrossPromo
{
    public class CrossPromo
    {
        private static CrossPromo s_instance;

        public static CrossPromo Instance
        {
            get
            {
                if (s_instance == null)
                {
                    s_instance = new CrossPromo();
                }
                return s_instance;
            }
        }

        public bool IsSuppressed { get; private set; }

        public void SetSuppressed(bool suppressed)
        {
            IsSuppressed = suppressed;
        }
    }
}
