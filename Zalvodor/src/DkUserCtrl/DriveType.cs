namespace DkUserCtrl
{
    /// <summary>
    /// Kind of drive shown to the user.
    /// </summary>
    public enum DriveType
    {
        HDD,
        SSD,
        RASD,
    }
}
