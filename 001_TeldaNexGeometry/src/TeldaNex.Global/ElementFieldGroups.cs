using System;

namespace TeldaNex.Global
{
    /// <summary>
    /// The groups of element fields to read; combined with |.
    /// </summary>
    [Flags]
    public enum ElementFieldGroups
    {
        Common = 1,
        Architectural = 2,
        Host = 4,
        Mechanical = 8,
        Costs = 16,
        Assembly = 32
    }
}
