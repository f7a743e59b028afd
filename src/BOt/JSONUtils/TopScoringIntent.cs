/*
 * Same shape as Intent, but used only as the type of LUIS.topScoringIntent.
 */
namespace BOt.JSONUtils
{
    public class TopScoringIntent
    {
        public string intent { get; set; }
        public double score { get; set; }
    }
}
