namespace Santorini
{
    /// <summary>
    /// One desk of the board: its floors (0-3), whether it has a cap, and the user whose builder stands on it (-1 or 0: none).
    /// </summary>
    public class DeskBean
    {
        public int floor;
        public int userid;
        public bool iscap;
    }
}
