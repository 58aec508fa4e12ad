namespace Common
{
    /// <summary>
    /// One value per mini-game; the names are sent to the rating server and key the saved stats.
    /// </summary>
    public enum RatingGameType
    {
        Cat,
        Duck,
        Hypo,
        Runner,
        Turtle,
        Octopus
    }
}
