namespace Common
{
    /// <summary>
    /// The rating server's answer to a scanned receipt.
    /// </summary>
    public enum QrInfoAnswer
    {
        OK,
        AlreadyUsed,
        Error
    }
}
