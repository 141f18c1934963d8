namespace TeldaNex.Global
{
    /// <summary>
    /// Why a modeless form closed: what its caller is to do next.
    /// </summary>
    public enum FormExitCodes
    {
        Initialized,
        DataRefresh,
        ReselectCurve,
        AdjustView,
        ViewAdjustment,
        MasterModelPath
    }
}
