namespace TeltaTec.DataAccess
{
    /// <summary>
    /// How a budget category is allocated; the seeded Income and Unallocated funds categories are
    /// type 0.
    /// </summary>
    public enum CategoryTypeEnum
    {
        Unknown = 0,
        Fixed = 1,
        Variable = 2,
        Personal = 3
    }
}
