namespace netExtensionLib.Ga
{
    /// <summary>
    /// A chromosome of the genetic algorithm; GenomeComparer orders genomes by Fitness.
    /// </summary>
    public class Genome
    {
        public double Fitness { get; set; }
    }
}
