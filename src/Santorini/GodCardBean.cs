namespace Santorini
{
    /// <summary>
    /// A god card: its id (46-55).
    /// </summary>
    public class GodCardBean
    {
        public int id;
    }
}
