/*
 * Plain data holder for a drive name character and two long space figures.
 */
namespace DrareVel {
    public class DriveUsageInfo {
        public char DriveName;
        public long DriveSpaceMB;
        public long FreeSpaceMB;
    }
}
