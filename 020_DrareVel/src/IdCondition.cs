/*
 * Matches an integer id against a list, a single id or a range, with bExclude inverting the
 * answer.
 */
using System.Linq;

namespace DrareVel {
    public class IdCondition {
        public int Id { get; set; }
        public int? Id2 { get; set; }
        public int[] Ids { get; set; }
        public bool bRange { get; set; }
        public bool bExclude { get; set; }

        /// <summary>
        /// A non-empty Ids takes precedence over the other fields; otherwise bRange chooses between
        /// equality and range, and a range with no Id2 is open-ended. E.g. with Id=5, bRange and
        /// bExclude set, Test(7) is false and Test(3) is true.
        /// </summary>
        public bool Test(int Id) {
            if (Ids != null && Ids.Length > 0) {
                if (Ids.Any(m => m == Id)) {
                    return !bExclude;
                }
            } else if (!bRange) {
                if (this.Id == Id) {
                    return !bExclude;
                }
            } else {
                if (!Id2.HasValue) {
                    if (Id >= this.Id) {
                        return !bExclude;
                    }
                } else if (Id >= this.Id && Id <= Id2.Value) {
                    return !bExclude;
                }
            }
            return bExclude;
        }
    }
}
