/*
 * Holds one column's name, type string and integer width as public fields.
 */
namespace RalriTor
{
    public class ColumnInfo
    {
        public string name;
        public string type;
        public int width;
    }
}
