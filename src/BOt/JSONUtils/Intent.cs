/*
 * Holds one intent name with its score, one element of LUIS.intents.
 */
namespace BOt.JSONUtils
{
    public class Intent
    {
        public string intent { get; set; }
        public double score { get; set; }
    }
}
