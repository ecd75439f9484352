using System;
using System.Collections.Generic;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;

namespace Veldalin.Vdc.Utilities.Comparers
{
    /// <summary>
    /// Orders observation assignees by name, ignoring case; a null assignee comes first.
    /// </summary>
    public class VeldalinObservationAssigneeComparer : IComparer<VeldalinObservationAssignee>
    {
        public int Compare(VeldalinObservationAssignee x, VeldalinObservationAssignee y)
        {
            if (ReferenceEquals(x, y)) return 0;
            if (x == null) return -1;
            if (y == null) return 1;
            return string.Compare(x.Name, y.Name, StringComparison.CurrentCultureIgnoreCase);
        }
    }
}
