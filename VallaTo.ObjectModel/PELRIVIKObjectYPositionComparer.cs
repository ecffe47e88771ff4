/*
 * Orders objects by ascending Transform2D position Y; both objects need a 2D transform.
 */
using System;
using System.Collections.Generic;

namespace VallaTo.ObjectModel
{
    public class PELRIVIKObjectYPositionComparer : IComparer<PELRIVIKObject>
    {
        public int Compare(PELRIVIKObject a, PELRIVIKObject b)
        {
            return a.Transform2D.Position.Y.CompareTo(b.Transform2D.Position.Y);
        }
    }
}
