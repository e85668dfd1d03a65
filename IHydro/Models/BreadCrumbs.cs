using System.Collections.Generic;
using IHydro.LayOut;

namespace IHydro.Models
{
    /// <summary>
    /// The bread crumb trail of an option id: "Home/Main/Sub" gives Home, Main, Sub; a folder "C:\Data" gives C:, Data.
    /// </summary>
    public class BreadCrumbs
    {
        public BreadCrumbs(BreadCrumbsDesign Design)
        {
            this.Design = Design;
        }

        public BreadCrumbsDesign Design { get; }

        public List<Crumb> TheCrumbs { get; private set; }

        /// <summary>
        /// Write-only: each set rebuilds TheCrumbs from scratch, and a null value throws.
        /// </summary>
        public string Crumbs
        {
            set
            {
                TheCrumbs = new List<Crumb>();
                int start = 0;
                while (start < value.Length)
                {
                    // Both separators count, so one id may mix '/' and '\\'.
                    int end = value.IndexOfAny(new[] { '/', '\\' }, start);
                    if (end < 0)
                        end = value.Length;
                    // Empty segments from doubled, leading or trailing separators add no crumb;
                    // "C:\Data\" gives just C: and Data.
                    if (end > start)
                        TheCrumbs.Add(new Crumb { Name = value.Substring(start, end - start), Tag = value.Substring(0, end) });
                    start = end + 1;
                }
            }
        }
    }
}
