using System.Collections.Generic;

namespace MelriLor.UI
{
    /// <summary>
    /// Reuses lists, so that a mesh effect does not allocate one each time it runs.
    /// </summary>
    public static class ListPool<T>
    {
        private static readonly Stack<List<T>> s_pool = new Stack<List<T>>();

        public static List<T> Get()
        {
            return s_pool.Count > 0 ? s_pool.Pop() : new List<T>();
        }

        public static void Release(List<T> toRelease)
        {
            toRelease.Clear();
            s_pool.Push(toRelease);
        }
    }
}
