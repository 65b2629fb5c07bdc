/*
 * Generic shape that JSON list replies deserialize into. TablesReader returns Collection as an
 * array.
 */
using System;
using System.Collections.Generic;

namespace Lorbemex.TS.ConvertToReviso
{
    public class RevisoCollectionResponseMessage<T>
    {
        public IEnumerable<T> Collection { get; set; }
        public Pagination Pagination { get; set; }
        public Uri Self { get; set; }
    }
}
