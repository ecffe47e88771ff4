/*
 * Axis flags; X and Y combine as 3 to name both axes.
 */
using System;

namespace VallaTo.Common
{
    [Flags]
    public enum PELRIVIKAxes
    {
        X = 1,
        Y = 2
    }
}
