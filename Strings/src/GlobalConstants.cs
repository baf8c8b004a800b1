/*
 * Exposes one shared date constant, set to the largest DateTime value.
 */
using System;

static class GlobalConstants
{
    /// <summary>
    /// No DateTime value compares later than MaxValue.
    /// </summary>
    public static readonly DateTime DropDeadDate = DateTime.MaxValue;
}
