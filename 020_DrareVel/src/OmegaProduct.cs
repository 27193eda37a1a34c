// An installed Omega product (SDK package) as 069_CalneNia and 071_PririTra list it: its name and the assembly
// prefix of its <prefix>WebApi / <prefix>Marshal plug-ins. Written from those callers.
namespace DrareVel
{
    public class OmegaProduct
    {
        public string name { get; set; }
        public string assemblyPrefix { get; set; }
    }
}
