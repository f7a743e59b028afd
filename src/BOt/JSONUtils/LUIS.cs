/*
 * Mirrors one query result: the query text, its top-scoring intent, every scored intent and its
 * entities, which are kept untyped.
 */
using System.Collections.Generic;

namespace BOt.JSONUtils
{
    public class LUIS
    {
        public string query { get; set; }
        public TopScoringIntent topScoringIntent { get; set; }
        public IList<Intent> intents { get; set; }
        public IList<object> entities { get; set; }
    }
}
