/*
 * Plain data for one sale, as ProductCatalogue.LoadSale fills it: name, priority, UTC expiry,
 * covered product identifiers, optional payload and extra data.
 */
using System;
using System.Collections.Generic;

using MelriLor.FenbeLio.Services;

namespace MelriLor.Store
{
    public class SaleInformation
    {
        public string Name;
        public long Priority;
        public DateTime Expires;
        public PayloadDescription Payload;
        public List<string> ProductsIdentifiers = new List<string>();
        public IDictionary<string, object> Data;
    }
}
