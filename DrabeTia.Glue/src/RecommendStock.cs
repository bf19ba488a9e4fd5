/*
 * Holds one recommended stock's code, name, reason and probability as strings that can be set only
 * at initialization.
 */
namespace DrabeTia.Glue
{
    public record RecommendStock
    {
        public string Code { get; init; }
        public string Name { get; init; }
        public string Reason { get; init; }
        public string Probability { get; init; }
    }
}
