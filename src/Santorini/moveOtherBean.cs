namespace Santorini
{
    /// <summary>
    /// An opponent's builder moved by a god power: from desk fromindex to desk positionindex.
    /// </summary>
    public class moveOtherBean
    {
        public int fromindex;
        public int positionindex;
    }
}
