using System;
using System.Collections.Generic;
using System.Linq;

namespace Quarivel.Shared.Helpers
{
    public static class StringsHelper
    {
        /// <summary>
        /// The descriptor on its own line, then one "- item" line per item.
        /// </summary>
        public static string GetList(string descriptor, IEnumerable<string> items) =>
            string.Join(Environment.NewLine, new[] { descriptor }.Concat(items.Select(item => "- " + item)));
    }
}
