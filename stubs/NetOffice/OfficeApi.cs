// Stand-in for NetOffice's Office enums: the values that the scanners pass.
namespace NetOffice.OfficeApi.Enums
{
    /// <summary>
    /// Office's tri-state boolean.
    /// </summary>
    public enum MsoTriState
    {
        /// <summary>True.</summary>
        msoTrue = -1,
        /// <summary>False.</summary>
        msoFalse = 0
    }
}
