namespace Santorini
{
    /// <summary>
    /// Sent with an action done by a god power: the card, and the desk of the builder that builds.
    /// </summary>
    public class ExtraDataBean
    {
        public int usedgodcard;
        public int selectedindex;
    }
}
