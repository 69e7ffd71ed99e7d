using System.Collections.Generic;

namespace MelriLor.FenbeLio.Services
{
    /// <summary>
    /// Describes the payload that FenbeLio attaches to a live-ops item such as a sale: the named set of
    /// content the item brings, and that content's data as the server sent it.
    /// </summary>
    public class PayloadDescription
    {
        public string Name;
        public IDictionary<string, object> Data;
    }
}
