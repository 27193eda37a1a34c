/*
 * Three named content formats: RDL (zero, the default), PDF and HTML.
 */
namespace TelbeTia
{
    public enum COVER_CONTENT_TYPE { RDL, PDF, HTML };
}
